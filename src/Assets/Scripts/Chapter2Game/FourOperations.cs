/*
 * Runs a ten-round arithmetic quiz screen with Unity's immediate-mode GUI. It draws a difficulty
 * menu, numbered round slots with stars, a Chinese/English toggle and, after round ten, a medal
 * and score panel. Question logic lives in FourOperationsModule: this component asks it for a
 * topic with SwicthTopic, gets each result through MatchSuccess, and gets option positions through
 * ReadyGo. A TVRemoteControl hotspot grid mirrors the mouse controls and routes selections by id
 * to RemoteControl_OnSelect. InitChapterInfo must supply gameRes before Start runs, because Start
 * reads it; play time is logged to history on pause and on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FourOperations : MonoBehaviour,IGame {

	CHResources resources;

	CHScreen screen;

	CHResources gameRes;

	/// <summary>
	/// Index 0..3 into the four difficulty textures and nanduRects; set by a menu click or by
	/// hotspot ids 2–5.
	/// </summary>
	int difficulty;

	/// <summary>
	/// Text shown under the ready overlay, taken from OutOfQuestions for the current difficulty.
	/// </summary>
	string readygoRemark = string.Empty;

	/// <summary>
	/// Vertical offset of the menu group, eased from -315 to 0 by MenuGroupAnima. It is still 0
	/// when Awake calls HotspotPos, so the hotspots match the menu's resting position.
	/// </summary>
	float menuGroupY;

	GUIStyle returnStyle;	

	Texture mubanTex,shengziTex,nanduTex;

	Texture[] nanduNormalTexs;
	Texture[] nanduSelectTexs;

	Rect[] nanduRects;

	Texture xingxingTex,xingguangTex;

	/// <summary>
	/// Alpha of the star flash; while it is 0 the flash is not drawn.
	/// </summary>
	Color xingguangColor;

	/// <summary>
	/// times counts finished rounds from 0 to 10, and reaching 10 shows the results panel; score
	/// counts the correct ones.
	/// </summary>
	int score = 0, times = 0; 

	/// <summary>
	/// One entry per finished round, drawn as a numbered slot with a star when true.
	/// </summary>
	List<bool> successes;

	GUIStyle timesStyle;

	Texture backgroundTex,underlayTex,medalTex,scoreTex;

	/// <summary>
	/// Non-null while the ready overlay shows; both input paths also treat it as a lock and ignore
	/// difficulty changes while it is set.
	/// </summary>
	Texture readygoTex;

	GUIStyle readygoStyle;

	Texture languageBgTex;
	GUIStyle englishStyle,chineseStyle;
	Texture xuanzhongTex;

	FourOperationsModule fourOperations;

    #region TVRemoteControl
    TVRemoteControl remoteControl;
    
    void Awake()
    {
        screen = new CHScreen();
        // Logical canvas height: 1200 on phones, otherwise 1536. OnGUI sets it again after every
        // Recalc.
        screen.Height = screen.IsPhone ? 1200 : 1536;

        // ui centres a 2048x1536 design area, and the reset and back rects are shifted by its
        // origin. They then land on the same screen spots as the results-panel buttons, which
        // OnGUI draws inside a group with that origin.
        Rect ui = screen.CanvasRect((screen.Width - 2048f) / 2f, (screen.Height - 1536f) / 2f, 2048, 1536);
        Rect reset = screen.CanvasRect(800, 960, 170, 118);
        Rect back = screen.CanvasRect(1077, 960, 170, 118);
        Rect resetScreen = new Rect(ui.x + reset.x, ui.y + reset.y, reset.width, reset.height);
        Rect backScreen = new Rect(ui.x + back.x, ui.y + back.y, back.width, back.height);

        // Same rect as the language group drawn in OnGUI.
        Rect languageRect = screen.CanvasRect(screen.Width - 280, 315, 256, 100);

        // Row 0 is the menu (return, four difficulties, language), row 1 the three answer options,
        // row 2 the results buttons. Repeated ids let several columns trigger one action; for
        // example columns 3–5 of row 1 all give 8.
        Hotspot[,] hotspot = new Hotspot[3, 6];
        hotspot[0, 0] = new Hotspot(1, screen.CanvasRect(0, 0, 218, 168), true);
        hotspot[0, 1] = new Hotspot(2, HotspotPos(0), true);
        hotspot[0, 2] = new Hotspot(3, HotspotPos(1), true);
        hotspot[0, 3] = new Hotspot(4, HotspotPos(2), true);
        hotspot[0, 4] = new Hotspot(5, HotspotPos(3), true);
        hotspot[0, 5] = new Hotspot(11, languageRect, true);

        // Answer hotspots start at Rect.zero until ReadyGo moves them to the real option points.
        hotspot[1, 0] = new Hotspot(6, Rect.zero, true);
        hotspot[1, 1] = new Hotspot(6, Rect.zero, true);
        hotspot[1, 2] = new Hotspot(7, screen.CanvasRect(screen.Width / 2f, screen.Height / 2f + 128f, 1, 1), true);
        hotspot[1, 3] = new Hotspot(8, Rect.zero, true);
        hotspot[1, 4] = new Hotspot(8, Rect.zero, true);
        hotspot[1, 5] = new Hotspot(8, Rect.zero, true);

        // Results buttons are created with the flag false; HitOrMissed sets ids 9 and 10 to true
        // when the panel appears.
        hotspot[2, 0] = new Hotspot(9, resetScreen, false);
        hotspot[2, 1] = new Hotspot(9, resetScreen, false);
        hotspot[2, 2] = new Hotspot(10, backScreen, false);
        hotspot[2, 3] = new Hotspot(10, backScreen, false);
        hotspot[2, 4] = new Hotspot(10, backScreen, false);
        hotspot[2, 5] = new Hotspot(10, backScreen, false);

        remoteControl = new TVRemoteControl(hotspot, 1, 2);
        remoteControl.OnSelect += RemoteControl_OnSelect;
        // Baseline for play time; the history entries record StarterHelper.Duration minus this
        // value.
        responseTime = StarterHelper.Duration;
    }

    /// <summary>
    /// Repeats OnGUI's menu-group origin plus nanduRects[i] to give a screen rect. For i = 2 the
    /// inner x is 412 + 2*200 = 812.
    /// </summary>
    Rect HotspotPos(int i)
    {
        Rect r = screen.CanvasRect(screen.Width / 2f - 684, menuGroupY, 1368, 306);
        Rect r1 = screen.CanvasRect(412 + i * 200, 30, 152, 92);

        return new Rect(r.x + r1.x, r.y + r1.y, r1.width, r1.height);
    }

    /// <summary>
    /// Maps a hotspot id to the same action the mouse would perform.
    /// </summary>
    void RemoteControl_OnSelect(int Id)
    {
        switch (Id)
        {
            case 1:
                SoundPlayer.Player.Click();
                FindObjectOfType<GameView>().enabled = true;
                Destroy(gameObject);
                break;

            case 2:
                // Same lock as the mouse path: no difficulty change while the ready overlay is up.
                if (readygoTex == null)
                {
                    SoundPlayer.Player.Click();

                    difficulty = 0;
                    StartCoroutine(Reset());
                }

                break;
            case 3:
                if (readygoTex == null)
                {
                    SoundPlayer.Player.Click();

                    difficulty = 1;
                    StartCoroutine(Reset());
                }

                break;
            case 4:
                if (readygoTex == null)
                {
                    SoundPlayer.Player.Click();

                    difficulty = 2;
                    StartCoroutine(Reset());
                }

                break;
            case 5:
                if (readygoTex == null)
                {
                    SoundPlayer.Player.Click();

                    difficulty = 3;
                    StartCoroutine(Reset());
                }

                break;

            case 6:
                // Ids 6–8 pass option index 0–2; the outcome comes back later through
                // MatchSuccess.
                fourOperations.Answer(0);

                break;

            case 7:
                fourOperations.Answer(1);

                break;
            case 8:
                fourOperations.Answer(2);

                break;

            case 9:
                SoundPlayer.Player.Click();

                // Re-enables the answer row, disables the results row and moves the cursor to row
                // 1, column 1. Reset runs to its first yield while times is still 10, so it
                // repeats these same assignments.
                remoteControl[6] = remoteControl[7] = remoteControl[8] = true;
                remoteControl[9] = remoteControl[10] = false;
                remoteControl.SetIndex(1, 1);
                StartCoroutine(Reset());

                break;

            case 10:
                SoundPlayer.Player.Click();
               
                remoteControl[6] = remoteControl[7] = remoteControl[8] = true;
                remoteControl[9] = remoteControl[10] = false;
                remoteControl.SetIndex(1, 1);
                FindObjectOfType<GameView>().enabled = true;
                Destroy(gameObject);

                break;
            case 11:
                SoundPlayer.Player.Click();

                // Toggles the language, whereas the mouse buttons set it explicitly.
                fourOperations.Chinese = ! fourOperations.Chinese;

                break;

            default:

                break;
        }
    }
    #endregion
    IEnumerator Start () 
	{
        // Capacity 10, one slot per round.
        successes = new List<bool>(10);

		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");

		resources = new LocalResources("Games");

		mubanTex = resources.GetTexture("UI/muban");
		shengziTex = resources.GetTexture("UI/shengzi");
		nanduTex = resources.GetTexture("UI/nandu");

		// Indexed by difficulty 0..3 in OnGUI, so each folder needs at least four textures.
		nanduNormalTexs = resources.LoadAll<Texture>("UI/nandu/N");
		nanduSelectTexs = resources.LoadAll<Texture>("UI/nandu/L");

		xingxingTex = resources.GetTexture("UI/xingxing");
		xingguangTex = resources.GetTexture("UI/xingguang");

		xingguangColor = new Color(1, 1, 1, 0);

		readygoStyle = new GUIStyle();
		readygoStyle.normal.textColor = new Color32(255, 205, 0, 255);
		readygoStyle.alignment = TextAnchor.UpperCenter;
		readygoStyle.wordWrap = false;

		nanduRects = new Rect[4];

		timesStyle = new GUIStyle();
		timesStyle.normal.textColor = new Color32(60, 37, 0, 255);
		timesStyle.fontStyle = FontStyle.Bold;
		timesStyle.alignment = TextAnchor.LowerCenter;

		// The module must sit on the same GameObject, and both events are subscribed before the
		// first SwicthTopic.
		fourOperations = gameObject.GetComponent<FourOperationsModule>();
		fourOperations.GameRes = gameRes;

		fourOperations.MatchSuccess += MatchSuccess;
		fourOperations.ReadyGo += ReadyGo;

		GameObject bg = GameObject.Instantiate(gameRes.GetObject<GameObject>("background"));

		bg.transform.parent = gameObject.transform;

		languageBgTex = gameRes.GetTexture("di");
		englishStyle = new GUIStyle();
		englishStyle.normal.background = gameRes.GetTexture2D("english");
		chineseStyle = new GUIStyle();
		chineseStyle.normal.background = gameRes.GetTexture2D("chinese");
		xuanzhongTex = gameRes.GetTexture("xuanzhong");

		MenuGroupAnima();

		readygoTex = resources.GetTexture("UI/readygo");

		backgroundTex = resources.GetTexture("UI/background");	

		// Difficulty is 0 here unless a remote selection changed it earlier.
		readygoRemark = fourOperations.OutOfQuestions(difficulty);

		// Holds the overlay for 1.5 seconds, then clears it and asks for the first topic with
		// times = 0.
		yield return new WaitForSeconds(1.5f);
		readygoTex = null;

		fourOperations.SwicthTopic(times);
	}

    #region ReadyGo
    /// <summary>
    /// Option i is bound to hotspot id i + 6, so options 0, 1 and 2 become ids 6, 7 and 8.
    /// </summary>
    void ReadyGo(Vector2[] optionPoints)
    {
        for (int i = 0; i < optionPoints.Length; i++)
        {
            remoteControl.UpdatePoint(i + 6, optionPoints[i]);
        }
    }
    #endregion
    void MatchSuccess(bool success)
	{

		// Started by name so Reset can cancel it with StopCoroutine("HitOrMissed"); the sound
		// plays at once, while scoring waits one second.
		StartCoroutine ("HitOrMissed", success);

		SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip> ("Sound/" + (success ? "success" : "error")));
	}

	/// <summary>
	/// Only gameRes is kept; the chapter id and chapterRes are not used.
	/// </summary>
	public void InitChapterInfo (int chapterId,CHResources chapterRes,CHResources gameRes) 
	{
		this.gameRes = gameRes;
	}

	void MenuGroupAnima () 
	{
		// Called on each easing step, moving the menu down from -315 to 0 with a bounce.
		AnimationDelegate OnAnima = delegate (float myValue) {
			menuGroupY = myValue;
		};

		EvaluateAnimation.StartEasing (EaseType.bounce,  - 315, 0, 0.02f, OnAnima);
	}

	void OnGUI()
	{
		GUI.depth = 10;
		GUI.skin.font = StarterHelper.Font;

		// Recalculated every frame so the layout follows changes in screen size.
		screen.Recalc();
        screen.Height = screen.IsPhone ? 1200 : 1536;

		// These rects are local to the menu group, as is Event.current.mousePosition inside a GUI
		// group, so the click test below compares like with like.
		for (int i = 0; i < nanduRects.Length; i++) 
		{
            nanduRects[i] = screen.CanvasRect(412 + i * 200, 30, 152, 92);
		}

		GUI.BeginGroup (screen.CanvasRect(screen.Width / 2f - 684, menuGroupY, 1368, 306));

        GUI.DrawTexture (screen.CanvasRect(0, 150, 1368, 156), mubanTex);
        GUI.DrawTexture (screen.CanvasRect(40, -5, 52, 216), shengziTex);
        GUI.DrawTexture (screen.CanvasRect(1260, -5, 52, 216), shengziTex);

        GUI.DrawTexture (screen.CanvasRect(150, 10, 256, 128), nanduTex);

		for (int i = 0; i < nanduRects.Length; i++) 
		{
			GUI.DrawTexture (nanduRects [i], i == difficulty ? nanduSelectTexs [i] : nanduNormalTexs [i]);
		}

        timesStyle.fontSize = screen.FontSize(32);

		for (int i = 0; i < successes.Count; i++) 
		{
            // Slot i sits at x = 96 + i*121.5; the tenth slot (i = 9) is at 1189.5.
            GUI.Label(screen.CanvasRect( 96f + i * 121.5f, 212, 70, 70), (i + 1).ToString(), timesStyle);

			if (successes [i]) 
			{
                GUI.DrawTexture(screen.CanvasRect(96f + i * 121.5f, 182, 70, 70), xingxingTex);
			}
		}

		if (xingguangColor.a != 0) 
		{
			GUI.color = xingguangColor;

            // Centres the larger 140-unit flash on the newest slot; with 3 entries x = 78 +
            // 2*120.8 = 319.6.
            GUI.DrawTexture(screen.CanvasRect(78f + (successes.Count - 1) * 120.8f, 142, 140, 140), xingguangTex);

			GUI.color = Color.white;
		}

		// Difficulty clicks count only on mouse-up and only after the ready overlay has gone.
		if ((Event.current.type == EventType.mouseUp) && (readygoTex == null)) {
			for (int i =0 ; i < nanduRects.Length; i++) 
			{
				if (nanduRects[i].Contains (Event.current.mousePosition)) 
				{
					SoundPlayer.Player.Click ();

					difficulty = i;
					StartCoroutine (Reset());

					break;
				}
			}
		}

		GUI.EndGroup();

        GUI.BeginGroup(screen.CanvasRect(screen.Width - 280, 315, 256, 100));
		GUI.DrawTexture (screen.CanvasRect(0, 0, 256, 100), languageBgTex);
        GUI.DrawTexture(screen.CanvasRect(fourOperations.Chinese ? 0f : 128, 0, 128, 100), xuanzhongTex);
		if (GUI.Button (screen.CanvasRect(0, 0, 128, 100), string.Empty, chineseStyle)) 
		{
			SoundPlayer.Player.Click ();

            fourOperations.Chinese = true;
		}
		if (GUI.Button (screen.CanvasRect(128, 0, 128, 100), string.Empty, englishStyle)) 
		{
			SoundPlayer.Player.Click ();

            fourOperations.Chinese = false;
		}
		GUI.EndGroup();

		// The return button is larger on phones, and Escape on key-up also exits. Destroying the
		// object triggers OnDestroy's history entry.
		if (GUI.Button (screen.IsPhone?screen.CanvasRect(0, 0, 272.5f, 210):screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle) || ((Event.current.type == EventType.keyUp) && (Event.current.keyCode == KeyCode.Escape))) 
		{
			SoundPlayer.Player.Click ();

			FindObjectOfType<GameView>().enabled = true;

			Destroy (gameObject);
		}

		// Results panel; its two invisible buttons use the same canvas rects as the row-2 hotspots
		// built in Awake.
		if(times == 10)
		{
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), backgroundTex);

            GUI.BeginGroup(screen.CanvasRect((screen.Width - 2048f) / 2f, (screen.Height - 1536f) / 2f, 2048, 1536));

            GUI.DrawTexture(screen.CanvasRect(692, 438, 664, 660), underlayTex);
            GUI.DrawTexture(screen.CanvasRect(910, 490, 240, 340), medalTex);
            GUI.DrawTexture(screen.CanvasRect(1120, 810, 128, 128), scoreTex);

            if (GUI.Button(screen.CanvasRect(800, 960, 170, 118), string.Empty, GUIStyle.none))
            {
				SoundPlayer.Player.Click ();

				StartCoroutine (Reset ());
			}
            if (GUI.Button(screen.CanvasRect(1077, 960, 170, 118), string.Empty, GUIStyle.none)) 
			{
				SoundPlayer.Player.Click ();

				FindObjectOfType<GameView>().enabled = true;

				Destroy (gameObject);
			}

            GUI.EndGroup ();
		}

        remoteControl.OnDraw(screen.Scale);

		// Drawn last, so the overlay covers everything, including the remote-control highlight.
		if (readygoTex != null) 
		{
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), backgroundTex);

            GUI.DrawTexture(screen.CanvasRect((screen.Width - 256f) / 2f, (screen.Height - 256f) / 2f, 256, 256), readygoTex);

            readygoStyle.fontSize = screen.FontSize(64);
            GUI.Label(screen.CanvasRect((screen.Width - 256f) / 2f, screen.Height / 2f + 128f, 256, 256), readygoRemark, readygoStyle);
		}
	}

	/// <summary>
	/// After one second a correct answer adds to the score and flashes the star (alpha 0→1→0). The
	/// result is then recorded, and after another second the game moves to the next topic or
	/// finishes at ten.
	/// </summary>
	IEnumerator HitOrMissed (bool success)
	{
		yield return new WaitForSeconds (1f);

		if (success) 
		{
			score ++;

			SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip> ("Sound/星星"));

			AnimationCurve curve = new AnimationCurve (new Keyframe (0, 0), new Keyframe (0.5f, 1), new Keyframe (1, 0));

			EvaluateAnimation.StartCoroutine (curve, 0.01f, delegate(float myValue) 
			{
				xingguangColor.a = myValue;
			}, delegate () 
			{
				xingguangColor.a = 0;
			});
		}

		successes.Add (success);

		yield return new WaitForSeconds (1f);

		times ++;

		if(times == 10) 
		{
			underlayTex = resources.GetTexture("UI/Score/underlay");
			// The texture name comes from the percentage, for example score 7 loads
			// "UI/Score/score/70".
			scoreTex = resources.GetTexture("UI/Score/score/" + score * 10);

			// 9 or 10 correct picks jinpai, 7 or 8 picks yinpai, and anything lower picks tongpai.
			if (score >= 9) 
			{
				medalTex = resources.GetTexture("UI/Score/jinpai");

				SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip> ("Sound/金杯"));
			}
			else if (score >= 7)
			{
				medalTex = resources.GetTexture("UI/Score/yinpai");

				SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip> ("Sound/银杯"));
			}
			else
			{						
				medalTex = resources.GetTexture("UI/Score/tongpai");

				SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip> ("Sound/铜杯"));
			}

			FourOperationsReportHelper.Update (difficulty, score * 10);

            // Disables the answer hotspots, enables the results buttons and puts the cursor on row
            // 2, column 0.
            remoteControl[6] = remoteControl[7] = remoteControl[8] = false;
            remoteControl[9] = remoteControl[10] = true;
            remoteControl.SetIndex(2, 0);
		} 
		else 
		{
			fourOperations.SwicthTopic (times);
		}
	}

	IEnumerator Reset()
	{
		readygoRemark = fourOperations.OutOfQuestions(difficulty);

		// Cancels a pending HitOrMissed, so a result still in flight cannot add to times or score
		// after they are zeroed below.
		StopCoroutine ("HitOrMissed");

		// Checked before times is zeroed, because the hotspot rows only need restoring when the
		// results panel was showing.
		if (times == 10)
		{
			remoteControl[6] = remoteControl[7] = remoteControl[8] = true;
			remoteControl[9] = remoteControl[10] = false;
			remoteControl.SetIndex(1, 1);
		}

		times = 0;
		score = 0;

		successes.Clear ();

		// The overlay also blocks new difficulty selections during the 1.5-second wait.
		readygoTex = resources.GetTexture("UI/readygo");

		yield return new WaitForSeconds (1.5f);

		readygoTex = null;

		fourOperations.SwicthTopic (times);
	}

    #region HistoryReport

    float responseTime;
    void OnDestroy()
    {
        HistoryReportHelper.Today.AddPuzzleGameHistory("FourOperations", StarterHelper.Duration - responseTime);
    }


    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Logs the slice played so far and moves the baseline, so a later OnDestroy counts
            // only the time after this pause.
            HistoryReportHelper.Today.AddPuzzleGameHistory("FourOperations", StarterHelper.Duration - responseTime);
            responseTime = StarterHelper.Duration;
        }
    }
    #endregion
}
