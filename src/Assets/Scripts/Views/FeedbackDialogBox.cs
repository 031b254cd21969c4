/*
 * Shows a modal feedback form over a full-screen backdrop and sends its text to the server. Awake
 * loads the textures and builds the styles once. Each frame, OnGUI sizes the design canvas and
 * opens a modal window whose callback draws the title, the text field and two buttons. Submit sets
 * a sending flag that disables the submit button until the server callback clears it. Escape,
 * cancel and a non-null server answer each remove the component.
 */
using UnityEngine;

// The feedback dialog (HomeView.Feedback): the text goes to the server, its answer is shown as a tip.
public class FeedbackDialogBox : MonoBehaviour
{
	CHScreen screen;
	Texture bottom;
	Texture background;
	GUIStyle titleStyle;
	GUIStyle fieldStyle;
	GUIStyle submitStyle;
	GUIStyle cancelStyle;
	Rect bgRect;
	string text = string.Empty;
	bool sending;

	void Awake()
	{
		screen = new CHScreen();
		CHResources resources = new LocalResources("Interface");
		bottom = resources.GetTexture("bottom");
		background = resources.GetTexture("Purchase/background");
		titleStyle = new GUIStyle();
		titleStyle.alignment = TextAnchor.MiddleCenter;
		titleStyle.fontStyle = FontStyle.Bold;
		fieldStyle = new GUIStyle();
		fieldStyle.alignment = TextAnchor.UpperLeft;
		fieldStyle.wordWrap = true;
		fieldStyle.padding = new RectOffset(10, 10, 10, 10);
		fieldStyle.normal.background = resources.GetTexture2D("Purchase/phoneNumField");
		submitStyle = new GUIStyle();
		submitStyle.normal.background = resources.GetTexture2D("Menu/submit");
		cancelStyle = new GUIStyle();
		cancelStyle.normal.background = resources.GetTexture2D("Purchase/cancel");
	}

	void OnGUI()
	{
		// Depth 0 draws this dialog above OnGUI views with a larger depth, such as the music
		// player's 10.
		GUI.depth = 0;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		// The canvas height is fixed for each device class after Recalc, so the 1200×720 panel is
		// centred in design units; on a phone, for example, its top lands at (1200 - 720) / 2 =
		// 240.
		screen.Height = screen.IsPhone ? 1200 : 1536;

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bottom);
		bgRect = new Rect((screen.Width - 1200) / 2f, (screen.Height - 720) / 2f, 1200f, 720f);
		GUI.ModalWindow(103, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
	}

	void WindowFunc(int windowID)
	{
		//keys reach the modal window only
		if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)
		{
			Event.current.Use();
			Close();
			return;
		}
		GUI.DrawTexture(screen.CanvasRect(0f, 0f, bgRect.width, bgRect.height), background);
		titleStyle.fontSize = screen.FontSize(56);
		fieldStyle.fontSize = screen.FontSize(40);
		GUI.Label(screen.CanvasRect(0f, 40f, bgRect.width, 80f), "意见反馈 Feedback", titleStyle);
		// A maxLength of 200 makes the field drop any input past 200 characters.
		text = GUI.TextField(screen.CanvasRect(100f, 160f, 1000f, 340f), text, 200, fieldStyle);

		GUI.enabled = !sending;
		if (GUI.Button(screen.CanvasRect(330f, 570f, 260f, 100f), string.Empty, submitStyle))
		{
			Submit();
		}
		GUI.enabled = true;
		if (GUI.Button(screen.CanvasRect(610f, 570f, 260f, 100f), string.Empty, cancelStyle))
		{
			Close();
		}
	}

	void Submit()
	{
		SoundPlayer.Player.Click();
		if (text.Trim().Length == 0)
		{
			SDKEvents.ErrorHandle(-1, "请输入反馈内容！\nPlease enter your feedback!");
			return;
		}
		sending = true;
		// The callback clears sending before its null check, so a failed request makes the submit
		// button clickable again. The `this` test skips the tip when the component was destroyed
		// while waiting, because a destroyed Unity object compares as false.
		APIQueryHelper.Feedback(text, delegate(string result) {
			sending = false;
			if (result != null && this)
			{
				SDKEvents.InfoTipsHandle(result);
				Destroy(this);
			}
		});
	}

	void Close()
	{
		SoundPlayer.Player.Click();
		Destroy(this);
	}
}
