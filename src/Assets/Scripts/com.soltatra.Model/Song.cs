/*
 * Plain data from the music answers: a Song's CategoryId matches the Id of a SongCategory from the
 * start-up answer.
 */
namespace com.SoltaTra.Model
{
	// Cache: download progress, 1 cached, 0 not.
	public class Song
	{
		public int Id { get; set; }
		public int CategoryId { get; set; }
		public string Name { get; set; }
		public string Path { get; set; }
		public float Cache { get; set; }
	}

	public class SongCategory
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
