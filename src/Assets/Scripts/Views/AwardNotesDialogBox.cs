/*
 * Shows the "get points" dialog as a modal window over a PurchaseView. It has three buttons: one
 * opens the offers wall, one starts a purchase of 100 points, and one closes the dialog. Escape
 * also closes it. On close, OnDestroy returns the modal window to the PurchaseView on the same
 * object. During a purchase that hand-back is left to AppStorePlugin, and the buying flag records
 * which case applies.
 */
using UnityEngine;
using com.SoltaTra.Model;

// How to get points (the purchase views' recharge button): the offers wall or the App Store.
public class AwardNotesDialogBox : MonoBehaviour
{
	CHScreen screen;
	Texture background;
	GUIStyle titleStyle;
	GUIStyle notesStyle;
	GUIStyle freeStyle;
	GUIStyle buyStyle;
	GUIStyle closeStyle;
	Rect bgRect;
	bool buying;

	void Awake()
	{
		screen = new CHScreen();
		CHResources resources = new LocalResources("Interface/Purchase");
		background = resources.GetTexture("background");
		titleStyle = new GUIStyle();
		titleStyle.alignment = TextAnchor.MiddleCenter;
		titleStyle.fontStyle = FontStyle.Bold;
		notesStyle = new GUIStyle();
		notesStyle.wordWrap = true;
		freeStyle = new GUIStyle();
		freeStyle.normal.background = resources.GetTexture2D("freePoints");
		buyStyle = new GUIStyle();
		buyStyle.normal.background = resources.GetTexture2D("buyPoints");
		closeStyle = new GUIStyle();
		closeStyle.normal.background = resources.GetTexture2D("cancel");
	}

	void OnGUI()
	{
		// A depth of -1 draws above the views, which use 10 and 20.
		GUI.depth = -1;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		// Phones use a 1200-high canvas, which makes the dialog larger on screen.
		screen.Height = screen.IsPhone ? 1200 : 1536;

		// The 1100x760 box is centred on the canvas, and WindowFunc draws inside it using the same
		// sizes.
		bgRect = new Rect((screen.Width - 1100) / 2f, (screen.Height - 760) / 2f, 1100f, 760f);
		GUI.ModalWindow(105, screen.CanvasRect(bgRect), WindowFunc, string.Empty, GUIStyle.none);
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
		// Inside the window, coordinates are relative to the window's corner, so the background
		// starts at 0,0.
		GUI.DrawTexture(screen.CanvasRect(0f, 0f, bgRect.width, bgRect.height), background);
		titleStyle.fontSize = screen.FontSize(56);
		notesStyle.fontSize = screen.FontSize(40);
		GUI.Label(screen.CanvasRect(0f, 40f, bgRect.width, 80f), "获取积分 Get points", titleStyle);
		GUI.Label(screen.CanvasRect(80f, 150f, 940f, 380f), string.Format(
			"1. 免费积分：完成积分墙里的任务。\n   Free points: finish a task on the offers wall.\n" +
			"2. 购买积分：在 App Store 购买 100 积分。\n   Buy points: 100 points from the App Store.\n\n" +
			"当前积分 Points: {0}", EarlyLearningHelper.Basics.Points), notesStyle);

		if (GUI.Button(screen.CanvasRect(100f, 560f, 260f, 100f), string.Empty, freeStyle))
		{
			SoundPlayer.Player.Click();
			AdsPlugin.ShowOffersWall();
		}
		if (GUI.Button(screen.CanvasRect(420f, 560f, 260f, 100f), string.Empty, buyStyle))
		{
			SoundPlayer.Player.Click();
			//AppStorePlugin shows the wait and gives the purchase view back its modal window
			buying = true;
			gameObject.AddComponent<AppStorePlugin>();
			AppStore.Buy(gameObject, 100);
			Destroy(this);
		}
		if (GUI.Button(screen.CanvasRect(740f, 560f, 260f, 100f), string.Empty, closeStyle))
		{
			Close();
		}
	}

	void Close()
	{
		SoundPlayer.Player.Click();
		Destroy(this);
	}

	/// <summary>
	/// This runs both for Close and for the buy button. GetComponent returns nothing when no
	/// PurchaseView shares the object.
	/// </summary>
	void OnDestroy()
	{
		PurchaseView view = GetComponent<PurchaseView>();
		if (view && !buying)
		{
			view.SetToModalWindow();
		}
	}
}
