namespace com.SoltaTra.Model
{
	// A card chapter or a cartoon. Type "1" object cards, "2" word cards; Auth 1 is locked.
	public class Chapter
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Thumb { get; set; }
		public string Path { get; set; }
		public string Type { get; set; }
		public string Summary { get; set; }
		public int Auth { get; set; }
		public bool Cache { get; set; }
		public bool Selected { get; set; }
		public bool Loading { get; set; }
		/// <summary>
		/// Locked only reflects Auth, so unlocking means setting Auth to 0.
		/// </summary>
		public bool Locked { get { return Auth == 1; } }
	}
}
