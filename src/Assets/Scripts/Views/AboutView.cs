/*
 * Shows the about page with an info image, bilingual text and the app version. It is drawn every
 * frame in OnGUI. The return button or Escape gives control back to the ChapterView on the same
 * object and removes this component.
 */
using UnityEngine;
using com.SoltaTra.Model;

// The about page (HomeView.About); return goes back to the main menu.
public class AboutView : MonoBehaviour
{
	CHScreen screen;
	Texture backgroundTex;
	Texture infoTex;
	GUIStyle returnStyle;
	GUIStyle textStyle;

	void Awake()
	{
		screen = new CHScreen();
		backgroundTex = new LocalResources("Interface/Menu").GetTexture("background");
		infoTex = new LocalResources("Interface/Home").GetTexture("infoTips");
		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
		textStyle = new GUIStyle();
		textStyle.normal.textColor = Color.white;
		textStyle.alignment = TextAnchor.MiddleCenter;
		textStyle.wordWrap = true;
	}

	void OnGUI()
	{
		GUI.depth = 10;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		// Phones use a 960-high canvas, so each canvas unit covers more pixels and the page
		// appears larger. Setting Height also recomputes Width and Scale.
		screen.Height = screen.IsPhone ? 960 : 1536;

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);
		// The 1400x1000 panel is centred horizontally on the canvas, 200 units from the top.
		Rect infoRect = screen.CanvasRect((screen.Width - 1400) / 2f, 200f, 1400f, 1000f);
		GUI.DrawTexture(infoRect, infoTex);
		textStyle.fontSize = screen.FontSize(48);
		GUI.Label(infoRect, "看图识字、动画和小游戏，陪宝宝快乐学习中文和英文。\nFlash cards, cartoons and small games: learn Chinese and English with fun.", textStyle);
		GUI.Label(screen.CanvasRect(0f, screen.Height - 200f, screen.Width, 80f), "版本 Version: " + ConfigHelper.Version, textStyle);

		if (GUI.Button(screen.CanvasRect(0f, 0f, 218f, 168f), string.Empty, returnStyle)
			|| (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
		{
			SoundPlayer.Player.Click();
			// Using the event keeps other OnGUI handlers from also acting on this Escape or click.
			Event.current.Use();
			GetComponent<ChapterView>().enabled = true;
			Destroy(this);
		}
	}
}
