using System.Collections.Generic;

namespace com.SoltaTra.Model
{
	// A relative's photo album in the family album game.
	public class Album
	{
		public string name;
		public string frontCover;
		/// <summary>
		/// Plain data with no logic; nothing here ties frontCover to photos.
		/// </summary>
		public List<string> photos;
	}
}
