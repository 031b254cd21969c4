// The driver a host uses instead of the Unity player: start a world, run frames, press, drag, type, read the draw log.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class DrawEntry
	{
		public string Kind;
		public Rect Rect;
		public string Name;
		public override string ToString()
		{
			Func<float, string> f = v => v.ToString("0.##", CultureInfo.InvariantCulture);
			return Kind + " " + f(Rect.x) + "," + f(Rect.y) + "," + f(Rect.width) + "," + f(Rect.height) + " " + Name;
		}
	}

	public static class Host
	{
		internal static string ResourcesPath;
		internal static List<DrawEntry> drawLog = new List<DrawEntry>();
		static List<string> log = new List<string>();

		public static IList<DrawEntry> DrawLog { get { return drawLog; } }
		public static IList<string> Log { get { return log; } }
		public static bool QuitRequested { get; internal set; }
		public static int RandomSeed { set { Random.InitState(value); } }

		internal static void AddLog(string line) { log.Add(line); }

		// a fresh world at time 0; the screen size stays as set
		public static void Start(string resourcesPath, string persistentDataPath, string temporaryCachePath)
		{
			Runtime.Reset();
			Input.Reset();
			GUI.Reset();
			Time.frameCount = 0;
			log = new List<string>();
			QuitRequested = false;
			ResourcesPath = resourcesPath;
			Application.persistentDataPath = persistentDataPath;
			Application.temporaryCachePath = temporaryCachePath;
		}

		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.width = width; Screen.height = height; Screen.dpi = dpi;
		}

		public static void Frame() { Runtime.Frame(); }
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / Time.deltaTime - 1e-4)); }

		// MouseDown and MouseUp are input for the next frame; Click, Drag, Key and Type run their frames.
		public static void MouseDown(float x, float y)
		{
			Input.pointer = new Vector2(x, y);
			Input.held = Input.down = true;
			Input.Add(EventType.MouseDown);
		}

		public static void MouseUp(float x, float y)
		{
			Input.pointer = new Vector2(x, y);
			Input.held = false;
			Input.up = true;
			Input.Add(EventType.MouseUp);
		}

		public static void Click(float x, float y)
		{
			MouseDown(x, y); Frame();
			MouseUp(x, y); Frame();
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			MouseDown(x1, y1); Frame();
			for (int i = 1; i <= 5; i++)
			{
				var from = Input.pointer;
				Input.pointer = new Vector2(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5);
				Input.Add(EventType.MouseDrag, delta: new Vector2(Input.pointer.x - from.x, Input.pointer.y - from.y));
				Frame();
			}
			Frames(25); // held still before the release, as a finger does (a dragged 3D piece follows with a lag)
			MouseUp(x2, y2); Frame();
		}

		public static void Key(KeyCode key)
		{
			Input.keys.Add(key); Input.keysDown.Add(key);
			Input.Add(EventType.KeyDown, key);
			Frame();
			Input.keys.Remove(key); Input.keysUp.Add(key);
			Input.Add(EventType.KeyUp, key);
			Frame();
		}

		// each character a KeyDown event with that character, all in one frame
		public static void Type(string text)
		{
			foreach (char c in text) Input.Add(EventType.KeyDown, KeyCode.None, c);
			Frame();
		}

		public static void Pause(bool paused) { Runtime.Pause(paused); }

		// every object destroyed (OnDisable, OnDestroy), as when the player quits
		public static void Shutdown() { Runtime.Shutdown(); }
	}
}
