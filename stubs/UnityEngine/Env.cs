// Stands in for Unity's Time, Screen, Application, SystemInfo, Debug, Handheld and SleepTimeout: a deterministic headless TV.

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer, WindowsPlayer, OSXPlayer, LinuxPlayer, WindowsEditor, OSXEditor }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Time
	{
		public static int frameCount { get; internal set; }
		internal static double now { get { return frameCount * 0.02; } }
		// every frame the time grows by deltaTime
		public static float time { get { return (float)now; } }
		/// <summary>
		/// Fixed at 0.02 seconds on every frame here, while Unity gives the measured length of the
		/// last frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 2048;
		public static int height { get; internal set; } = 1536;
		public static float dpi { get; internal set; } = 160;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		/// <summary>
		/// Always Android here; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get; internal set; } = "";
		public static string temporaryCachePath { get; internal set; } = "";
		public static void Quit() { Host.QuitRequested = true; Host.AddLog("Application.Quit"); }
		public static void OpenURL(string url) { Host.AddLog("OpenURL " + url); }
		public static void ExternalCall(string functionName, params object[] args)
		{
			Host.AddLog("ExternalCall " + functionName + (args.Length > 0 ? " " + string.Join(", ", args) : ""));
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless TV"; } }
		public static string deviceUniqueIdentifier { get { return "headless-tv-0001"; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.AddLog(message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { Host.AddLog("Warning: " + message); }
		public static void LogError(object message) { Host.AddLog("Error: " + message); }
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.Full)
		{
			Host.AddLog("PlayFullScreenMovie " + path + " (no video here)");
			return true;
		}
	}
}
