/*
 * Shows a modal box comparing the running version with the latest one known from the server, with
 * a button that opens the home page and one that dismisses the box. OnGUI centres a 1000×640 panel
 * on the design canvas and draws it in a modal window, and the window callback reads keys itself.
 * Every way out goes through Close, which stores the latest version as the tip version before
 * removing the component.
 */
using UnityEngine;
using com.SoltaTra.Model;

// The update dialog: this version and the latest one; closing it stops the tip until a newer version.
public class UpdateDialogBox : MonoBehaviour
{
	CHScreen screen;
	Texture bottom;
	Texture background;
	GUIStyle textStyle;
	GUIStyle updateStyle;
	GUIStyle laterStyle;
	Rect bgRect;

	void Awake()
	{
		screen = new CHScreen();
		CHResources resources = new LocalResources("Interface");
		bottom = resources.GetTexture("bottom");
		background = resources.GetTexture("Home/updateTips");
		textStyle = new GUIStyle();
		textStyle.alignment = TextAnchor.MiddleCenter;
		textStyle.fontStyle = FontStyle.Bold;
		updateStyle = new GUIStyle();
		updateStyle.normal.background = resources.GetTexture2D("Home/update");
		laterStyle = new GUIStyle();
		laterStyle.normal.background = resources.GetTexture2D("Menu/laterDate");
	}

	void OnGUI()
	{
		GUI.depth = 0;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		screen.Height = screen.IsPhone ? 1200 : 1536;

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bottom);
		bgRect = new Rect((screen.Width - 1000) / 2f, (screen.Height - 640) / 2f, 1000f, 640f);
		// Window id 104 keeps this window apart from the feedback dialog's window 103.
		GUI.ModalWindow(104, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
	}

	void WindowFunc(int windowID)
	{
		//keys reach the modal window only
		if (Event.current.type == EventType.KeyUp && (Event.current.keyCode == KeyCode.Escape || Event.current.keyCode == KeyCode.Return))
		{
			// Return acts as the update button and Escape as the later button.
			bool update = Event.current.keyCode == KeyCode.Return;
			Event.current.Use();
			Close(update);
			return;
		}
		GUI.DrawTexture(screen.CanvasRect(0f, 0f, bgRect.width, bgRect.height), background);
		textStyle.fontSize = screen.FontSize(48);
		// The heading switches on IsLatestVersion, so the same box also serves to confirm that no
		// update is needed.
		GUI.Label(screen.CanvasRect(0f, 60f, bgRect.width, 120f), EarlyLearningHelper.IsLatestVersion ? "已是最新版本！\nThis is the latest version!" : "发现新版本！\nA new version is available!", textStyle);
		GUI.Label(screen.CanvasRect(0f, 220f, bgRect.width, 180f), string.Format("当前版本 Current version: {0}\n最新版本 Latest version: {1}",
			ConfigHelper.MajorVersion, EarlyLearningHelper.Basics.LatestVersion), textStyle);

		if (GUI.Button(screen.CanvasRect(200f, 480f, 260f, 100f), string.Empty, updateStyle))
		{
			Close(true);
		}
		if (GUI.Button(screen.CanvasRect(540f, 480f, 260f, 100f), string.Empty, laterStyle))
		{
			Close(false);
		}
	}

	void Close(bool update)
	{
		SoundPlayer.Player.Click();
		if (update)
		{
			//the home page, as HomeView.Home
			Application.OpenURL("http://home.example/");
		}
		// When the latest version is unknown (null), the stored tip version stays as it was.
		ConfigHelper.TipsVersion = EarlyLearningHelper.Basics.LatestVersion ?? ConfigHelper.TipsVersion;
		Destroy(this);
	}
}
