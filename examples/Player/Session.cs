/*
 * Drives the game from text commands. The constructor sets up the host's folders, builds the
 * scene's one object and runs a first frame. After that, each Execute call parses one line,
 * applies it to the host, and returns any usage or error text, followed by the log lines not yet
 * shown. Ended turns true on quit, whether typed or requested by the game, and the caller stops
 * sending lines once it is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Player
{
	// One run of the game in the engine stand-in: the scene's one object, then typed commands.
	public class Session
	{
		/// <summary>
		/// Counts the host log entries already returned, so that each entry is printed exactly once
		/// across all Execute calls.
		/// </summary>
		int logShown;

		public bool Ended { get; private set; }

		public Session(string urlPrefix, string dataDir, string resourcesDir)
		{
			string persistent = Path.Combine(dataDir, "persistent");
			string cache = Path.Combine(dataDir, "cache");
			Directory.CreateDirectory(persistent);
			Directory.CreateDirectory(cache);
			Host.Start(resourcesDir, persistent, cache);

			// The scene: a GameObject "Starter" with StarterHelper, fields set as the inspector does.
			var starter = new GameObject("Starter");
			// The object stays inactive while its component is added and set up. The helper's
			// start-up code therefore runs only after SetActive(true), when UrlPrefix and Key are
			// already set.
			starter.SetActive(false);
			var helper = starter.AddComponent<StarterHelper>();
			helper.UrlPrefix = urlPrefix;
			helper.Key = "SoltaTraEarlyLearning";
			starter.SetActive(true);
			Host.Frame();
		}

		public string Execute(string line)
		{
			var output = new StringBuilder();
			// Splitting into at most two parts keeps every space after the command word, which the
			// type command needs.
			string[] words = line.Trim().Split(' ', 2);
			string rest = words.Length > 1 ? words[1] : string.Empty;
			// n(i) parses the i-th number after the command. For "drag 10 20 30 40", n(2) is 30. A
			// missing number throws IndexOutOfRangeException and bad text throws FormatException;
			// the catch below handles both.
			Func<int, float> n = i => float.Parse(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)[i], CultureInfo.InvariantCulture);
			try
			{
				switch (words[0])
				{
				case "click": Host.Click(n(0), n(1)); break;
				case "drag": Host.Drag(n(0), n(1), n(2), n(3)); break;
				// The key name is matched without regard to case. An unknown name throws
				// ArgumentException and becomes "bad command".
				case "key": Host.Key(Enum.Parse<KeyCode>(rest, true)); break;
				case "type": Host.Type(rest); break;
				case "photo": AdsPlugin.NextPhoto = rest; break;
				case "wait": Host.Wait(n(0)); break;
				case "pause": Host.Pause(true); break;
				case "resume": Host.Pause(false); break;
				case "show":
					foreach (var entry in Host.DrawLog)
					{
						output.AppendLine(entry.ToString());
					}
					break;
				case "add": // a new scene object with that game component, as a scene holds it
					Type type = typeof(StarterHelper).Assembly.GetType(rest);
					// A name that is not found, or that is not a MonoBehaviour, falls through to
					// the usage text.
					if (type == null || !type.IsSubclassOf(typeof(MonoBehaviour))) goto default;
					new GameObject(rest, type);
					break;
				case "quit": Host.Shutdown(); Ended = true; break;
				case "": break;
				default: output.AppendLine("commands: click x y, drag x1 y1 x2 y2, key NAME, type TEXT, photo PATH, wait SECONDS, pause, resume, show, add TYPE, quit"); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				output.AppendLine("bad command: " + line);
			}
			// The game may ask to quit during any command. The host is then shut down once and
			// Ended is set, so the caller's loop stops.
			if (Host.QuitRequested && !Ended)
			{
				Host.Shutdown();
				Ended = true;
			}
			for (; logShown < Host.Log.Count; logShown++)
			{
				output.AppendLine("log: " + Host.Log[logShown]);
			}
			return output.ToString();
		}
	}
}
