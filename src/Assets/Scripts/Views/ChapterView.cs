/*
 * Shows the main menu: three card views side by side, the home buttons, and a TV-remote hotspot
 * grid. The views are built in Update once StarterHelper reports that start-up is done; until then
 * OnGUI shows a loading bar. SwitchCardsView changes the shown view and eases shift back to 0, so
 * the views slide into their new slots. Each OnGUI rebuilds the remote's hotspots from the current
 * view and the setting bar, so they follow page and layout changes.
 */
using UnityEngine;
using com.SoltaTra.Model;

// The main menu: the three card views (object cards, word cards, cartoons) and the home buttons.
public class ChapterView : MonoBehaviour
{
	// a neighbour view lies this far aside, so that its tab stays at the screen edge
	const float viewOffset = 1615f;

	CHScreen screen;
	Texture backgroundTex;
	Texture lineLoaderTex;
	GUIStyle tipsStyle;
	GUIStyle homeStyle;
	GUIStyle updateStyle;
	GUIStyle feedbackStyle;

	HomeView homeView;
	ChapterMainView[] cardsViews;
	/// <summary>
	/// This is the index of the shown view in cardsViews, from 0 to 2.
	/// </summary>
	int currentIndex;
	/// <summary>
	/// Extra offset, in view widths, added to every view's slot while a switch slides. It is 0 at
	/// rest.
	/// </summary>
	float shift;
	/// <summary>
	/// Blocks a new switch until the current slide's animation has ended.
	/// </summary>
	bool switching;
	bool showSettingBar;
	TVRemoteControl remoteControl;

	void Awake()
	{
		screen = new CHScreen();
		backgroundTex = new LocalResources("Interface/Menu").GetTexture("background");
		lineLoaderTex = new LocalResources("Tips").GetTexture("lineLoader");
		tipsStyle = new GUIStyle();
		tipsStyle.normal.textColor = Color.white;
		tipsStyle.alignment = TextAnchor.MiddleCenter;

		CHResources resources = new LocalResources("Interface/Home");
		homeStyle = new GUIStyle();
		homeStyle.normal.background = resources.GetTexture2D("home");
		updateStyle = new GUIStyle();
		updateStyle.normal.background = resources.GetTexture2D("update");
		feedbackStyle = new GUIStyle();
		feedbackStyle.normal.background = resources.GetTexture2D("feedback");
	}

	void OnEnable()
	{
		if (ConfigHelper.BackgroundMusicSwitch == "1")
		{
			AudioClip bgm = new LocalResources("Interface/Menu").GetObject<AudioClip>("BGM");
			AudioSource music = SoundPlayer.Player.musicAudio;
			// The music is not restarted if the menu music is already playing, so returning to the
			// menu keeps it going.
			if (!music || music.clip != bgm || !music.isPlaying)
			{
				SoundPlayer.Player.Play(bgm, true);
			}
		}
	}

	void Update()
	{
		// This runs only once, because cardsViews is non-null from then on.
		if (cardsViews == null && StarterHelper.InitFinished)
		{
			homeView = new HomeView(this);
			cardsViews = new ChapterMainView[] {
				new ChapterMainView(this, ChapterType.ObjectCard, true),
				new ChapterMainView(this, ChapterType.WordCard),
				new ChapterMainView(this, ChapterType.Cartoon)
			};
			remoteControl = new TVRemoteControl(Hotspots(), 1, 2);
			remoteControl.OnSelect += RemoteControl_OnSelect;

			if (EarlyLearningHelper.NeedUpdateTips && !EarlyLearningHelper.IsLatestVersion)
			{
				gameObject.AddComponent<UpdateDialogBox>();
			}
		}
	}

	// -1 left, 0 shown, 1 right
	int Slot(int index)
	{
		// With currentIndex 0: index 0 gives 4%3-1 = 0, index 1 gives 5%3-1 = 1, and index 2 gives
		// 6%3-1 = -1. The +4 keeps the left operand positive.
		return (index - currentIndex + 4) % 3 - 1;
	}

	public void SwitchCardsView(int index)
	{
		if (index == currentIndex || switching)
		{
			return;
		}
		SoundPlayer.Player.Click();
		switching = true;
		//all views slide by one place, the new one comes from its side
		shift = Slot(index);
		currentIndex = index;
		cardsViews[index].CheckInit();
		// A step of 0.05 gives about 20 frames of sliding.
		EvaluateAnimation.StartEasing(EaseType.easeInOutQuad, shift, 0, 0.05f, v => shift = v, () => switching = false);
	}

	Hotspot[,] Hotspots()
	{
		// This is the number of cards on the current page. Card hotspots at or past this number
		// get false as their last argument.
		int count = cardsViews[currentIndex].CurrentPageCount();
		Hotspot about = new Hotspot(1, screen.CanvasRect(10f, 12f, 128f, 128f));
		Hotspot music = new Hotspot(2, screen.CanvasRect(148f, 12f, 128f, 128f));
		// With the setting bar hidden, the home, update and feedback cells reuse the music
		// hotspot, so that row of the grid stays filled.
		Hotspot home = showSettingBar ? new Hotspot(3, screen.CanvasRect(286f, 12f, 128f, 128f)) : music;
		Hotspot update = showSettingBar ? new Hotspot(4, screen.CanvasRect(424f, 12f, 128f, 128f)) : music;
		Hotspot feedback = showSettingBar ? new Hotspot(5, screen.CanvasRect(562f, 12f, 128f, 128f)) : music;
		Hotspot left = new Hotspot(6, screen.DesignRect(0f, 297f, 128f, 256f));
		Hotspot previous = new Hotspot(7, screen.DesignRect(152f, 700f, 128f, 128f));
		Hotspot next = new Hotspot(8, screen.DesignRect(1768f, 700f, 128f, 128f));
		Hotspot right = new Hotspot(9, screen.DesignRect(1915f, 297f, 128f, 256f));
		Hotspot startgame = new Hotspot(10, screen.CanvasRect(15f, screen.Height - 175f, 360f, 160f));

		// The grid is 4 rows by 7 columns. A hotspot repeated in several cells covers them all,
		// and the nulls are filled by the card loop below.
		Hotspot[,] hotspots = new Hotspot[4, 7] {
			{ about, about, music, home, update, feedback, feedback },
			{ left, previous, null, null, null, next, right },
			{ left, previous, null, null, null, next, right },
			{ startgame, startgame, startgame, startgame, startgame, startgame, startgame }
		};
		//the six cards of the page
		for (int i = 0; i < 6; i++)
		{
			// For i = 4: row 2, column 3, at design x 394 + 430 = 824 and y 360 + 420 = 780.
			hotspots[1 + i / 3, 2 + i % 3] = new Hotspot(20 + i, screen.DesignRect(394f + 430f * (i % 3), 360f + 420f * (i / 3), 400f, 400f), i < count);
		}
		return hotspots;
	}

	void RemoteControl_OnSelect(int id)
	{
		ChapterMainView view = cardsViews[currentIndex];
		switch (id)
		{
		case 1:
			homeView.About();
			break;
		case 2:
			homeView.MusicSwitch();
			break;
		case 3:
			homeView.Home();
			break;
		case 4:
			showSettingBar = false;
			homeView.Update();
			break;
		case 5:
			showSettingBar = false;
			homeView.Feedback();
			break;
		case 6:
			// (currentIndex + 2) % 3 is the previous view, wrapping around, so 0 goes to 2. Case 9
			// goes to the next view.
			SwitchCardsView((currentIndex + 2) % 3);
			break;
		case 7:
			view.SwicthPage(false);
			break;
		case 8:
			view.SwicthPage(true);
			break;
		case 9:
			SwitchCardsView((currentIndex + 1) % 3);
			break;
		case 10:
			homeView.StartGame();
			break;
		default:
			// Card hotspots use ids 20 to 25. An id past the page's card count is ignored.
			if (id - 20 < view.CurrentPageCount())
			{
				view.SelectChapter(id - 20);
			}
			break;
		}
	}

	void OnGUI()
	{
		GUI.depth = 10;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		screen.Height = screen.IsPhone ? 960 : 1536;

		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);

		if (cardsViews == null)
		{
			tipsStyle.fontSize = screen.FontSize(52);
			GUI.Label(screen.CanvasRect((screen.Width - 600) / 2f, screen.Height / 2f - 80f, 600f, 60f), "正在加载…\nLoading", tipsStyle);
			// The loader texture is a strip of 19 frames. The frame advances every 0.1 seconds,
			// and each frame takes 1/19 of the texture's height.
			GUI.DrawTextureWithTexCoords(screen.CanvasRect((screen.Width - 220) / 2f, screen.Height / 2f + 30f, 220f, 20f), lineLoaderTex, new Rect(0, (int)(Time.time / 0.1f) % 19 / 19f, 1, 1f / 19f));
			return;
		}

		//the two neighbours first, the shown view last (on top)
		int[] order = { (currentIndex + 1) % 3, (currentIndex + 2) % 3, currentIndex };
		foreach (int i in order)
		{
			// Views are placed on the 1536-high canvas, whatever Height is. A view in slot -1 with
			// shift 0 sits 1615 units to the left.
			cardsViews[i].OnDraw(screen.CanvasRectNonScale((Slot(i) + shift) * viewOffset, 0, screen.CanvasNormalWidth, screen.CanvasNormalHeight));
		}

		homeView.OnDraw();

		if (showSettingBar)
		{
			//as the remote's hotspots 3, 4 and 5
			if (GUI.Button(screen.CanvasRect(286f, 12f, 128f, 128f), string.Empty, homeStyle))
			{
				RemoteControl_OnSelect(3);
			}
			if (GUI.Button(screen.CanvasRect(424f, 12f, 128f, 128f), string.Empty, updateStyle))
			{
				RemoteControl_OnSelect(4);
			}
			if (GUI.Button(screen.CanvasRect(562f, 12f, 128f, 128f), string.Empty, feedbackStyle))
			{
				RemoteControl_OnSelect(5);
			}
		}

		// The remote and the Menu key act only while no dialog holds a modal window and this
		// component is enabled.
		if (!GUIUtility.hasModalWindow && enabled)
		{
			if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Menu)
			{
				// The setting bar shows or hides according to what homeView.Setting returns.
				showSettingBar = homeView.Setting();
			}
			remoteControl.HotspotList = Hotspots();
			remoteControl.OnDraw(screen.Scale);
		}
	}
}
