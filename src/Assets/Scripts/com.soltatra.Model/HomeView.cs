/*
 * Draws the home screen with Unity's immediate-mode GUI and reacts to its buttons and the back
 * key. The constructor loads every button texture once. OnDraw lays out buttons on a CHScreen
 * canvas and hands off to other views by adding components to the host MonoBehaviour. Escape must
 * be pressed twice within two seconds to quit; the applyQuit flag and a coroutine on the host keep
 * that window.
 */
using System.Collections;
using com.SoltaTra.Model;
using UnityEngine;

public class HomeView
{
	private CHScreen screen;
	private CHResources resources;
	
	private GUIStyle musicStyle;
	private GUIStyle infoTipsStyle;
	private GUIStyle aboutStyle;
	private GUIStyle homeStyle;
	private GUIStyle updateStyle;
	private GUIStyle feedbackStyle;
	private GUIStyle musicswitchStyle;
	private GUIStyle recommendStyle;
	private GUIStyle settingStyle;
	private GUIStyle updateTipsStyle;
	private GUIStyle pointsTipsStyle;
	private GUIStyle shareStyle;
	private GUIStyle startgameStyle;

	private Rect startgameRect;
	private bool showSettingBar;

	/// <summary>
	/// Host component used to run coroutines and to attach the views opened from here.
	/// </summary>
	private MonoBehaviour behaviour;

	private bool applyQuit;
	
	/// <summary>
	/// The music switch icon follows the stored BackgroundMusicSwitch value, so it matches the
	/// setting at launch.
	/// </summary>
	public HomeView(MonoBehaviour behaviour)
	{
		screen = new CHScreen();
		this.behaviour = behaviour;
		resources = new LocalResources("Interface/Home");
		musicStyle = new GUIStyle();
		musicStyle.normal.background = new LocalResources("Interface/Menu").GetTexture2D("music");
		startgameStyle = new GUIStyle();
		startgameStyle.normal.background = new LocalResources("Interface/Menu").GetTexture2D("startgame");
		aboutStyle = new GUIStyle();
		aboutStyle.normal.background = resources.GetTexture2D("about");
		homeStyle = new GUIStyle();
		homeStyle.normal.background = resources.GetTexture2D("home");
		updateStyle = new GUIStyle();
		updateStyle.normal.background = resources.GetTexture2D("update");
		feedbackStyle = new GUIStyle();
		feedbackStyle.normal.background = resources.GetTexture2D("feedback");
		musicswitchStyle = new GUIStyle();
		if(ConfigHelper.BackgroundMusicSwitch == "1")
		{
			musicswitchStyle.normal.background = resources.GetTexture2D("musicOnTV");
		}
		else
		{
			musicswitchStyle.normal.background = resources.GetTexture2D("musicOffTV");
		}
		recommendStyle = new GUIStyle();
		recommendStyle.normal.background = resources.GetTexture2D("recommend");
		settingStyle = new GUIStyle();
		settingStyle.normal.background = resources.GetTexture2D("setting");
		infoTipsStyle = new GUIStyle();
		infoTipsStyle.normal.background = resources.GetTexture2D("infoTips");
		updateTipsStyle = new GUIStyle();
		updateTipsStyle.normal.background = resources.GetTexture2D("updateTips");
		pointsTipsStyle = new GUIStyle();
		pointsTipsStyle.fontStyle = FontStyle.Bold;
		pointsTipsStyle.normal.textColor = new Color(0.863f, 0.3778f, 0.0f);
		shareStyle = new GUIStyle();
		shareStyle.normal.background = resources.GetTexture2D("share");

	}
	
	/// <summary>
	/// Uses Event.current and GUI.Button, so it has to run inside an OnGUI call.
	/// </summary>
	public void OnDraw()
	{
		screen.Recalc();
		// Height is set before any CanvasRect call because the start button is placed from it.
		screen.Height = screen.IsPhone ? 960 : 1536;
        //按下返回键
		if(Event.current.type==EventType.keyDown && Event.current.keyCode == KeyCode.Escape && !GUIUtility.hasModalWindow)
		{
			// The first press shows the tip and arms applyQuit; DelayedQuit disarms it after 2
			// seconds.
			if(!this.applyQuit)
			{
				SDKEvents.InfoTipsHandle("再按一次离开!\nPress again to leave!");
				this.applyQuit = true;
				behaviour.StartCoroutine(this.DelayedQuit());
			}
            else
            {
				Application.Quit();
				Application.ExternalCall("QuitPlayer");
			}
		}

		//程序说明
		if(GUI.Button(screen.CanvasRect(10f, 12f, 128f, 128f), string.Empty, aboutStyle))
		{
			About();
		}

		//音乐开启
		if(GUI.Button(screen.CanvasRect(148f, 12f, 128f, 128f), string.Empty, musicswitchStyle))
		{
			MusicSwitch();
		}

		// On a phone canvas the top is 960 - 175 = 785, so the 160-high button ends at 945,
		// leaving a 15 margin.
		startgameRect = screen.CanvasRect(15f, screen.Height -175f, 360f, 160f);
		if(GUI.Button(startgameRect, string.Empty, startgameStyle))
		{
			StartGame();
		}
	}

	private System.Collections.IEnumerator DelayedQuit()
	{
		yield return new WaitForSeconds(2);
		this.applyQuit = false;
	}
	
	public void Home()
	{
		SoundPlayer.Player.Click();
		Application.OpenURL("http://home.example/");
	}
	
	/// <summary>
	/// Returns the new visibility of the setting bar.
	/// </summary>
	public bool Setting()
	{
		SoundPlayer.Player.Click();
		showSettingBar = !showSettingBar;
		return showSettingBar;
	}
	
	/// <summary>
	/// Disabling the host stops its Unity callbacks while AboutView is shown.
	/// </summary>
	public void About()
	{
		SoundPlayer.Player.Click();
		behaviour.gameObject.AddComponent<AboutView>();
		behaviour.enabled = false;
	}
	
	/// <summary>
	/// The dialog is added on top; the host stays enabled and the setting bar closes.
	/// </summary>
	public void Feedback()
	{
		SoundPlayer.Player.Click();
		behaviour.gameObject.AddComponent<FeedbackDialogBox>();
		showSettingBar = false;
	}
	
	public void Update()
	{
		SoundPlayer.Player.Click();
		behaviour.gameObject.AddComponent<UpdateDialogBox>();
		showSettingBar = false;
	}
	
	public void StartGame()
	{
		SoundPlayer.Player.Click();
		var gameView = behaviour.gameObject.AddComponent<GameView>();
		// Opens the game view on ContentsHelper's puzzle games list, with -1 and no second
		// argument.
		gameView.InitGameInfo(-1, null, behaviour, ContentsHelper.PuzzleGames);
		behaviour.enabled = false;
	}

	/// <summary>
	/// Flips the stored switch, swaps the icon, then stops the player or starts the menu BGM.
	/// </summary>
	public void MusicSwitch()
	{
		SoundPlayer.Player.Click();
		//MusicOn = 1, MusicOff = 0;
		if(ConfigHelper.BackgroundMusicSwitch == "1")
		{
			musicswitchStyle.normal.background = resources.GetTexture2D("musicOffTV");
			ConfigHelper.BackgroundMusicSwitch = "0";
			SoundPlayer.Player.Stop();
		}
		else
		{
			musicswitchStyle.normal.background = resources.GetTexture2D("musicOnTV");
			ConfigHelper.BackgroundMusicSwitch = "1";
			SoundPlayer.Player.Play(new LocalResources("Interface/Menu").GetObject<AudioClip>("BGM"), true);
		}
	}
}
