/*
 * Runs the player from the command line. It builds a Session from the URL prefix and two folders,
 * then passes it standard input one line at a time and prints each reply. It stops when the
 * session ends or input runs out.
 */
using System;
using System.IO;

namespace Player
{
	// Usage: Player URL_PREFIX [--data DIR] [--resources DIR], then commands on standard input.
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("usage: Player http://127.0.0.1:PORT [--data DIR] [--resources DIR]");
				return 2;
			}
			string data = Path.Combine(Path.GetTempPath(), "early-learning-player");
			string resources = FindResources(AppContext.BaseDirectory);
			// Options are read in pairs after the prefix. An unknown flag is skipped along with
			// its value, and a last flag with no value is ignored.
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data") data = args[i + 1];
				if (args[i] == "--resources") resources = args[i + 1];
			}
			var session = new Session(args[0], data, resources);
			// This prints what was logged during start-up before any command is read.
			Console.Write(session.Execute("wait 0"));
			string line;
			while (!session.Ended && (line = Console.ReadLine()) != null)
			{
				Console.Write(session.Execute(line));
			}
			// When input runs out, the session is shut down just as a typed quit would do.
			if (!session.Ended)
			{
				session.Execute("quit");
			}
			return 0;
		}

		// src/Assets/Resources of the repository this program was built in.
		static string FindResources(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, "src", "Assets", "Resources");
				if (Directory.Exists(path)) return path;
			}
			return "Resources";
		}
	}
}
