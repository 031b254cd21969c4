/*
 * Shows one chapter's cards page by page on an immediate-mode Unity GUI, and lets the user drive
 * it by mouse or by a TV-style arrow-key remote. InitChapterInfo loads the card list, wires the
 * TransClipsII carousel's events, sizes the layout and plays the first card's audio. OnGUI
 * recomputes the layout on every event and then draws the text panel, the showcase, the carousel
 * and the remote's pointer. TVRemoteControl walks a 6×4 grid of Hotspot cells with the arrow keys
 * and reports the chosen cell's ID back to RemoteControl_OnSelect. Study time is added to the
 * chapter report on pause and on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

using com.SoltaTra.Model;
using System;

public class ShowPageView : MonoBehaviour
{
	private CHScreen screen;
	private CHResources resources;
	private Texture backgroundTex;
	private GUIStyle returnStyle;
	private Rect returnRect;
	private GUIStyle previousStyle;
	private Rect previousRect;
	private GUIStyle nextStyle;
	private Rect nextRect;
	private Texture showcaseTex;
	private Texture scaleStatusTex;
	private Rect scaleStatusRect;
	private Rect showcaseRect;
	private Rect showcaseGroup;
	/// <summary>
	/// Design-space rectangle of the showcase. ScaleShowcase animates it between this 1216 size at
	/// (0,160) and a 1536 size at (256,0).
	/// </summary>
	private Rect showcaseNormalGroup = new Rect(0f, 160f, 1216f, 1216f);
	private Rect scaleShowcaseRect;
	private Rect currentClipsRect;
	private Rect clipsGroup;
	private TransClipsII currentClips;
	/// <summary>
	/// Equals showcaseNormalGroup.width / 1216, so it is 1 when small and about 1.263 (1536/1216)
	/// when enlarged. Showcase-local rects are multiplied by it, and the text panel is drawn only
	/// while it is exactly 1.
	/// </summary>
	private float showcaseScale = 1f;
	private Rect autoClickRect;
	private Rect autoRect;
	private Texture autoTex;
	private GUIStyle remainingStyle;
	private Rect pageIndexRect;
	private GUIStyle startgameStyle;
	private Rect startgameRect;
	private GUIStyle pinyinStyle;
	private Rect pinyinRect;
	/// <summary>
	/// Starting pinyin font size, reset for each card and then shrunk in steps of 5 by
	/// ClipsSwitching until the text fits.
	/// </summary>
	private int pinyinFontSize=125;
	private GUIStyle chineseStyle;
	private GUIStyle englishStyle;
	private Rect chineseRect;
	private Rect englishRect;
	private Rect ciRect;
	private GUIStyle labelStyle;
	private Rect chineseLabelRect;
	private Rect englishLabelRect;
	private Rect ciLabelRect;
	private Rect chineseSpeakerRect;
	private Rect englishSpeakerRect;
    private Rect ciSpeakerRect;
    private GUIStyle speakerStyle;
	private int englishFontSize=112;
	
	private List<ChapterCard> items;


	private CHResources chapterRes;
	
	/// <summary>
	/// Index into items of the card now shown, set by the carousel's switching and selection
	/// events.
	/// </summary>
	private int currentItemID;
	
	/// <summary>
	/// Non-null while the finish overlay is shown. The next mouse-up or key-up in OnGUI clears it.
	/// </summary>
	private Texture finishTex;
	private Texture blackTex;
	
	private ChapterType chapterType;
	private int chapterId;

	ZhugeCartoon cartoon;
	Texture homeTex;
	/// <summary>
	/// Static, so the value is shared by every ShowPageView. It is cleared on a mouse-down in
	/// word-card chapters.
	/// </summary>
	private static bool showTips = false;

	TVRemoteControl remoteControl;

	GUIStyle speechStyle;
	GUIStyle pencilStyle;
	float responseTime;

	void Awake()
	{
		// Built in Awake because InitChapterInfo, which may run before Start, already uses screen
		// and the styles.
		screen = new CHScreen();
		
		returnStyle = new GUIStyle();
		returnStyle.normal.background = (new LocalResources("Interface")).GetTexture2D("return");
		
		resources = new LocalResources("Interface/ShowPage");
		backgroundTex = resources.GetTexture("background");
		
		previousStyle = new GUIStyle();
		previousStyle.normal.background = resources.GetTexture2D("previous");
		
		nextStyle = new GUIStyle();
		nextStyle.normal.background = resources.GetTexture2D("next");
		
		showcaseTex = resources.GetTexture("showcase");

		startgameStyle=new GUIStyle();
		startgameStyle.normal.background=resources.GetTexture2D("startgame");

        speakerStyle = new GUIStyle();
        speakerStyle.normal.background = resources.GetTexture2D("speaker");

		scaleStatusTex = resources.GetTexture("plus");

		autoTex = resources.GetTexture("auto");
		homeTex = resources.GetTexture("home");

		chineseStyle = new GUIStyle();
		
		englishStyle = new GUIStyle();
		englishStyle.alignment = TextAnchor.MiddleLeft;
		
		pinyinStyle = new GUIStyle();

		labelStyle = new GUIStyle();

		remainingStyle = new GUIStyle ();
		remainingStyle.normal.textColor = new Color32 (0xa5, 0xcb, 0x05, 0xff);
		remainingStyle.fontStyle = FontStyle.Bold;
		remainingStyle.alignment = TextAnchor.MiddleCenter;

		cartoon = new GameObject ("ZhugeCartoon", typeof(ZhugeCartoon)).GetComponent <ZhugeCartoon>();
    }
	void Start()
	{
		// The pointer starts at row 2, column 1, which is the showcase cell (ID 6) in the grid
		// from SetHotspotList.
		remoteControl = new TVRemoteControl (SetHotspotList (), 2, 1);
		remoteControl.OnSelect += new Action<int> (RemoteControl_OnSelect);
	}
	/// <summary>
	/// Hotspot rects for controls drawn inside GUI.BeginGroup(showcaseGroup) are local to that
	/// group. This offsets them by the group origin so the pointer lands on screen where the button
	/// appears.
	/// </summary>
	Rect CalcHotspotRect(Rect position)
	{

		return new Rect (showcaseGroup.x + position.x, showcaseGroup.y + position.y, position.width, position.height);
	}
	/// <summary>
	/// Builds the remote grid as rows by columns. A control that spans several cells repeats the
	/// same ID, so navigation skips over it in a single step. The fourth cell of row 3 is the ci
	/// speaker (12) in word-card chapters and otherwise a second Chinese speaker cell (9). The grid
	/// holds new Hotspot objects, all enabled by default.
	/// </summary>
	Hotspot[,] SetHotspotList()
	{
		Hotspot startGameHotspot = new Hotspot (11, startgameRect);
		return new Hotspot[6, 4] {
			//第一行
			{ new Hotspot (1, returnRect), new Hotspot (1, returnRect), new Hotspot (1, returnRect), new Hotspot (1, returnRect)},
			//第二行
			{ new Hotspot (4, CalcHotspotRect (previousRect)), new Hotspot (7, CalcHotspotRect (scaleStatusRect)), new Hotspot (7, CalcHotspotRect (scaleStatusRect)), new Hotspot (9, chineseSpeakerRect) },
			//第三行
			{ new Hotspot (4, CalcHotspotRect (previousRect)), new Hotspot (6, CalcHotspotRect (showcaseRect)), new Hotspot (5, CalcHotspotRect (nextRect)), chapterType==ChapterType.WordCard?  new Hotspot (12, ciSpeakerRect) : new Hotspot (9, chineseSpeakerRect) },
			//第四行
			{ new Hotspot (4, CalcHotspotRect (previousRect)), new Hotspot (6, CalcHotspotRect (showcaseRect)), new Hotspot (5, CalcHotspotRect (nextRect)), new Hotspot (10, englishSpeakerRect) },
			//第五行
			{ new Hotspot (4, CalcHotspotRect (previousRect)), new Hotspot (8, CalcHotspotRect (autoClickRect)), new Hotspot (8, CalcHotspotRect (autoClickRect)), new Hotspot (10, englishSpeakerRect) },
			//第六行
			{ startGameHotspot, startGameHotspot, startGameHotspot, startGameHotspot}
		};
	}


	/// <summary>
	/// Maps a hotspot ID to the same action as the matching mouse button. It is called by the
	/// remote on select and directly by OnGUI for the page index (2). ID 3 has no action.
	/// </summary>
	void RemoteControl_OnSelect(int Id)
	{
		switch (Id) {
		case 11:
			StartGame ();
			break;
		case 1:
			SoundPlayer.Player.Click ();
			ChapterView cpview = gameObject.GetComponent<ChapterView> ();
			cpview.enabled = true;
			// Destroying this component triggers OnDestroy, which tears down the carousel and
			// cartoon and records the study time.
			Destroy (this);
			break;
		case 2:
			SoundPlayer.Player.Click ();
			ShowPageNav nav = gameObject.AddComponent<ShowPageNav> ();
			nav.InitItems (chapterRes, currentItemID);

			break;
		case 3:
			break;
        case 4:
			currentClips.SwitchToNext (true);
            break;
        case 5:
			currentClips.SwitchToNext (false);
            break;
		case 6:
			currentClips.SwitchingAnimation ();
			// Replays the current card's audio, in the same way as a selection event from the
			// carousel.
			ClipsSelected (currentItemID);
			break;
		case 7:
			ScaleShowcase ();
			break;
		case 8:
			SoundPlayer.Player.Click ();
			currentClips.AutoChange = !currentClips.AutoChange;
			break;
		case 9:
			SpeakChineseClip ();
			break;
		case 10:
			SpeakEnglishClip ();
			break;
		case 12:
			SpeakCiClip ();
			break;
		}
	}
	/// <summary>
	/// Parses the "List" text asset as JSON into the card list. CalcScreen must run before
	/// ClipsSwitching(0), because the font-fitting loops read pinyinRect and englishRect.
	/// responseTime marks where the study time counted in OnApplicationPause and OnDestroy begins.
	/// </summary>
	public void InitChapterInfo(int chapterId, CHResources chapterRes, ChapterType chapterType){
		this.chapterRes = chapterRes;
		this.chapterType = chapterType;
		this.chapterId = chapterId;

		items = JsonMapper.ToObject<List<ChapterCard>>(chapterRes.GetObject<TextAsset>("List").text);

		currentClips = new TransClipsII (chapterRes, items, ChapterType.WordCard == chapterType);
		currentClips.OnSelected += new Action<int> (ClipsSelected);
		currentClips.OnSwitching += new Action<int> (ClipsSwitching);
        currentClips.OnOverFlow += new Action<bool>(ClipsOverFlow);
		CalcScreen ();

		ClipsSwitching (0);
		StartCoroutine ("SwitchingAnimation");

		responseTime = StarterHelper.Duration;
	}

	/// <summary>
	/// Only an overflow past the last card (left false) loads the overlay textures, and finishTex
	/// being set makes OnGUI show the finish screen. An overflow before the first card does
	/// nothing.
	/// </summary>
	private void ClipsOverFlow(bool left)
	{
		if (left == false) {
			blackTex = new LocalResources ("Interface").GetTexture ("bottom");
			finishTex = resources.GetTexture ("finish");
		}
	}

	private void ClipsSwitching(int index)
	{
		currentItemID = index;
		// Worked case: the font starts at 125. If the pinyin still runs past Screen.width at 125
		// but fits at 120, the loop runs once and stops at 120. English starts at 112 and shrinks
		// the same way.
		pinyinFontSize = 125;
		pinyinStyle.fontSize = screen.FontSizeNonScale (pinyinFontSize);
		Vector2 pinyinSize = pinyinStyle.CalcSize (new GUIContent (items [currentItemID].Pinyin));
		while (pinyinRect.x + pinyinSize.x > Screen.width) {
			pinyinFontSize -= 5;
			pinyinStyle.fontSize =  screen.FontSizeNonScale (pinyinFontSize);
			pinyinSize = pinyinStyle.CalcSize (new GUIContent (items [currentItemID].Pinyin));
		}
		englishFontSize = 112;
		englishStyle.fontSize = screen.FontSizeNonScale (englishFontSize);
		Vector2 englishSize = englishStyle.CalcSize (new GUIContent (items [currentItemID].English));
		while (englishRect.x + englishSize.x > Screen.width) {
			englishFontSize -= 5;
			englishStyle.fontSize =  screen.FontSizeNonScale (englishFontSize);
			englishSize = englishStyle.CalcSize (new GUIContent (items [currentItemID].English));
		}
	}

	private void ClipsSelected(int index)
	{
		currentItemID = index;

		// Restarting by string name cancels any pending English playback from the previous card
		// before the new card's audio starts.
		StopCoroutine ("SwitchingAnimation");
		StartCoroutine ("SwitchingAnimation");
	}

	/// <summary>
	/// Scales position and size about the origin. For example, (100, 200, 50, 50) at 1.263 becomes
	/// (126.3, 252.6, 63.15, 63.15), so showcase controls grow together with the group.
	/// </summary>
	private Rect ScaleRect(Rect source, float scaleVaule)
	{
		return new Rect (source.xMin * scaleVaule,
			source.yMin * scaleVaule,
			source.width * scaleVaule,
			source.height * scaleVaule);
	}

	private void CalcScreen()
	{
		screen.Recalc ();
		// The design height must be set before any rect below is computed. startgameRect depends
		// on it and sits 175 units above the bottom edge.
		screen.Height = screen.IsPhone ? 960 : 1536;

		// The group itself comes from the animated design rect. Every rect inside it is scaled by
		// showcaseScale, so both track the easing animation frame by frame.
		showcaseGroup = screen.DesignRect (showcaseNormalGroup);
		previousRect = ScaleRect(screen.CanvasRectNonScale (0f, 544f, 128f, 128f), showcaseScale);
		nextRect = ScaleRect(screen.CanvasRectNonScale (1088f, 544f, 128f, 128f), showcaseScale);
		showcaseRect = ScaleRect(screen.CanvasRectNonScale (46f, 46f, 1124f, 1124f), showcaseScale);
		clipsGroup = ScaleRect(screen.CanvasRectNonScale (148f, 196f, 918f, 825f), showcaseScale);
		currentClipsRect = ScaleRect(screen.CanvasRectNonScale (112f, 112f, 994f, 996f), showcaseScale);
		scaleShowcaseRect = ScaleRect(screen.CanvasRectNonScale (905f, 170f, 180f, 180f), showcaseScale);
		scaleStatusRect = ScaleRect(screen.CanvasRectNonScale (990f, 190f, 80f, 80f), showcaseScale);
		pageIndexRect = ScaleRect(screen.CanvasRectNonScale (145f, 190f, 128f, 64f), showcaseScale);

		autoClickRect = ScaleRect (screen.CanvasRectNonScale(960f, 920f, 128f, 128f), showcaseScale);
		autoRect = ScaleRect (screen.CanvasRectNonScale(970f, 930f, 100f, 100f), showcaseScale);

		remainingStyle.fontSize = screen.FontSizeNonScale (Mathf.RoundToInt(42f * showcaseScale));
        returnRect = screen.CanvasRect(0f, 0f, 218f, 168f);
		startgameRect = screen.CanvasRect (15, screen.Height - 175, 360, 160);
        chineseStyle.fontSize = screen.FontSizeNonScale(112);
		englishStyle.fontSize = screen.FontSizeNonScale (englishFontSize);
		pinyinStyle.fontSize = screen.FontSizeNonScale (pinyinFontSize);
		labelStyle.fontSize = screen.FontSizeNonScale (55);

		// Word-card chapters lay out four rows (pinyin, Chinese, ci, English). Other chapters lay
		// out pinyin, Chinese and English lower on the screen, with no ci row.
		if (chapterType == ChapterType.WordCard) {
			
			pinyinRect = screen.DesignRect (1312, 290f, 128f, 128f);
            chineseLabelRect = screen.DesignRect(1312, 580f, 128f, 128f);
			chineseRect = screen.DesignRect (1445, 530f, 128f, 128f);
            chineseSpeakerRect = screen.DesignRect(1312, 480f, 100f, 100f);
			ciLabelRect = screen.DesignRect(1312, 850f, 128f, 128f);
            ciRect = screen.DesignRect(1445, 805f, 128f, 128f);
            ciSpeakerRect = screen.DesignRect(1312, 750f, 100f, 100f);
			
			englishLabelRect = screen.DesignRect(1312, 1120f, 128f, 128f);
            englishRect = screen.DesignRect(1445, 1080f, 128f, 128f);
            englishSpeakerRect = screen.DesignRect(1312, 1020f, 100f, 100f);

		} else {
			
			pinyinRect = screen.DesignRect (1312, 402f, 128f, 128f);
            chineseLabelRect = screen.DesignRect(1312, 730f, 128f, 128f);
            chineseRect = screen.DesignRect(1445, 680f, 128f, 128f);
            chineseSpeakerRect = screen.DesignRect(1312, 600f, 128f, 128f);

            englishLabelRect = screen.DesignRect(1312, 1000f, 128f, 128f);
            englishRect = screen.DesignRect(1445, 955f, 128f, 128f);
            englishSpeakerRect = screen.DesignRect(1312, 870f, 128f, 128f);
		}
	}

	void OnGUI()
	{
		if (Event.current.type == EventType.MouseDown && chapterType==ChapterType.WordCard && showTips) {
			showTips=false;
		}

		GUI.depth = 10;
		GUI.skin.font = StarterHelper.Font;
		// Runs on every GUI event so the layout follows resolution changes and each step of the
		// showcase easing.
		CalcScreen ();

		//绘制背景
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), backgroundTex, ScaleMode.ScaleAndCrop);
		GUI.DrawTexture (screen.CanvasRectNonScale(new Rect(screen.CanvasNormalWidth - 580f, screen.CanvasNormalHeight - 580f, 580f, 580f)), homeTex);
		// Event.Use consumes the click that dismisses the finish overlay, so buttons checked later
		// in this pass do not also fire on it.
		if (Event.current.type == EventType.MouseUp || Event.current.type == EventType.KeyUp) {
			if (finishTex) {
				SoundPlayer.Player.Click ();
				Event.current.Use ();
				finishTex = null;
			}
		}

		if (GUI.Button (startgameRect, string.Empty, startgameStyle)) {
			StartGame ();
		}

		// The text panel and its speaker buttons appear only at normal size, because the enlarged
		// showcase covers that area.
		if (showcaseScale == 1f) {
			GUI.Label (pinyinRect, items [currentItemID].Pinyin, pinyinStyle);
			
			GUI.Label (chineseLabelRect, "中文:", labelStyle);
			
		    if (GUI.Button(chineseSpeakerRect, string.Empty, speakerStyle)) {
                SpeakChineseClip();
		    }

			if (GUI.Button(englishSpeakerRect, string.Empty, speakerStyle)) {
                SpeakEnglishClip();
			}

			GUI.Label (englishLabelRect, "英文:", labelStyle);

            GUI.Label(chineseRect, items[currentItemID].Chinese, chineseStyle);
 			GUI.Label (englishRect, items [currentItemID].English, englishStyle);
			if (chapterType == ChapterType.WordCard) {
                GUI.Label(ciLabelRect, "组词:", labelStyle);
                if (GUI.Button(ciSpeakerRect, string.Empty, speakerStyle)) {
                    SpeakCiClip();
                }
                GUI.Label(ciRect, items[currentItemID].Ci, chineseStyle);
			}
		}

		// Escape is handled here and not by the remote, because TVRemoteControl.OnDraw ignores
		// Escape. Any ShowPageNav added through the page index is removed too.
		if (GUI.Button (returnRect, string.Empty, returnStyle) || (Event.current.type==EventType.KeyUp && Event.current.keyCode==KeyCode.Escape)) {
			SoundPlayer.Player.Click ();

			ShowPageNav nav = gameObject.GetComponent<ShowPageNav> ();
			if (nav) {
				Destroy (nav);
			}
			ChapterView cpview = gameObject.GetComponent<ChapterView> ();
			cpview.enabled = true;
			Destroy (this);
		}

        // Controls between the BeginGroup calls use group-local coordinates, which is why
        // CalcHotspotRect offsets them for the remote.
        GUI.BeginGroup(showcaseGroup);
		if (GUI.Button(previousRect, string.Empty, previousStyle)) {
			SoundPlayer.Player.Click ();
			currentClips.SwitchToNext (true);
		}
		if (GUI.Button(nextRect, string.Empty, nextStyle))  {
			SoundPlayer.Player.Click ();
			currentClips.SwitchToNext (false);
		}

		GUI.DrawTexture(showcaseRect, showcaseTex);
		GUI.DrawTexture(currentClipsRect, currentClips.RenderTexture);
		GUI.DrawTexture(scaleStatusRect, scaleStatusTex);
		if (GUI.Button(scaleShowcaseRect, string.Empty, GUIStyle.none)) {
			ScaleShowcase ();
		}

		GUI.DrawTexture (autoRect, autoTex);
		if (currentClips.AutoChange) {
			// The auto-play countdown text is drawn over the auto icon only while auto-advance is
			// on.
			GUI.Label (autoRect, currentClips.Remaining, remainingStyle);
		}
		if (GUI.Button (autoClickRect, string.Empty, GUIStyle.none)) {
			SoundPlayer.Player.Click ();
			currentClips.AutoChange = !currentClips.AutoChange;
		}
		GUI.Label (pageIndexRect,string.Format ("{0}/{1}",currentItemID+1,items.Count), remainingStyle);
		// An invisible button over the page counter opens the same navigation as remote ID 2.
		if (GUI.Button (pageIndexRect, string.Empty, GUIStyle.none)) {
			RemoteControl_OnSelect (2);
		}


		// The carousel draws in coordinates local to clipsGroup, which is nested inside
		// showcaseGroup.
		GUI.BeginGroup(clipsGroup);
		currentClips.OnDraw ();
		GUI.EndGroup ();
		GUI.EndGroup ();



		if (finishTex) {
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), blackTex);
			GUI.DrawTexture (screen.CanvasRect ((screen.Width - 768f) / 2f, (screen.Height - 768f) / 2f, 768f, 768f), finishTex);
		}
		// The pointer is not drawn, and keys are not handled, while a modal window is open.
		if (!GUIUtility.hasModalWindow) {
			remoteControl.OnDraw (screen.Scale);
		}
	}
	void StartGame()
	{
		SoundPlayer.Player.Click ();

        // Hides the carousel and cartoon while the game runs. OnEnable shows them again when this
        // component is re-enabled.
        currentClips.SetActive(false);
        cartoon.gameObject.SetActive(false);

		var game = ContentsHelper.ChapterGames.Find(m => m.Module == "BeatHamster");
		if (game != null)
		{
			GameObject prefab = new LocalResources("Games").GetObject<GameObject> ("BeatHamster");
			GameObject obj = GameObject.Instantiate<GameObject>(prefab);
			
			(obj.GetComponent("BeatHamster") as IGame).InitChapterInfo(chapterId, chapterRes, new LocalResources("Contents/Games/BeatHamster"));
			
			enabled = false;
			// ConfigHelper.Clicks is an underscore-separated ID list. Adding a trailing "_" and
			// searching for "_id_" matches whole IDs only. With "_3_12", ID 1 finds no "_1_" in
			// "_3_12_" and is appended, while ID 12 finds "_12_" and is not appended again.
			if (!(ConfigHelper.Clicks + "_").Contains("_" + game.Id + "_"))
			{
				ConfigHelper.Clicks += "_" + game.Id;
			}	
		}
		else
		{
			SDKEvents.ErrorHandle(-1, "该游戏已关闭！\nThe game has been closed!");
		}
	}
	/// <summary>
	/// Chooses the direction by testing whether the width is exactly 1216. During an animation the
	/// width is neither size, so a press then always shrinks the showcase.
	/// </summary>
	void ScaleShowcase(){

		SoundPlayer.Player.Click ();

		Rect target;

		if (showcaseNormalGroup.width == 1216f) {
			scaleStatusTex=resources.GetTexture("crosses");
			target = new Rect (256, 0, 1536, 1536);
			cartoon.Motion (CartoonPlace.LargeCase);
		} else {
			scaleStatusTex=resources.GetTexture("plus");
			target=new Rect(0f, 160f, 1216f, 1216f);
			cartoon.Motion (CartoonPlace.SmallCase);
		}

		EvaluateAnimation.StartEasingRect (EaseType.easeInOutSine, showcaseNormalGroup, target, 0.05f,
			(Rect myValue) => {
				showcaseNormalGroup = myValue;
				// Rebuilding the grid on every step keeps hotspot points in line with the moving
				// controls, but it also resets every hotspot to enabled.
				showcaseScale = showcaseNormalGroup.width / 1216;
				remoteControl.HotspotList = SetHotspotList ();
			}, () => {
				// Once the animation ends, the speaker hotspots (9, 10, 12) are enabled only at
				// normal size, matching OnGUI, which draws those buttons only when showcaseScale
				// is 1.
				if(showcaseNormalGroup.width == 1216f ) {
					remoteControl[9] = true; 
					remoteControl[10] = true;
					remoteControl[12] = true;
				} else {
					remoteControl[9] = false; 
					remoteControl[10] = false;
					remoteControl[12] = false;
				}
			});
	}

	#region clips wraper
	/// <summary>
	/// Plays the Chinese audio with the cartoon's animation. Sentence chapters then also speak the
	/// English after 1.5 seconds.
	/// </summary>
	IEnumerator SwitchingAnimation()
	{
        BadeAndSpeakChineseClip();

        if (chapterType == ChapterType.Sentences) {
            yield return new WaitForSeconds(1.5f);
            SpeakEnglishClip();
        }
    }

    void BadeAndSpeakChineseClip()
    {
        // Audio clips are found by folder plus the card's ID. The speaker methods below use the
        // chinese, english and ci folders.
        AudioClip clip = chapterRes.GetObject<AudioClip>("sound/chinese/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(clip, true);

        cartoon.BadeAndSpeak(clip.length);
    }

    void SpeakChineseClip()
    {
        AudioClip clip = chapterRes.GetObject<AudioClip>("sound/chinese/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(clip, true);

        cartoon.Speak(clip.length);
    }

    void SpeakEnglishClip()
    {
        AudioClip clip = chapterRes.GetObject<AudioClip>("sound/english/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(clip, true);

        cartoon.Speak(clip.length);
    }

    void SpeakCiClip()
    {
        AudioClip clip = chapterRes.GetObject<AudioClip>("sound/ci/" + items[currentItemID].ID);
        SoundPlayer.Player.PlayOneShot(clip, true);

        cartoon.Speak(clip.length);
    }

	/// <summary>
	/// Lets other components, such as the page navigation, jump the carousel to a card. The
	/// carousel's switching and selection events then update currentItemID.
	/// </summary>
	public void Switch(int index)
	{
		currentClips.Switch (index);
	}
	void OnDestroy()
	{
		// Event handlers are removed before the carousel is destroyed.
		currentClips.OnSelected -= new Action<int> (ClipsSelected);
		currentClips.OnSwitching -= new Action<int> (ClipsSwitching);
        currentClips.OnOverFlow -= new Action<bool>(ClipsOverFlow);
        currentClips.Destroy();

        if (cartoon) {
            Destroy(cartoon.gameObject);
        }

		ChapterReport chapter = ChapterReportHelper.Find (chapterId);
		// Adds only the time since responseTime. If a pause at 160 with responseTime 100 already
		// added 60 and moved responseTime to 160, destroying at 200 adds 40 more.
		float duration = StarterHelper.Duration - responseTime;
		chapter.Duration += duration;
		HistoryReportHelper.Today.AddChapterHistory (chapterId, duration);
		ChapterReportHelper.Update ();

	}
	void OnEnable()
	{
		if (cartoon) {
			cartoon.gameObject.SetActive(true);
		}
		if (currentClips != null) {
			currentClips.SetActive(true);
		}
	}
	void OnApplicationPause(bool pause)
	{
		if (pause) {
			ChapterReport chapter = ChapterReportHelper.Find (chapterId);
			float duration = StarterHelper.Duration - responseTime;
			chapter.Duration += duration;
			// Moves the start mark forward so the time just recorded is not counted again at the
			// next pause or at destroy.
			responseTime = StarterHelper.Duration;
			HistoryReportHelper.Today.AddChapterHistory (chapterId, duration);
			ChapterReportHelper.Update ();
		}
	}
	#endregion clips wraper
}


#region TVRemoteControl
/// <summary>
/// Moves a selection pointer over a grid of hotspots with the arrow keys and raises OnSelect with
/// the ID of the current cell for any key other than the arrows, Home, Escape and Menu.
/// </summary>
public class TVRemoteControl {

	private UnityEngine.Texture simulateclickTex = UnityEngine.Resources.Load<UnityEngine.Texture> ("Interface/simulateclick");
	/// <summary>
	/// The row index, the first dimension of hotspotList. y is the column index.
	/// </summary>
	int x;
	int y;
	Hotspot[,] hotspotList;
	/// <summary>
	/// Static, so once a key-up has been handled at a given Time.time, any later OnDraw with the
	/// same time, in any instance, ignores it.
	/// </summary>
	public static float KeyUpTime;

	public TVRemoteControl(Hotspot[,] hotspotList,int defaultX, int defaultY)
	{
		this.hotspotList = hotspotList;
		this.x = defaultX;
		this.y = defaultY;
	}

	public event Action<int> OnSelect;

	public Hotspot[,] HotspotList {
		get { return hotspotList; }
		set { hotspotList = value; }
	}

	/// <summary>
	/// Write-only. Sets Enable on every cell with the given ID, so a control spread over several
	/// cells is switched as a whole.
	/// </summary>
	public bool this[int id] {
		set {
			for (int i = 0; i < hotspotList.GetLength (0); i++) {
				for (int j = 0; j < hotspotList.GetLength (1); j++) {
					if (hotspotList [i, j].ID == id) {
						hotspotList [i, j].Enable = value;
					}
				}
			}
		} 
	}

	/// <summary>
	/// Moves the pointer position of every cell with the given ID.
	/// </summary>
	public void UpdatePoint(int id,Vector2 point) {
		for (int i = 0; i < hotspotList.GetLength (0); i++) {
			for (int j = 0; j < hotspotList.GetLength (1); j++) {
				if (hotspotList [i, j].ID == id) {
					hotspotList [i, j].Point = point;
				}
			}
		}
	}

	public void SetIndex (int X, int Y)
	{
		x = X;
		y = Y;
	}

	public void OnDraw(float scaleValue)
	{
		if (Event.current.type == EventType.KeyUp && UnityEngine.Time.time != KeyUpTime) {
			KeyUpTime = UnityEngine.Time.time;
			switch (Event.current.keyCode) {
			case KeyCode.UpArrow:
				int tmpX = x;
				// Walks upward past disabled cells and cells with the current ID. From the
				// showcase at (2,1), ID 6, the first step reaches (1,1), ID 7, and stops there. If
				// the walk reaches the edge without finding one, the check below leaves x
				// unchanged.
				while (tmpX - 1 >= 0) {
					tmpX--;
					if (!hotspotList [tmpX, y].Enable) {
						continue;
					} else if (hotspotList [tmpX, y].ID == hotspotList [x, y].ID) {
						continue;
					} else {
						break;
					}
				}
				if (hotspotList [tmpX, y].ID != hotspotList [x, y].ID) {
					if (hotspotList [tmpX, y].Enable) {
						SoundPlayer.Player.Click ();
						x = tmpX;
					}
				}
				break;
			case KeyCode.DownArrow:
				tmpX = x;
				// Same walk as UpArrow, downward, bounded by the last row.
				while (tmpX + 1 <= hotspotList.GetLength (0) - 1) {
					tmpX++;
					if (!hotspotList [tmpX, y].Enable) {
						continue;
					} else if (hotspotList [tmpX, y].ID == hotspotList [x, y].ID) {
						continue;
					} else {
						break;
					}
				}
				if (hotspotList [tmpX, y].ID != hotspotList [x, y].ID) {
					if (hotspotList [tmpX, y].Enable) {
						SoundPlayer.Player.Click ();
						x = tmpX;
					}
				}
				break;
			case KeyCode.LeftArrow:
				int tmpY = y;
				// Same walk along the row, toward column 0.
				while (tmpY - 1 >= 0) {
					tmpY--;
					if (!hotspotList [x, tmpY].Enable) {
						continue;
					} else if (hotspotList [x, tmpY].ID == hotspotList [x, y].ID) {
						continue;
					} else {
						break;
					}
				}
				if (hotspotList [x, tmpY].ID != hotspotList [x, y].ID) {
					if (hotspotList [x, tmpY].Enable) {
						SoundPlayer.Player.Click ();
						y = tmpY;
					}
				}
				break;
			case KeyCode.RightArrow:
				tmpY = y;
				// Same walk along the row, toward the last column.
				while (tmpY + 1 <= hotspotList.GetLength (1) - 1) {
					tmpY++;
					if (!hotspotList [x, tmpY].Enable) {
						continue;
					} else if (hotspotList [x, tmpY].ID == hotspotList [x, y].ID) {
						continue;
					} else {
						break;
					}
				}
				if (hotspotList [x, tmpY].ID != hotspotList [x, y].ID) {
					if (hotspotList [x, tmpY].Enable) {
						SoundPlayer.Player.Click ();
						y = tmpY;
					}
				}
				break;
			case KeyCode.Home:
			case KeyCode.Escape:
			case KeyCode.Menu:
				break;
			default:
				// Any other key, such as Enter, selects the current cell's ID.
				OnSelect (hotspotList [x, y].ID);
				break;
			}
		}
		// Draws the pointer centred horizontally on the hotspot point, with its top edge at the
		// point, sized 128 scaled by scaleValue.
		GUI.DrawTexture (new Rect(hotspotList[x,y].Point.x-64*scaleValue,hotspotList[x,y].Point.y,128*scaleValue,128*scaleValue),simulateclickTex);
	}

	public int CurrentId {
		get { return hotspotList [x, y].ID; }
	}
}
#endregion

#region hotspot
/// <summary>
/// One remote-control cell. It stores an action ID, the centre of the control's rect as the pointer
/// position, and whether navigation may stop on it.
/// </summary>
public class Hotspot
{
	int id;
	Vector2 point;
	bool enable = true;
	public Hotspot (int id, Rect position, bool enable=true)
	{
		this.id = id;
		// Only the centre is kept. Later layout changes need a new Hotspot, as in SetHotspotList,
		// or an UpdatePoint call.
		this.point = position.center;
		this.enable = enable;
    }

	public int ID {
		get { return id; }
		set { id = value; }
	}

	public bool Enable {
		get {
			return enable;
		}
		set {
			enable = value;
		}
	}

	public Vector2 Point {
		get { return point; }
		set { point = value; }
	}
}
#endregion
