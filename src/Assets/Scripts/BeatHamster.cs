/*
 * Runs a ten-round word-recognition game in which three hamsters hold up a picture, a Chinese word
 * or an English word, depending on difficulty, and the player must hammer the one matching the
 * target picture shown on the board. InitChapterInfo must run before Start, because Start and
 * CreateHamsters read gameRes, chapterRes, items and remainingIds, which only it fills. Each round
 * flows from CreateHamsters to Hit, triggered by a mouse click in Update or a remote selection.
 * Hit then calls HitOrMissed and Hide, and those lead to YieldCreateHamsters, which starts the
 * next round or, after the tenth, shows the medal panel. Reset restarts the cycle from any point.
 * The shared animaHide flag blocks new hits while a round resolves, and Reset clearing it makes
 * pending round-end coroutines quit. OnGUI draws the board, difficulty menu, stars and result
 * panel each frame, while remoteControl mirrors them as remote-control hotspots dispatched by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.SoltaTra.Model;
using LitJson;

public class BeatHamster : MonoBehaviour,IGame
{
	#region 私有变量
	private CHResources resources;		//资源
	private GameObject[] hamsters;		//仓鼠
	private GameObject hamsterPrefab;
	private CHScreen screen;			//游戏适配
	private Texture huabanTex;			//出题画板
	private Texture intentTex;			//呼吸的题目

	private float intentGroupX;			//画板组X

	Camera myCamera;
	RaycastHit hit;
	/// <summary>
	/// Set true when a hammer swing starts and cleared when YieldCreateHamsters finishes the round
	/// or Reset runs; while true, Update and hotspots 6-8 ignore further hits.
	/// </summary>
	private bool animaHide;
	private CHResources chapterRes, gameRes;
	private int chapterId;

	/// <summary>
	/// Cards parsed from the chapter's "List" JSON; each card's ID names its picture and sound
	/// assets, while remainingIds stores indices into this list, not IDs.
	/// </summary>
	private List<ChapterCard> items;
	//每次CrateHamsters由此产生3个随机数
	private List<int> remainingIds;
	//预设的对应intent值，在Hit方法中判断是否点击正确
	private int intentId;
	//难度等级
	private int difficulty;
	//菜单组Y坐标
	private float menuGroupY;

	private GUIStyle returnStyle;				//返回样式
	private Texture mubanTex;					//木板
	private Texture shengziTex;					//绳子
	private Texture nanduTex;					//难度
	private Texture[] nanduNormalTexs;			//难度普通状态
	private Texture[] nanduSelectTexs;			//难度选中状态
	private Rect[] nanduRects;					//难度矩形数组
	private Texture xingxingTex;				//星星图标
	private Texture xingguangTex;				//星星光图标
	private Color xingguangColor;				//星星光颜色
	private int score;							//分数
	private int times;							//锤击次数
	/// <summary>
	/// One entry per finished round in order; its Count decides how many numbered slots OnGUI draws
	/// and where the star glow appears.
	/// </summary>
	private List<bool> successes;				//10次测试的成功与否
	private GUIStyle timesStyle;				//描述样式
	private Texture backgroundTex;				//背景
	private Texture underlayTex;				//底板
	private Texture medalTex;					//奖牌
	private Texture scoreTex;					//分数
	private Texture readygoTex;
	private ZhugeCartoon cartoon;

	/// <summary>
	/// A 3x3 grid where the second index is the hamster slot (column) and the first is a row picked
	/// at random per hamster, so slots keep their left-to-right order but vary in depth.
	/// </summary>
	private	Vector3[,] hansterPosition = new Vector3[,]{{new Vector3(0.46f,0.08f,0.31f),new Vector3(0.035f,0.08f,0.31f),new Vector3(-0.39f,0.08f,0.31f)},
		{new Vector3(0.45f,0.05f,0.10f),new Vector3(0.04f,0.05f,0.10f),new Vector3(-0.36f,0.05f,0.10f)},
		{new Vector3(0.44f,0.02f,-0.12f),new Vector3(0.05f,0.02f,-0.12f),new Vector3(-0.33f,0.02f,-0.12f)}};

	private TVRemoteControl remoteControl;
	#endregion

	private void Awake ()
	{
		screen = new CHScreen();
		// Reference height is 1200 on phones and 1536 otherwise; OnGUI reassigns the same value
		// after each Recalc.
		screen.Height = screen.IsPhone ? 1200 : 1536;
		// mRect centres a 2048x1536 canvas; reDraw and exit offset into it so they match the
		// replay and exit buttons OnGUI draws on the result panel at (800,960) and (1077,960).
		Rect mRect = screen.CanvasRect ((screen.Width - 2048) / 2f,(screen.Height - 1536) / 2f,2048,1536);
		Rect rect = screen.CanvasRect (800, 960, 170, 118);
		Rect rect2 = screen.CanvasRect (1077, 960, 170, 118);
		Rect reDraw = new Rect (mRect.x + rect.x, mRect.y + rect.y, rect.width, rect.height);
		Rect exit = new Rect (mRect.x + rect2.x, mRect.y + rect2.y, rect2.width, rect2.height);

		// Grid of 3 rows by 4 columns; repeated ids (6, 9, 10) make neighbouring cells trigger the
		// same action. Row 2 rects are placeholders replaced by UpdatePoint once hamsters spawn,
		// and row 3 starts disabled until the tenth round ends.
		Hotspot[,] hotspots = {
			//第1行
			{ new Hotspot(1, screen.CanvasRect(0, 0, 218, 168), true), new Hotspot(2, HotspotPos(0), true), new Hotspot(3, HotspotPos(1), true), new Hotspot(4, HotspotPos(2), true) },
			//第2行
			{ new Hotspot(6, new Rect(), true), new Hotspot(6, new Rect(), true), new Hotspot(7, screen.CanvasRect (screen.Width / 2f, screen.Height / 2f, 1, 1), true), new Hotspot(8, new Rect(), true) },
			//第3行
			{ new Hotspot(9, reDraw, false), new Hotspot(9, reDraw, false), new Hotspot(10, exit, false), new Hotspot(10, exit, false) }
		};

		remoteControl = new TVRemoteControl(hotspots, 1, 2);
		remoteControl.OnSelect += RemoteControl_OnSelect;
	}

	/// <summary>
	/// Rebuilds the menu group and difficulty button rects the same way OnGUI does, so hotspot i
	/// lines up with nanduRects[i]; it uses menuGroupY at call time, which in Awake is still 0, the
	/// menu's final resting position.
	/// </summary>
	Rect HotspotPos(int i)
	{
		Rect groupRect = screen.CanvasRect ((screen.Width / 2f) - 684, menuGroupY, 1368, 306);
		Rect rect = screen.CanvasRect (485 + i * 220, 30, 152, 92);
		return new Rect (groupRect.x + rect.x, groupRect.y + rect.y, rect.width, rect.height);
	}

	/// <summary>
	/// Ids 2-4 pick difficulty 0-2 and restart, ignored while the ready-go overlay is up; ids 6-8
	/// hammer hamster slots 0-2 with the same guard as Update; ids 9 and 10 swap the remote back to
	/// the hamster row before replaying or leaving.
	/// </summary>
	private void RemoteControl_OnSelect (int Id)
	{
		switch (Id) {
			case 1:
				Return ();
				break;
			case 2:
				if (readygoTex == null) {
					SoundPlayer.Player.Click ();
					difficulty = 0;
					StartCoroutine (Reset ());
				}
				break;
			case 3:
				if (readygoTex == null) {
					SoundPlayer.Player.Click ();
					difficulty = 1;
					StartCoroutine (Reset ());
				}
				break;
			case 4:
				if (readygoTex == null) {
					SoundPlayer.Player.Click ();
					difficulty = 2;
					StartCoroutine (Reset ());
				}
				break;
			case 6:
				if (!animaHide && hamsters != null && hamsters [0] != null) {
					animaHide = true;
					StartCoroutine (Hit (hamsters [0].transform));
				}
				break;
			case 7:
				if (!animaHide && hamsters != null && hamsters [1] != null) {
					animaHide = true;
					StartCoroutine (Hit (hamsters [1].transform));
				}
				break;
			case 8:
				if (!animaHide && hamsters != null && hamsters [2] != null) {
					animaHide = true;
					StartCoroutine (Hit (hamsters [2].transform));
				}
				break;
			case 9:
				SoundPlayer.Player.Click ();
				remoteControl [6] = true;
				remoteControl [7] = true;
				remoteControl [8] = true;
				remoteControl [9] = false;
				remoteControl [10] = false;
				remoteControl.SetIndex (1, 1);
				StartCoroutine (Reset ());
				break;
			case 10:
				remoteControl [6] = true;
				remoteControl [7] = true;
				remoteControl [8] = true;
				remoteControl [9] = false;
				remoteControl [10] = false;
				remoteControl.SetIndex (1, 1);
				Return ();
				break;
			default:
				break;
		}
	}

	//开始设置
	private IEnumerator Start ()
	{
		successes = new List<bool> (10);
		myCamera = gameObject.GetComponentInChildren<Camera> ();
		//返回样式
		returnStyle = new GUIStyle ();
		returnStyle.normal.background = new LocalResources ("Interface").GetTexture2D ("return");
		//资源
		resources = new LocalResources ("Games");

		huabanTex = resources.GetTexture ("UI/huaban");
		mubanTex = resources.GetTexture ("UI/muban");
		shengziTex = resources.GetTexture ("UI/shengzi");
		nanduTex = resources.GetTexture ("UI/nandu");
		nanduNormalTexs = resources.LoadAll<Texture> ("UI/nandu/N");
		nanduSelectTexs = resources.LoadAll<Texture> ("UI/nandu/L");
		xingxingTex = resources.GetTexture ("UI/xingxing");
		xingguangTex = resources.GetTexture ("UI/xingguang");
		xingguangColor = new Color (1, 1, 1, 0);
		// gameRes is only set by InitChapterInfo, so that call must come first or this line
		// throws.
		GameObject background = Instantiate (gameRes.GetObject<GameObject> ("background")) as GameObject;
		background.transform.parent = gameObject.transform;
		nanduRects = new Rect[3];
		timesStyle = new GUIStyle ();
		timesStyle.normal.textColor = new Color32 (60, 37, 0, 255);
		timesStyle.fontStyle = FontStyle.Bold;
		timesStyle.alignment = TextAnchor.LowerCenter;

		cartoon = gameObject.GetComponent <ZhugeCartoon>();
		cartoon.GoGame ();

		MenuGroupAnima ();
		// While readygoTex is non-null, OnGUI covers the screen with it and difficulty clicks and
		// hotspots 2-4 are ignored; here it lasts 1.5 seconds.
		readygoTex = resources.GetTexture ("UI/readygo");
		backgroundTex = resources.GetTexture ("UI/background");
		yield return new WaitForSeconds (1.5f);
		readygoTex = null;

		hamsterPrefab = gameRes.GetObject<GameObject> ("Hamster");
		// Started by name so Reset can cancel it with StopCoroutine("CreateHamsters").
		StartCoroutine ("CreateHamsters");

		// Replays the music clip every 30 seconds for as long as this object lives; OnDestroy
		// stops the player's music source.
		while (true) {
			SoundPlayer.Player.Play (resources.GetObject<AudioClip> ("Sound/Music"), false);
			yield return new WaitForSeconds (30);
		}
	}

	public void InitChapterInfo(int chapterId,CHResources chapterRes,CHResources gameRes){
		this.chapterRes = chapterRes;
		this.gameRes = gameRes;
		this.chapterId = chapterId;

		items = JsonMapper.ToObject<List<ChapterCard> > (chapterRes.GetObject<TextAsset> ("List").text);

		// Fills the pool with indices 0..Count-1; CreateHamsters draws from it without replacement
		// and refills it when it runs dry.
		remainingIds = new List<int> (items.Count);
		for(int i = 0 ; i < items.Count ; i++){
			remainingIds.Add(i);
		}
	}

	private void MenuGroupAnima ()
	{
		#region MenuGroupY
		AnimationDelegate animationDelegate = delegate (float myValue) {
			menuGroupY = myValue;
		};

		// The menu group bounces down from y = -315 to 0; OnGUI reads menuGroupY each frame.
		EvaluateAnimation.StartEasing (EaseType.bounce, -315, 0, 0.02f, animationDelegate);
		#endregion
	}

	/// <summary>
	/// 释放
	/// </summary>
	private void OnDestroy ()
	{
		if (SoundPlayer.Player.musicAudio) {
			SoundPlayer.Player.musicAudio.Stop ();
			SoundPlayer.Player.musicAudio.clip = null;
		}
	}

	/// <summary>
	/// 创建仓鼠
	/// </summary>
	private IEnumerator CreateHamsters ()
	{
		// Draws three distinct card IDs from the pool, removing each index so every card appears
		// before any repeats across rounds. When a refill makes an already chosen ID drawable
		// again, the draw is skipped and the index stays pooled. With fewer than 3 cards the
		// duplicate check is bypassed so the loop can still reach three.
		List<int> randomIds = new List<int> (3);
		int temp = 0;
		while (randomIds.Count < 3) {
			temp = remainingIds [Random.Range (0, remainingIds.Count)];
			if (randomIds.Contains (items [temp].ID) && items.Count >= 3) {
				continue;
			}
			randomIds.Add (items [temp].ID);
			remainingIds.Remove (temp);
			if (remainingIds.Count == 0) {
				remainingIds = new List<int> (items.Count);
				for(int i = 0 ; i < items.Count ; i++){
					remainingIds.Add(i);
				}
			}
		}


		hamsters = new GameObject[3];
		// The target slot is random; only that hamster's name gets the "intent" prefix, which Hit
		// compares against.
		int intentIndex = Random.Range (0, 3);
		intentId = randomIds [intentIndex];

		intentTex = chapterRes.GetTexture ("picture/"+intentId);
		//显示intent颜色
		IntentColorAnima (true);

		for (int i = 0; i < 3; i++) {
			//x,z轴添加随机值，每次添加的不同，容易导致位置不同
			hamsters [i] = Instantiate (hamsterPrefab, hansterPosition [Random.Range (0, 3), i], Quaternion.identity) as GameObject;
			hamsters [i].transform.parent = gameObject.transform;
			hamsters [i].name = intentIndex == i ? "intent" + randomIds [i] : randomIds [i].ToString ();

			if (difficulty == 0) {
				// Easy level puts the card's picture on the sign.
				hamsters [i].transform.FindChild ("Hamster/paizi/paizicaizhi").GetComponent<Renderer> ().material.mainTexture = chapterRes.GetTexture ("picture/" + randomIds [i].ToString());
			} else {
				GameObject paizi = hamsters [i].transform.FindChild ("Hamster/paizi").gameObject;
				GameObject text = Instantiate (resources.GetObject<Object> ("Text")) as GameObject;
				text.transform.parent = paizi.transform;
				text.transform.localPosition = new Vector3 (0, 0, 0);
				text.transform.localEulerAngles = new Vector3 (0, 180, 0);
				text.transform.localScale = new Vector3 (0.003f, 0.003f, 0.003f);
				TextMesh textMesh = text.GetComponent<TextMesh> ();

				if(difficulty == 1){
					ChapterCard card = items.Find((ChapterCard m)=>{
						return m.ID == randomIds [i];
					});
					// Prefers Ci, falling back to Chinese when Ci is null or empty.
					if(string.IsNullOrEmpty(card.Ci)){
						textMesh.text = card.Chinese;
					}else{
						textMesh.text = card.Ci;
					}
					// Font size shrinks with text length: 2 characters give 400, 4 give 200.
					textMesh.fontSize = Mathf.CeilToInt(400 * (2f / textMesh.text.Length));
				}else{
					textMesh.text = items.Find((ChapterCard m)=>{
						return m.ID == randomIds[i];
					}).English;
					// English uses a wider base: 8 letters give 200, 16 give 100.
					textMesh.fontSize = Mathf.CeilToInt(200 * (8f / textMesh.text.Length));
				}
			}
			// Staggers the three spawns by 0.18 seconds each.
			yield return new WaitForSeconds (0.18f);
		}

		for (int i = 0; i < 3; i++) {
			// Projects a point just in front of each hamster to screen space and flips y, since
			// GUI coordinates start at the top while screen coordinates start at the bottom, so
			// hotspots 6-8 sit over the hamsters.
			Vector2 point = myCamera.WorldToScreenPoint (hamsters [i].transform.position + new Vector3 (0, 0, -0.12f));
			remoteControl.UpdatePoint (i + 6, new Vector2 (point.x, Screen.height - point.y));
		}
		// Speech starts only after all three hamsters are placed.
		BadeAndSpeakChineseClip ();
	}



	//读中文和播放一个音频
	private void BadeAndSpeakChineseClip()
	{
		AudioClip audioClip = chapterRes.GetObject<AudioClip> ("sound/chinese/"+intentId);
		SoundPlayer.Player.PlayOneShot (audioClip, false);
		// The speaking animation runs for the clip's length so mouth movement ends with the audio.
		cartoon.BadeAndSpeak(audioClip.length);
	}
	//读英文和播放一个音频
	private void SpeakEnglishClip()
	{
		AudioClip audioClip = chapterRes.GetObject<AudioClip> ("sound/english/"+intentId);
		SoundPlayer.Player.PlayOneShot (audioClip, false);
		cartoon.Speak(audioClip.length);
	}

	/// <summary>
	/// GUI
	/// </summary>
	private void OnGUI ()
	{
		GUI.depth = 10;
		screen.Recalc ();
		// Keeps the same reference height as Awake so canvas rects stay consistent after Recalc.
		screen.Height = screen.IsPhone ? 1200 : 1536;
		GUI.DrawTexture (screen.CanvasRectNonScale (30, screen.CanvasNormalHeight - 517, 512, 512), huabanTex);

		if (intentTex) {
			// The 360-wide group clips the picture, so intentGroupX sliding from -360 to 40 brings
			// it in from the left and 40 to 360 pushes it out to the right.
			GUI.BeginGroup (screen.CanvasRectNonScale (50, screen.CanvasNormalHeight - 403, 360, 280));
			GUI.DrawTexture (screen.CanvasRectNonScale (intentGroupX, 0, 280, 280), intentTex);
			GUI.EndGroup ();
		}

		GUI.BeginGroup (screen.CanvasRect ((screen.Width / 2f) - 684, menuGroupY, 1368, 306));
		GUI.DrawTexture (screen.CanvasRect (0, 150, 1368, 156), mubanTex);
		GUI.DrawTexture (screen.CanvasRect (40, -5, 52, 216), shengziTex);
		GUI.DrawTexture (screen.CanvasRect (1260, -5, 52, 216), shengziTex);
		GUI.DrawTexture (screen.CanvasRect (225, 10, 256, 128), nanduTex);
		for (int i = 0; i < nanduRects.Length; i++) {
			// Recomputed every frame inside the group; inside BeginGroup,
			// Event.current.mousePosition is group-relative, so the MouseUp test below compares
			// like with like.
			nanduRects [i] = screen.CanvasRect (485 + i * 220, 30, 152, 92);
			GUI.DrawTexture (nanduRects [i], i == difficulty ? nanduSelectTexs [i] : nanduNormalTexs [i]);
		}

		timesStyle.fontSize = screen.FontSize (32);
		for (int i = 0; i < successes.Count; i++) {
			GUI.Label (screen.CanvasRect (96 + i * 121.5f, 212, 70, 70), (i + 1).ToString (), timesStyle);
			if (successes [i]) {
				GUI.DrawTexture (screen.CanvasRect (96 + i * 121.5f, 182, 70, 70), xingxingTex);
			}
		}
		// Alpha is driven by the curve started in YieldCreateHamsters; the glow is placed near the
		// most recent round's slot.
		if (xingguangColor.a != 0) {
			GUI.color = xingguangColor;
			GUI.DrawTexture (screen.CanvasRect (78 + (successes.Count - 1) * 120.8f, 142, 140, 140), xingguangTex);
			GUI.color = Color.white;
		}
		// Difficulty clicks restart the game, but not while the ready-go overlay is showing.
		if (Event.current.type == EventType.MouseUp && !readygoTex) {
			for (int i = 0; i < nanduRects.Length; i++) {
				if (nanduRects [i].Contains (Event.current.mousePosition)) {
					SoundPlayer.Player.Click ();
					difficulty = i;
					StartCoroutine (Reset ());
					break;
				}
			}
		}
		GUI.EndGroup ();

		if (GUI.Button (screen.IsPhone ? screen.CanvasRect (0, 0, 272.5f, 210) : screen.CanvasRect (0, 0, 218, 168), string.Empty, returnStyle) || Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)
			Return ();

		// After ten rounds the result panel covers the play area; its two invisible buttons replay
		// or leave.
		if (times == 10) {
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), backgroundTex);
			GUI.BeginGroup (screen.CanvasRect ((screen.Width - 2048) / 2f,(screen.Height - 1536) / 2f,2048,1536));
			GUI.DrawTexture (screen.CanvasRect (692, 438, 664, 660), underlayTex);
			GUI.DrawTexture (screen.CanvasRect (910, 490, 240, 340), medalTex);
			GUI.DrawTexture (screen.CanvasRect (1120, 810, 128, 128), scoreTex);
			if (GUI.Button (screen.CanvasRect (800, 960, 170, 118), string.Empty, GUIStyle.none)) {
				SoundPlayer.Player.Click ();
				StartCoroutine (Reset ());
			}

			if (GUI.Button (screen.CanvasRect (1077, 960, 170, 118), string.Empty, GUIStyle.none)) {
				Return ();
			}
			GUI.EndGroup ();
		}

		// Drawn before the ready-go overlay so the overlay hides the remote highlight.
		remoteControl.OnDraw (screen.Scale);

		if (readygoTex) {
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), backgroundTex);
			GUI.DrawTexture (screen.CanvasRect ((screen.Width - 256) / 2f, (screen.Height - 256) / 2f, 256, 256), readygoTex);
		}
	}

	/// <summary>
	/// 返回
	/// </summary>
	private void Return ()
	{
		SoundPlayer.Player.Click ();
		// Destroying the game object also ends its coroutines, including the music loop.
		FindObjectOfType<ShowPageView> ().enabled = true;
		Destroy (gameObject);
	}

	//每次点击都会调用Hit方法
	private void Update ()
	{
		// Only a collider within distance 10 counts; the hit object's great-grandparent is taken
		// as the hamster root whose name Hit checks.
		if (Input.GetMouseButtonUp (0) && CHInput.Raycast (myCamera, ref hit, 10) && !animaHide) {
			animaHide = true;
			StartCoroutine (Hit (hit.transform.parent.parent.parent));
		}
	}
	//击中还是穿透
	private IEnumerator Hit(Transform hitTransform)
	{
		//点击正确
		bool isHit = hitTransform.name == "intent"+intentId;

		GameObject hammer = Instantiate (gameRes.GetObject<GameObject> ("Hammer")) as GameObject;
		hammer.transform.parent = gameObject.transform;
		// The hammer is placed at a fixed offset from the struck hamster, and its own Animation
		// plays the swing.
		hammer.transform.localPosition = new Vector3 (hitTransform.localPosition.x - 0.24f, 0.1f, hitTransform.localPosition.z + 0.13f);

		if (isHit) {
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/打中"), false);
		} else {
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/打偏"), false);
		}

		// Waits for the swing to finish before revealing the result.
		while (hammer.GetComponentInChildren<Animation> ().isPlaying) {
			yield return null;
		}
		//删除锤子
		Destroy (hammer);
		//隐藏画板
		IntentColorAnima (false);

		//隐藏
		if (hamsters == null) {
			yield break;
		}
		for (int i = 0; i < hamsters.Length; i++) {
			if (hamsters [i].name == "intent" + intentId) {
				HitOrMissed (hamsters [i], isHit);
			} else {
				Hide(hamsters [i]);
			}
		}
	}

	/// <summary>
	/// 击中或未击中
	/// </summary>
	/// <param name="obj">仓鼠对象</param>
	/// <param name="hit">击中</param>
	private void HitOrMissed(GameObject obj,bool hit)
	{
		// Hides the sign and animates the target's hands and body through a frame sequence: Dizzy
		// on a hit, Smile on a miss.
		obj.transform.FindChild ("Hamster/paizi").gameObject.SetActive (false);
		Material shouzi = obj.transform.FindChild ("Hamster/dishu/shouzi").GetComponent<Renderer> ().material;
		Material dishu = obj.transform.FindChild ("Hamster/dishu/dishu 1").GetComponent<Renderer> ().material;

		int frames = 30;
		Texture[] textures;
		if (hit) {
			textures = gameRes.LoadAll<Texture> ("Dizzy");
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/头晕"), false);
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/good"), false);
		} else {
			textures = gameRes.LoadAll<Texture> ("Smile");
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/偷笑"), false);
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/ohno"), false);
		}

		AnimationDelegate animationDelegate = delegate (float myValue) {
			frames = (int)myValue;
			//Change翻转的图片
			shouzi.mainTexture = textures [frames % textures.Length];
			dishu.mainTexture = textures [frames % textures.Length];
		};

		AnimationEndedDelegate animationEndedDelegate = delegate {
			// Unity's null check on this skips the follow-up if the game was destroyed before the
			// easing ended.
			if (this)
			{
				Hide (obj);
				StartCoroutine (YieldCreateHamsters (hit));
			}
		};
		//动画完成后调用委托(FrameAnimation)
		EvaluateAnimation.StartEasing (EaseType.linear, 0, frames, 0.02f, animationDelegate, animationEndedDelegate);
	}

	/// <summary>
	/// Sinks the hamster one unit along local z and shrinks it to half size; each delegate checks
	/// obj because the hamster may be destroyed while still easing.
	/// </summary>
	private void Hide (GameObject obj)
	{
		Vector3_LerpDelegate hitLerpDelegate = delegate (Vector3 myValue) {
			if (obj) {
				obj.transform.localPosition = myValue;
			}
		};

		if (obj) {
			EvaluateAnimation.StartEasingVector3 (
				EaseType.easeInBack, obj.transform.localPosition,
				obj.transform.localPosition + new Vector3 (0, 0, 1), 0.03f,
				hitLerpDelegate);
		}

		Vector3_LerpDelegate scaleLerpDelegate = delegate (Vector3 myValue) {
			if (obj) {
				obj.transform.localScale = myValue;
			}
		};

		if (obj) {
			EvaluateAnimation.StartEasingVector3 (
				EaseType.easeInBack, obj.transform.localScale,
				new Vector3 (0.5f, 0.5f, 0.5f), 0.03f,
				scaleLerpDelegate);
		}
	}


	private IEnumerator YieldCreateHamsters (bool hit)
	{
		// animaHide is false here only if Reset ran after the hit, in which case this stale
		// round-end must do nothing.
		if (!animaHide) {
			yield break;
		}
		if (hit) {
			score++;
			SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/星星"), false);
			// Star glow alpha rises 0 to 1 and back to 0, then is forced to 0 at the end.
			AnimationCurve animationCurve = new AnimationCurve (new Keyframe (0, 0), new Keyframe (0.5f, 1), new Keyframe (1, 0));
			EvaluateAnimation.StartCoroutine (animationCurve, 0.01f, delegate (float myValue) {
				xingguangColor.a = myValue;
			}, delegate {
				xingguangColor.a = 0;
			});
		}
		successes.Add (hit);
		yield return new WaitForSeconds (1.0f);

		// Checked again because Reset may run during the one-second pause.
		if (!animaHide) {
			yield break;
		}

		times++;
		if (hamsters != null) {
			for (int i = 0; i < hamsters.Length; i++) {
				Destroy (hamsters [i]);
			}
			hamsters = null;
		}

		animaHide = false;
		if (times == 10) {
			intentTex = null;
			underlayTex = resources.GetTexture ("UI/Score/underlay");
			// Score of 0-10 becomes 0-100 for the score texture name and the report; 9 or more
			// earns gold, 7-8 silver, anything lower bronze.
			scoreTex = resources.GetTexture ("UI/Score/score/" + score * 10);
			if (score >= 9) {
				medalTex = resources.GetTexture ("UI/Score/jinpai");
				SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/金杯"), false);
			} else if (score >= 7) {
				medalTex = resources.GetTexture ("UI/Score/yinpai");
				SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/银杯"), false);
			} else {
				medalTex = resources.GetTexture ("UI/Score/tongpai");
				SoundPlayer.Player.PlayOneShot (resources.GetObject<AudioClip> ("Sound/铜杯"), false);
			}
			//输出成绩
			BeatHamsterReportHelper.Update (chapterId, difficulty, score * 10);

			// Disables the hamster row and enables the replay and exit row, moving the selection
			// to row 2, column 0.
			remoteControl [6] = false;
			remoteControl [7] = false;
			remoteControl [8] = false;
			remoteControl [9] = true;
			remoteControl [10] = true;
			remoteControl.SetIndex (2, 0);
			yield break;
		}
		StartCoroutine ("CreateHamsters");
	}

	/// <summary>
	/// Intent颜色动画
	/// </summary>
	/// <param name="show">显示</param>
	private void IntentColorAnima (bool show)
	{
		// Show slides the picture from -360 to 40; hide continues from 40 to 360.
		AnimationDelegate animationDelegate = delegate (float myValue) {
			intentGroupX = myValue;
		};

		if (show) {
			EvaluateAnimation.StartEasing (EaseType.easeInOutQuad, -360, 40, 0.05f, animationDelegate);
		} else {
			EvaluateAnimation.StartEasing (EaseType.easeInOutQuad, 40, 360, 0.05f, animationDelegate);
		}
	}

	/// <summary>
	/// 复位
	/// </summary>
	private IEnumerator Reset ()
	{
		// Cancels a half-finished spawn; it does not stop a running Hit, whose later
		// YieldCreateHamsters call quits because animaHide is cleared below.
		StopCoroutine ("CreateHamsters");
		// Restores the remote to the hamster row only if the result panel was showing.
		if (times == 10) {
			remoteControl [6] = true;
			remoteControl [7] = true;
			remoteControl [8] = true;
			remoteControl [9] = false;
			remoteControl [10] = false;
			remoteControl.SetIndex (1, 1);
		}
		if (hamsters != null) {
			for (int i = 0; i < hamsters.Length; i++) {
				Destroy (hamsters [i]);
			}
			hamsters = null;
		}
		times = 0;
		score = 0;
		successes.Clear ();
		animaHide = false;
		intentTex = null;
		// Shows the ready-go overlay for 1.5 seconds, which also blocks difficulty changes, before
		// starting the first round.
		readygoTex = resources.GetTexture ("UI/readygo");
		yield return new WaitForSeconds (1.5f);

		readygoTex = null;
		StartCoroutine ("CreateHamsters");
	}
}
