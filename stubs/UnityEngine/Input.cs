// Stands in for Unity's Input, Event, EventType and KeyCode: the host's mouse, keys and text for this frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, KeypadEnter,
		UpArrow, DownArrow, RightArrow, LeftArrow, Home, End, PageUp, PageDown, Menu,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Mouse0, Mouse1, JoystickButton0, JoystickButton1
	}

	public enum EventType
	{
		MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used, Ignore,
		[System.Obsolete] mouseDown = MouseDown, [System.Obsolete] mouseUp = MouseUp,
		[System.Obsolete] keyDown = KeyDown, [System.Obsolete] keyUp = KeyUp
	}

	public class Event
	{
		internal EventType t;
		internal Vector2 pos; // screen (GUI) coordinates
		public Vector2 delta;
		public KeyCode keyCode;
		public char character;
		public static Event current = new Event { t = EventType.Ignore };

		// while a modal window is up, input outside it reads as Ignore
		public EventType type { get { return GUI.Blocked && t != EventType.Repaint ? EventType.Ignore : t; } set { t = value; } }
		public Vector2 mousePosition
		{
			get { return new Vector2(pos.x - GUI.origin.x, pos.y - GUI.origin.y); }
			set { pos = new Vector2(value.x + GUI.origin.x, value.y + GUI.origin.y); }
		}
		public void Use() { if (!GUI.Blocked && t != EventType.Repaint && t != EventType.Layout) t = EventType.Used; }
	}

	public static class Input
	{
		internal static Vector2 pointer; // GUI coordinates, top-left
		internal static bool held, down, up;
		internal static float scroll;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static List<Event> events = new List<Event>();

		public static Vector3 mousePosition { get { return new Vector3(pointer.x, Screen.height - pointer.y, 0); } }
		/// <summary>
		/// Only button 0 is ever pressed here; Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		/// <summary>
		/// Any axis but "Mouse ScrollWheel" reads 0 here; Unity gives the configured axis value and
		/// throws for a name not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scroll : 0; }

		internal static void Add(EventType t, KeyCode key = KeyCode.None, char character = '\0', Vector2 delta = default(Vector2))
		{
			events.Add(new Event { t = t, pos = pointer, keyCode = key, character = character, delta = delta });
		}

		internal static void EndFrame()
		{
			down = up = false; scroll = 0;
			keysDown.Clear(); keysUp.Clear(); events.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			held = false; keys.Clear(); pointer = default(Vector2);
		}
	}
}
