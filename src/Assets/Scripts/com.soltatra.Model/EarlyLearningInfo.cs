/*
 * Holds the start-up answer of /info. Basics and every list start non-null, so a reply that lacks
 * one of those keys leaves it empty instead of null.
 */
using System.Collections.Generic;

namespace com.SoltaTra.Model
{
	// What the server gives at start.
	public class EarlyLearningInfo
	{
		public Basics Basics { get; set; } = new Basics();
		public List<Chapter> Chapters { get; set; } = new List<Chapter>();
		public List<Chapter> Cartoons { get; set; } = new List<Chapter>();
		public List<Game> Games { get; set; } = new List<Game>();
		public List<SongCategory> SongCategory { get; set; } = new List<SongCategory>();
	}

	public class Basics
	{
		public int Points { get; set; }
		public string ChapterPrice { get; set; }
		public string GamePrice { get; set; }
		public string LatestVersion { get; set; }
		public string Flag { get; set; }
		public string MusicFlag { get; set; }
		public int ChapterPriceInt { get { return ToInt(ChapterPrice); } }
		public int GamePriceInt { get { return ToInt(GamePrice); } }

		/// <summary>
		/// The prices arrive as text: "30" gives 30, while a missing or unparsable price gives 0,
		/// since TryParse leaves 0 when it fails.
		/// </summary>
		static int ToInt(string text)
		{
			int value;
			int.TryParse(text, out value);
			return value;
		}
	}
}
