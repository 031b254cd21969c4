namespace com.SoltaTra.Model
{
	// A game: Module is its class/prefab name; Type "11" puzzle games, "12" chapter games.
	public class Game
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Thumb { get; set; }
		public string Path { get; set; }
		public string Module { get; set; }
		public string Type { get; set; }
		public int Auth { get; set; }
		public bool Cache { get; set; }
		public bool Loading { get; set; }
		/// <summary>
		/// Only Auth 1 locks; 0 or any other value leaves the game open.
		/// </summary>
		public bool Locked { get { return Auth == 1; } }
	}
}
