/*
 * Reports errors and tips in the debug log and on screen. Show puts the message into a single
 * TipsView, recreated through EngineBehaviour.Keep if it was destroyed. That view draws the latest
 * message until its deadline passes, so a new message replaces the old one and restarts the two
 * seconds.
 */
using UnityEngine;

// Errors and tips: a tip on screen for two seconds, and in the log
public static class SDKEvents
{
	static TipsView tips;

	public static void ErrorHandle(int code, string message)
	{
		Debug.Log("Error " + code + ": " + message);
		Show(message);
	}

	public static void InfoTipsHandle(string message)
	{
		Debug.Log(message);
		Show(message);
	}

	static void Show(string message)
	{
		tips = EngineBehaviour.Keep(tips);
		tips.message = message;
		// The deadline uses Time.time, so it is measured in game time.
		tips.until = Time.time + 2f;
	}
}

// Draws the last tip on top of every screen
public class TipsView : MonoBehaviour
{
	public string message;
	public float until;
	CHScreen screen;
	GUIStyle style;

	void OnGUI()
	{
		if (Time.time >= until)
		{
			return;
		}
		// The style and its 1x1 translucent black background are built once, on the first frame
		// that has a tip to show.
		if (style == null)
		{
			screen = new CHScreen();
			Texture2D background = new Texture2D(1, 1);
			background.SetPixel(0, 0, new Color(0f, 0f, 0f, 0.7f));
			background.Apply();
			style = new GUIStyle();
			style.normal.background = background;
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
		}
		// A lower depth draws on top, and -100 is below the depths the views use.
		GUI.depth = -100;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		style.fontSize = screen.FontSize(44);
		// The label is 1600x200 canvas units, centred horizontally, with its top 400 units above
		// the bottom edge.
		GUI.Label(screen.CanvasRect(screen.Width / 2f - 800f, screen.Height - 400f, 1600f, 200f), message, style);
	}
}
