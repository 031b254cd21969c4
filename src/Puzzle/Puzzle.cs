/*
 * Runs a ten-round picture-matching game in one of two modes. Chapter -1 is free mode, with twelve
 * numbered cards, a difficulty picker and a music toggle; any other chapter reads its card list
 * from the chapter's resources and adds a cartoon host that speaks the target. InitChapterInfo
 * must run before Start, which uses gameRes to set up the PuzzleModule and the background. Each
 * round CreateHamsters picks a target card and hands a texture for it to PuzzleModule. A match
 * reported through MatchSuccess, or a tap on skip, goes through HitOrMissed, which records the
 * result and starts the next round or shows the score screen after ten. Reset restarts the
 * session, and the matched flag keeps one match from being counted twice.
 */
using UnityEngine;
using System.Collections.Generic;
using com.SoltaTra.Model;
using LitJson;

public class Puzzle : MonoBehaviour, IGame
{
	CHResources resources;
	CHScreen screen;
	Texture huabanTex;
	Texture intentTex;
	/// <summary>
	/// X of the target picture inside its clipped 360-wide group, animated by IntentColorAnima.
	/// </summary>
	float intentGroupX;
	
	CHResources chapterRes;
	CHResources gameRes;
	int chapterId;
	
	List<ChapterCard> items;
	/// <summary>
	/// Indices into items not yet drawn in the current cycle; refilled with every index once it
	/// empties.
	/// </summary>
	List<int> remainingIds;
	/// <summary>
	/// Card ID of the current target, not an index into items.
	/// </summary>
	int intentId;
	
	int difficulty;		//0低 1中 2高
	
	float menuGroupY;
	
	GUIStyle returnStyle;
	
	//底板
	Texture mubanTex;
	
	Texture shengziTex;
	
	//难度
	Texture nanduTex;
	/// <summary>
	/// These arrays are indexed by difficulty 0 to 2; nanduRects is rebuilt each OnGUI and then
	/// used for hit tests.
	/// </summary>
	Texture[] nanduNormalTexs;
	Texture[] nanduSelectTexs;
	Rect[] nanduRects;
	
	//星星
	Texture xingxingTex;
	
	//星光
	Texture xingguangTex;
	/// <summary>
	/// Only the alpha changes, animated up and back down on each success.
	/// </summary>
	Color xingguangColor;
	
	int score;
	
	//次数
	int times;
	/// <summary>
	/// One entry per finished round, drawn as numbered slots with a star on each success.
	/// </summary>
	List<bool> successes;
	GUIStyle timesStyle;
	
	Texture backgroundTex;
	
	Texture underlayTex;
	Texture medalTex;
	Texture scoreTex;
	
	Texture readygoTex;
	
	ZhugeCartoon cartoon;
	
	PuzzleModule puzzle;
	
	GUIStyle skipStyle;
	
	/// <summary>
	/// Loaded only in free mode; OnGUI reads them only in that mode.
	/// </summary>
	Texture[] sonicTexs;
	bool isOpenMusic;
	/// <summary>
	/// True from a reported match until HitOrMissed finishes counting it; it blocks a second count
	/// and the skip button, and Reset clears it so a pending count stops.
	/// </summary>
	bool matched;
	
	System.Collections.IEnumerator Start ()
	{
		successes = new List<bool>(10);
		
		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
		
		resources = new LocalResources("Games");
		huabanTex = resources.GetTexture("UI/huaban");
		mubanTex = resources.GetTexture("UI/muban");
		shengziTex = resources.GetTexture("UI/shengzi");
		nanduTex = resources.GetTexture("UI/nandu");
		nanduNormalTexs = resources.LoadAll<Texture>("UI/nandu/N");
		nanduSelectTexs = resources.LoadAll<Texture>("UI/nandu/L");
		xingxingTex = resources.GetTexture("UI/xingxing");
		xingguangTex = resources.GetTexture("UI/xingguang");
		xingguangColor = new Color(1, 1, 1, 0);
		
		screen = new CHScreen();
		nanduRects = new Rect[3];
		timesStyle = new GUIStyle();
		timesStyle.normal.textColor = new Color32(60, 37, 0, 255);
		timesStyle.fontStyle = FontStyle.Bold;
		timesStyle.alignment = TextAnchor.LowerRight;
		
		// PuzzleModule must sit on the same GameObject, and it gets the gameRes that
		// InitChapterInfo stored.
		puzzle = gameObject.GetComponent<PuzzleModule>();
		puzzle.GameRes = gameRes;
		puzzle.MatchSuccess += MatchSuccess;
		
		// Parented to this object so it is destroyed along with the game.
		GameObject background = Instantiate(gameRes.GetObject<GameObject>("background")) as GameObject;
		background.transform.parent = gameObject.transform;
		
		MenuGroupAnima();
		
		readygoTex = resources.GetTexture("UI/readygo");		
		backgroundTex = resources.GetTexture("UI/background");
        skipStyle = new GUIStyle();
        skipStyle.normal.background = resources.GetTexture2D("UI/skip");
		
		// While readygoTex is set, the overlay covers the screen and difficulty clicks are
		// ignored; the first round starts after 1.5 s.
		yield return new WaitForSeconds(1.5f);
		readygoTex = null;
		CreateHamsters();
	}
	
	void MatchSuccess ()
	{
		if(matched) return; // a piece tapped again while the success is being counted
		matched = true;
		// needYield delays the count so the completed match stays visible.
		StartCoroutine(HitOrMissed(true, true));
	}
	
	public void InitChapterInfo (int chapterId, CHResources chapterRes, CHResources gameRes)
	{
		this.chapterRes = chapterRes;
		this.gameRes = gameRes;
		this.chapterId = chapterId;
		
		// Free mode: twelve cards with IDs 1 to 12, and music playback follows the saved switch.
		if(chapterId == -1)
		{
			items = new List<ChapterCard>(12);
			for(int i = 0; i < 12; i ++)
			{
				items.Add(new ChapterCard(){ID = i + 1});
			}
			
			sonicTexs = new LocalResources("MusicPlayer").LoadAll<Texture>("Sonic");
			isOpenMusic = ConfigHelper.PuzzleMusicSwitch == "1";
			
			if(isOpenMusic)
			{
				SoundPlayer.Player.Play(gameRes.GetObject<AudioClip>("music"), true);
			}
		}
		else
		{
			cartoon = gameObject.AddComponent<ZhugeCartoon>();
			cartoon.GoGame();
			// Chapter mode reads its card list from the chapter's "List" JSON asset.
			items = JsonMapper.ToObject<List<ChapterCard>>(chapterRes.GetObject<TextAsset>("List").text);
		}
		
		remainingIds = new List<int>(items.Count);
		
		for(int i = 0; i < items.Count; i ++)
		{
			remainingIds.Add(i);
		}
	}
	
	void MenuGroupAnima ()
	{
		AnimationDelegate valueListener = delegate(float myValue) {
			menuGroupY = myValue;
		};
		
		// The menu bar bounces down from -315 to 0 in free mode or to -100 in chapter mode.
		EvaluateAnimation.StartEasing(EaseType.bounce, -315f, (chapterId == -1 ? 0 : -100), 0.02f, valueListener, null);
	}
	
	/// <summary>
	/// Draws three card IDs from remainingIds and makes a random one of them the target. If the
	/// pool empties partway, it refills with every index, so right after a refill the same ID can
	/// appear twice among the three.
	/// </summary>
	void CreateHamsters ()
	{
		List<int> results = new List<int>(3);
		int id = 0;
		
		while(results.Count < 3)
		{
			id = remainingIds[Random.Range(0, remainingIds.Count)];
			results.Add(items[id].ID);
			// Remove works by value, and here each value equals its index.
			remainingIds.Remove(id);
			
			if(remainingIds.Count == 0)
			{
				remainingIds = new List<int>(items.Count);
			
				for(int i = 0; i < items.Count; i ++)
				{
					remainingIds.Add(i);
				}
			}
		}
		
		// The integer Range excludes 3, so the target is one of the three drawn IDs.
		int index = Random.Range(0, 3);
		intentId = results[index];
		
		if(chapterId == -1)
		{
			if(difficulty == 0)
			{
				// Free-mode pictures live in one folder per difficulty, named as in the difficulty
				// comment, then the card ID.
				intentTex = gameRes.GetTexture("picture/低/" + intentId);
				puzzle.SwicthPuzzleUnit(intentTex);
			}
			else if(difficulty == 1)
			{
				intentTex = gameRes.GetTexture("picture/中/" + intentId);
				puzzle.SwicthPuzzleUnit(intentTex);
			}
			else if(difficulty == 2)
			{
				intentTex = gameRes.GetTexture("picture/高/" + intentId);
				puzzle.SwicthPuzzleUnit(intentTex);
			}
			else
			{
			}
		}
		else
		{
			// The side panel always shows the picture, while the puzzle gets the picture at level
			// 0, a coin-flip between picture and text at level 1, and text at level 2.
			intentTex = chapterRes.GetTexture("picture/" + intentId);
			IntentColorAnima(true);
			
			if(difficulty == 0)
			{
				puzzle.SwicthPuzzleUnit(chapterRes.GetTexture("picture/" + intentId));
			}
			else if(difficulty == 1)
			{
				puzzle.SwicthPuzzleUnit(chapterRes.GetTexture((Random.Range(0, 2) == 0 ? "picture/" : "text/") + intentId));
			}
			else if(difficulty == 2)
			{
				puzzle.SwicthPuzzleUnit(chapterRes.GetTexture("text/" + intentId));
			}
			else
			{
			}
			BadeAndSpeakChineseClip();
		}
	}

	void BadeAndSpeakChineseClip ()
	{
		AudioClip clip = chapterRes.GetObject<AudioClip>("sound/chinese/" + intentId);
		SoundPlayer.Player.PlayOneShot(clip, false);
		// The cartoon's animation lasts exactly as long as the spoken clip.
		cartoon.BadeAndSpeak(clip.length);
	}
	
	void SpeakEnglishClip ()
	{
		AudioClip clip = chapterRes.GetObject<AudioClip>("sound/english/" + intentId);
		SoundPlayer.Player.PlayOneShot(clip, false);
		cartoon.Speak(clip.length);
	}

	void OnGUI ()
	{
		GUI.depth = 10;
		screen.Recalc();
		// Layout height for this game is 1200 on phones and 1536 otherwise.
		screen.Height = screen.IsPhone ? 1200 : 1536;
		
		if(chapterId != -1)
		{
			GUI.DrawTexture(
				screen.CanvasRectNonScale(30, screen.CanvasNormalHeight - 517, 512, 512),
				huabanTex);
			
			if(intentTex)
			{
				// The group clips the picture, so sliding intentGroupX from -360 to 40 brings it
				// in from outside the left edge.
				GUI.BeginGroup(screen.CanvasRectNonScale(50, screen.CanvasNormalHeight - 403, 360, 280));
				GUI.DrawTexture(screen.CanvasRectNonScale(intentGroupX, 0, 280, 280), intentTex);
				GUI.EndGroup();
			}
		}
		else
		{
			if(isOpenMusic)
			{
				// Changes frame every 0.25 s; at Time.time 1.1 with 4 frames, index is 4 % 4 = 0.
				int index = (int)(Time.time / 0.25f) % sonicTexs.Length;
				GUI.DrawTexture(screen.CanvasRect(screen.Width - 138, 10, 128, 128), sonicTexs[index]);
			}
			else
			{
				GUI.DrawTexture(screen.CanvasRect(screen.Width - 138, 10, 128, 128), sonicTexs[0]);
			}
			
			if(GUI.Button(screen.CanvasRect(screen.Width - 164, 0, 164, 138), string.Empty, GUIStyle.none))
			{
				OpenMusic();
			}
		}
		
		GUI.BeginGroup(
			screen.CanvasRect(screen.Width / 2 - 684, menuGroupY, 1368, 306));
		
		GUI.DrawTexture(
			screen.CanvasRect(0, 150, 1368, 156),
			mubanTex);
		
		GUI.DrawTexture(
			screen.CanvasRect(40, -5, 52, 216),
			shengziTex);
		
		GUI.DrawTexture(
			screen.CanvasRect(1260, -5, 52, 216),
			shengziTex);
		
		if(chapterId == -1)
		{
			GUI.DrawTexture(
				screen.CanvasRect(225, 10, 256, 128),
				nanduTex);
			
			for(int i = 0; i < nanduRects.Length; i ++)
			{
				nanduRects[i] = screen.CanvasRect(485 + i * 220, 30, 152, 92);
				
				if(i == difficulty)
				{
					GUI.DrawTexture(
						nanduRects[i],
						nanduSelectTexs[i]);
				}
				else
				{
					GUI.DrawTexture(
						nanduRects[i],
						nanduNormalTexs[i]);
				}
			}
			// Difficulty is picked on mouse-up only after the ready overlay is gone, and each pick
			// restarts the whole session through Reset.
			if(Event.current.type == EventType.MouseUp && !readygoTex)
			{
				for(int i = 0; i < nanduRects.Length; i ++)
				{
					if(nanduRects[i].Contains(Event.current.mousePosition))
					{
						SoundPlayer.Player.Click();
						difficulty = i;
						StartCoroutine(Reset());
						break;
					}
				}
			}
		}
		
		timesStyle.fontSize = screen.FontSize(32);
		for(int i = 0; i < successes.Count; i ++)
		{
			GUI.Label(
				screen.CanvasRect(96 + i * 121.5f, 212, 70, 70),
				(i + 1).ToString(), timesStyle);
			if(successes[i])
			{
				GUI.DrawTexture(
					screen.CanvasRect(96 + i * 121.5f, 182, 70, 70),
					xingxingTex);
			}
		}
		
		// The flash sits over the last slot, which HitOrMissed adds in the same step that starts
		// the flash.
		if(xingguangColor.a != 0)
		{
			GUI.color = xingguangColor;
			GUI.DrawTexture(
				screen.CanvasRect(78 + (successes.Count - 1) * 120.8f, 142, 140, 140),
				xingguangTex);
			GUI.color = Color.white;
		}
		
		GUI.EndGroup();

        // The return button is larger on phones.
        if(GUI.Button(screen.IsPhone ? screen.CanvasRect(0, 0, 272.5f, 210) : screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle)
			|| (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
		{
			SoundPlayer.Player.Click();
			// Destroying the whole GameObject hands control back to GameView and triggers
			// OnDestroy.
			FindObjectOfType<GameView>().enabled = true;
			Destroy(gameObject);
		}
		
		// Skip counts as a miss at once, with no delay; it is ignored after round ten or while a
		// match is being counted.
		if(GUI.Button(screen.CanvasRect(screen.Width - 300, screen.Height - 164, 256, 128), string.Empty, skipStyle) && times < 10 && !matched)
		{
			SoundPlayer.Player.Click();
			StartCoroutine(HitOrMissed(false));
		}
		
		// After ten rounds a 2048×1536 score panel is drawn centred over a full-screen background.
		if(times == 10)
		{
			GUI.DrawTexture(
				new Rect(0, 0, Screen.width, Screen.height),
				backgroundTex);
			
			GUI.BeginGroup(screen.CanvasRect((screen.Width - 2048) / 2, (screen.Height - 1536) / 2, 2048, 1536));
			GUI.DrawTexture(
				screen.CanvasRect(692, 438, 664, 660),
				underlayTex);
			GUI.DrawTexture(
				screen.CanvasRect(910,490,240,340),
				medalTex);
			GUI.DrawTexture(
				screen.CanvasRect(1120,810,128,128),
				scoreTex);
			
			// Left button plays again; the right one exits like the return button.
			if(GUI.Button(screen.CanvasRect(800, 960, 170, 118), string.Empty, GUIStyle.none))
			{
				SoundPlayer.Player.Click();
				StartCoroutine(Reset());
			}
			if(GUI.Button(screen.CanvasRect(1077, 960, 170, 118), string.Empty, GUIStyle.none))
			{
				SoundPlayer.Player.Click();
				FindObjectOfType<GameView>().enabled = true;
				Destroy(gameObject);
			}
			
			GUI.EndGroup();
		}
		
		// Drawn last so the ready overlay covers everything else.
		if(readygoTex)
		{
			GUI.DrawTexture(
				new Rect(0, 0, Screen.width, Screen.height),
				backgroundTex);
			
			GUI.DrawTexture(
				screen.CanvasRect((screen.Width - 256) / 2, (screen.Height - 256) / 2, 256, 256),
				readygoTex);
		}
	}
	
	void OpenMusic ()
	{
		SoundPlayer.Player.Click();
        // The new state is saved in ConfigHelper, so the next free-mode session starts with the
        // same setting.
        isOpenMusic = !isOpenMusic;

		if(isOpenMusic)
		{
            ConfigHelper.PuzzleMusicSwitch = "1";
			SoundPlayer.Player.Play(gameRes.GetObject<AudioClip>("music"), true);
		}
		else
		{
            ConfigHelper.PuzzleMusicSwitch = "0";
			SoundPlayer.Player.Pause();
		}
	}
	
	/// <summary>
	/// Records one round. For a match (needYield) it waits 1 s before the star and again before
	/// advancing, and after each wait it gives up if Reset cleared matched. A skip runs straight
	/// through to the next round.
	/// </summary>
	System.Collections.IEnumerator HitOrMissed (bool success, bool needYield = false)
	{
		if(needYield)
		{
			yield return new WaitForSeconds(1);
			if(!matched) yield break; // restarted meanwhile
		}
		
		if(success)
		{
			score ++;
			SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip>("Sound/星星"), false);
			AnimationCurve curve = new AnimationCurve(new Keyframe(0,0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
			AnimationDelegate valueListener1 = delegate(float myValue) {
				xingguangColor.a = myValue;
			};
			AnimationEndedDelegate endListener = delegate {
				xingguangColor.a = 0;
			};
			EvaluateAnimation.StartCoroutine(curve, 0.01f, valueListener1, endListener);
		}
		
		successes.Add(success);
		if(needYield)
		{
			yield return new WaitForSeconds(1);
			if(!matched) yield break; // restarted meanwhile
		}

		times ++;
		matched = false;
		
		if(times == 10)
		{
			puzzle.DestroyPuzzleUnit();

			intentTex = null;
			underlayTex = resources.GetTexture("UI/Score/underlay");
			// The score image is chosen by points, so a score of 7 loads "UI/Score/score/70".
			scoreTex = resources.GetTexture("UI/Score/score/" + (score * 10));
			// jinpai for 9 or 10 hits, yinpai for 7 or 8, tongpai below that.
			if(score >= 9)
			{
				medalTex = resources.GetTexture("UI/Score/jinpai");
				SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip>("Sound/金杯"), false);
			}
			else if(score >= 7)
			{
				medalTex = resources.GetTexture("UI/Score/yinpai");
				SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip>("Sound/银杯"), false);
			}
			else
			{
				medalTex = resources.GetTexture("UI/Score/tongpai");
				SoundPlayer.Player.PlayOneShot(resources.GetObject<AudioClip>("Sound/铜杯"), false);
			}
			
			// The result is reported as 0 to 100 for this chapter and difficulty.
			JigsawReportHelper.Update(chapterId, difficulty, score * 10);
			yield break;
		}
		
		CreateHamsters();
	}
	
	/// <summary>
	/// Shows by sliding from -360 to 40 and hides by sliding from 40 to 360, where the 360-wide
	/// group clips the picture away.
	/// </summary>
	void IntentColorAnima (bool show)
	{
		AnimationDelegate valueListener1 = delegate(float myValue) {
			intentGroupX = myValue;
		};
		
		if(show)
		{
			EvaluateAnimation.StartEasing(EaseType.easeInOutQuad, -360, 40, 0.05f, valueListener1, null);
		}
		else
		{
			EvaluateAnimation.StartEasing(EaseType.easeInOutQuad, 40, 360, 0.05f, valueListener1, null);
		}
	}
	
	/// <summary>
	/// Clears the counters and matched, which makes any pending HitOrMissed stop, then shows the
	/// ready overlay for 1.5 s before the first round.
	/// </summary>
	System.Collections.IEnumerator Reset ()
	{
		matched = false;
		times = 0;
		score = 0;
		successes.Clear();
		intentTex = null;
		readygoTex = resources.GetTexture("UI/readygo");
		
		yield return new WaitForSeconds(1.5f);
		readygoTex = null;
		CreateHamsters();
	}
	
	void OnDestroy ()
	{
		// Only free mode started the looping music, so only free mode stops it and clears the
		// clip.
		if(chapterId == -1)
		{
			SoundPlayer.Player.Stop();
			SoundPlayer.Player.musicAudio.clip = null;
		}
	}
}
