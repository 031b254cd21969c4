/*
 * Plain data holder for one card: an integer ID and five text fields, with no logic of its own.
 */
namespace  com.SoltaTra.Model{
	public class ChapterCard
	{
		public ChapterCard(){}
		public int ID {
			get;
			set;
		}
		public string English {
			get;
			set;
		}
		public string Chinese {
			get;
			set;
		}
		public string Pinyin {
			get;
			set;
		}
		public string Ci {
			get;
			set;
		}
		public string Ju {
			get;
			set;
		}
	}
}
