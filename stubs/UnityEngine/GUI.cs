// Stands in for Unity's immediate-mode GUI: GUI, GUIStyle, GUIContent, GUIUtility, GUISkin, RectOffset; a draw log instead of pixels.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextClipping { Overflow, Clip }

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public TextClipping clipping;
		public Font font;
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
		public static GUIStyle none { get { return new GUIStyle(); } }

		// plain metrics: each character 0.6 of the font size wide, one font size high
		public Vector2 CalcSize(GUIContent content)
		{
			float f = fontSize == 0 ? 14 : fontSize;
			return new Vector2((content?.text ?? "").Length * f * 0.6f, f);
		}
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public class GUISkin : Object
	{
		public Font font;
	}

	public static class GUIUtility
	{
		// a modal window shown this frame, or last frame by a behaviour still live
		public static bool hasModalWindow
		{
			get { return GUI.modalFrame == Time.frameCount || GUI.modalFrame == Time.frameCount - 1 && GUI.modalOwner && GUI.modalOwner.Live; }
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static Color color = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static GUISkin skin = new GUISkin();

		internal static Vector2 origin;
		static Stack<Vector2> groups = new Stack<Vector2>();
		static List<DrawEntry> log;
		static MonoBehaviour owner;
		static int fieldIndex, modalDepth;
		internal static int modalFrame = -10;
		internal static MonoBehaviour modalOwner;
		static bool inputPass;
		static MonoBehaviour focusOwner;
		static int focusIndex;

		internal static bool Blocked { get { return inputPass && modalDepth == 0 && GUIUtility.hasModalWindow; } }

		internal static void Reset()
		{
			skin = new GUISkin(); modalFrame = -10; modalOwner = focusOwner = null; log = null;
			Event.current = new Event { t = EventType.Ignore };
			Host.drawLog = new List<DrawEntry>();
		}

		// one round per input event (lowest depth first, until one uses it), then the Repaint pass (highest depth first)
		internal static void Passes(List<MonoBehaviour> all)
		{
			var order = all.OrderByDescending(m => m.guiDepth).ToList();
			inputPass = true;
			foreach (var e in Input.events.ToArray())
			{
				var live = order.Where(m => m.Live).ToList(); // an event goes only to those enabled when it began
				for (int i = live.Count - 1; i >= 0 && e.t != EventType.Used; i--) Run(live[i], e);
			}
			inputPass = false;
			log = new List<DrawEntry>();
			var repaint = new Event { t = EventType.Repaint, pos = Input.pointer };
			foreach (var m in order) Run(m, repaint);
			Host.drawLog = log;
			log = null;
		}

		static void Run(MonoBehaviour m, Event e)
		{
			if (!m.Live) return;
			Event.current = e;
			owner = m; depth = m.guiDepth; fieldIndex = 0; modalDepth = 0;
			color = Color.white; enabled = true; origin = default(Vector2); groups.Clear();
			Runtime.Call(m, "OnGUI");
			m.guiDepth = depth;
			owner = null; origin = default(Vector2);
			Event.current = new Event { t = EventType.Ignore, pos = Input.pointer };
		}

		static void Draw(string kind, Rect r, string name)
		{
			if (log != null && Event.current.t == EventType.Repaint && color.a > 0)
				log.Add(new DrawEntry { Kind = kind, Rect = new Rect(r.x + origin.x, r.y + origin.y, r.width, r.height), Name = name ?? "" });
		}

		static bool Clicked(Rect r)
		{
			var e = Event.current;
			// A release inside the rect counts as a click wherever the press began; Unity's
			// GUI.Button also needs the press to have begun on the same button.
			if (!enabled || e.type != EventType.MouseUp || !r.Contains(e.mousePosition)) return false;
			e.Use();
			return true;
		}

		public static void BeginGroup(Rect position)
		{
			groups.Push(origin);
			origin = new Vector2(origin.x + position.x, origin.y + position.y);
		}
		public static void EndGroup() { if (groups.Count > 0) origin = groups.Pop(); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), null); }
		public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), null); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, null); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			string name = !string.IsNullOrEmpty(content.text) ? content.text
				: content.image ? content.image.name : style != null && style.normal.background ? style.normal.background.name : "";
			Draw("button", position, name);
			return Clicked(position);
		}

		public static void Label(Rect position, string text) { Label(position, text, null); }
		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(text)) Draw("label", position, text);
			else if (style != null && style.normal.background) Draw("label", position, style.normal.background.name);
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		/// <summary>
		/// The scale mode is ignored and the whole rect is logged; Unity fits the image into the
		/// rect by that mode.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { if (image) Draw("texture", position, image.name); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image, scaleMode); }
		/// <summary>
		/// The texture coordinates are ignored and the whole image is logged, unlike Unity, which
		/// draws only that part of the texture.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTexture(position, image); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { DrawTexture(position, image); }

		// a click focuses the field; typed characters and Backspace then edit it
		public static string TextField(Rect position, string text) { return TextField(position, text, -1, null); }
		public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, null); }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }
		/// <summary>
		/// Characters are only appended at the end and Backspace drops the last one; Unity's field
		/// also keeps a cursor and a selection that the arrow keys and clicks move.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			text = text ?? "";
			int id = fieldIndex++;
			var e = Event.current;
			bool focused = focusOwner == (object)owner && focusIndex == id;
			if (enabled && e.type == EventType.MouseDown && position.Contains(e.mousePosition))
			{
				focusOwner = owner; focusIndex = id;
				e.Use();
			}
			else if (enabled && focused && e.type == EventType.KeyDown)
			{
				if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); e.Use(); }
				else if (e.character >= ' ') { if (maxLength < 0 || text.Length < maxLength) text += e.character; e.Use(); }
			}
			Draw("field", position, text);
			return text;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return Show(id, clientRect, func, false); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return Show(id, clientRect, func, false); }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { return Show(id, clientRect, func, true); }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return Show(id, clientRect, func, true); }
		/// <summary>
		/// The window function runs at once inside the caller's OnGUI, no frame or title is drawn,
		/// and the rect comes back unchanged; Unity calls window functions after the other GUI code
		/// and draws the window with its text.
		/// </summary>
		static Rect Show(int id, Rect r, WindowFunction func, bool modal)
		{
			if (modal) { modalFrame = Time.frameCount; modalOwner = owner; modalDepth++; }
			BeginGroup(r);
			try { func(id); }
			finally { EndGroup(); if (modal) modalDepth--; }
			return r;
		}
	}
}
