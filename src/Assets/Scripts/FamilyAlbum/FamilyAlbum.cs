/*
 * Runs a horizontally scrolling family-tree scene in which tapping a member plays its Chinese and
 * then its English voice clip, and tapping a member whose name lacks the "t_" prefix also opens an
 * AlbumsView and disables this component. InitChapterInfo must supply gameRes before Start, which
 * instantiates the tree and background and loads styles, covers and music. Drag, scroll wheel,
 * on-screen buttons, arrow keys and the TV remote all adjust one shared distance value, which
 * LateUpdate clamps and eases the tree toward. Background music is fetched from a URL, cached in
 * the temporary folder and toggled through a persisted setting, and play time is reported on pause
 * and on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using com.SoltaTra.Model;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Its two strings name the voice clips under "sound/" that PlaySound plays in order, Chinese
/// first.
/// </summary>
public struct Relationship
{
	public string chinese;
	public string english;

	public Relationship(string _chinese, string _english)
	{
		chinese = _chinese;
		english = _english;
	}
}

public class FamilyAlbum : MonoBehaviour, IGame
{
	private Color myColor = Color.white;
	public Camera myCamera;
	private Vector3 mouseWorldSpace;
	private Texture[] sonicTexs;
	private CHScreen screen;
	/// <summary>
	/// Target x offset of the tree; LateUpdate clamps it to [-14, 21] and eases the tree toward it.
	/// </summary>
	private float distance;
	/// <summary>
	/// Filled by Update's raycast and read later by the PlaySound coroutine, so both act on the
	/// same tapped object.
	/// </summary>
	private RaycastHit hit;
	private CHResources gameRes;
	/// <summary>
	/// Pointer position at press time, compared at release to tell a tap from a drag.
	/// </summary>
	private Vector2 mousePosition;
	private Dictionary<string, Relationship> relationship;
	private TextureLoader textureLoader;
	private bool isOpenMusic;

	private GUIStyle returnStyle;

	// Music
	private AudioClip musicClip;

	private GameObject background;
	private GameObject wodejiazu;
	private bool loadingmusic;
	private GUIStyle previousStyle;
	private Rect previousRect;
	private GUIStyle nextStyle;
	private Rect nextRect;

	// 界面引导
	private static bool showTips = true;

	private Texture bottomTex;
	private Texture fatherTex;
	private Texture motherTex;
	private Texture meTex;
	private GameObject fatherObj;
	private GameObject motherObj;
	private GameObject meObj;
	private GUIStyle tipsStyle;

	// 遥控器Tip机制
	private TVRemoteControl remoteControl;

	/// <summary>
	/// Baseline of StarterHelper.Duration; reported play time is Duration minus this value.
	/// </summary>
	private float responseTime;

	void Awake()
	{
		screen = new CHScreen();
		// Canvas height is 960 on phones and 1536 otherwise; OnGUI repeats this each frame.
		screen.Height = screen.IsPhone ? 960 : 1536;
		screen.Recalc();

		// Both 80-wide buttons sit 10 units either side of the centre line, leaving a 20-unit gap.
		previousRect = screen.CanvasRect(screen.Width / 2f - 90, 20, 80, 80);
		nextRect = screen.CanvasRect(screen.Width / 2f + 10, 20, 80, 80);

		Rect emptyRect =new Rect(Screen.width / 2, Screen.height / 2, 1, 1);

		// The first row maps ids 1 to 4 to return, previous, next and music; the second row's id 5
		// cells start as 1×1 points at screen centre until Start moves id 5 onto the "wo" object.
		Hotspot[,] hotspots = {
			{new Hotspot(1, screen.CanvasRect(0, 0, 218, 168), true), new Hotspot(2, previousRect, true),new Hotspot(3,nextRect, true),new Hotspot(4,screen.CanvasRect(screen.Width- 138, 10, 128, 128), true)},
			{new Hotspot(5, emptyRect, true), new Hotspot(5, emptyRect, true),new Hotspot(5, emptyRect, true),new Hotspot(5, emptyRect, true)},
		};
		remoteControl = new TVRemoteControl(hotspots, 0, 1);
		remoteControl.OnSelect += RemoteControl_OnSelect;

		responseTime = StarterHelper.Duration;
	}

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
				SoundPlayer.Player.Click();
				// Same steps as the on-screen arrows; LateUpdate clamps, so from 18 this ends at
				// 21, not 23.
				distance += 5;
				break;
			case 3:
				SoundPlayer.Player.Click();
				distance -= 5;
				break;
			case 4:
				OpenMusic();
				break;
			case 5:
				SoundPlayer.Player.Click();
				SDKEvents.InfoTipsHandle("高级功能请下载手机或平板APP体验！\nAdvanced features download mobile APP experience!");
				break;

			default:
				break;
		}
	}

	private void Start()
	{
		// Start needs gameRes, so InitChapterInfo must run first.
		wodejiazu = Instantiate(gameRes.GetObject<GameObject>("wodejiazu"));
		wodejiazu.transform.parent = gameObject.transform;
		// The GameObject.Find paths below depend on this exact name and on the root being
		// "FamilyAlbum(Clone)".
		wodejiazu.name = "wodejiazu";

		background = Instantiate(gameRes.GetObject<GameObject>("background"));
		background.transform.parent = gameObject.transform;

		meObj = GameObject.Find("/FamilyAlbum(Clone)/wodejiazu/huadong/wo");
		Vector2 meScreenPos = myCamera.WorldToScreenPoint(meObj.transform.position);
		// WorldToScreenPoint counts y from the bottom while GUI counts from the top, so y is
		// flipped.
		remoteControl.UpdatePoint(5, new Vector2(meScreenPos.x, Screen.height - meScreenPos.y));

		LocalResources res = new LocalResources("Interface/ShowPage");
		previousStyle = new GUIStyle();
		previousStyle.normal.background = res.GetTexture2D("previous");
		nextStyle = new GUIStyle();
		nextStyle.normal.background = res.GetTexture2D("next");

		sonicTexs = new LocalResources("MusicPlayer").LoadAll<Texture>("Sonic");
		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");

		relationship = new Dictionary<string, Relationship>
			{
				{"wo", new Relationship("我", "My")},
				{"gege", new Relationship("哥哥", "Brother")},
				{"jiejie", new Relationship("姐姐", "Sister")},
				{"didi", new Relationship("弟弟", "Younger brother")},
				{"meimei", new Relationship("妹妹", "Younger sister")},
				{"baba", new Relationship("爸爸", "Father")},
				{"mama", new Relationship("妈妈", "Mother")},
				{"yeye", new Relationship("爷爷", "Grandfather")},
				{"nainai", new Relationship("奶奶", "Grandmother")},
				{"waigong", new Relationship("外公", "Grandpa")},
				{"waipo", new Relationship("外婆", "Grandma")},
				{"bobo", new Relationship("伯伯", "Uncle")},
				{"bomu", new Relationship("伯母", "Aunt")},
				{"shushu", new Relationship("叔叔", "Uncle")},
				{"shenshen", new Relationship("婶婶", "Aunt")},
				{"guzhang", new Relationship("姑丈", "Uncle")},
				{"gugu", new Relationship("姑姑", "Aunt")},
				{"jiujiu", new Relationship("舅舅", "Uncle")},
				{"jiuma", new Relationship("舅妈", "Aunt")},
				{"yizhang", new Relationship("姨丈", "Uncle")},
				{"yima", new Relationship("姨妈", "Aunt")},
				{"tangxiongdi", new Relationship("堂兄弟", "Male cousins")},
				{"tangjiemei", new Relationship("堂姐妹", "Female cousins")},
				{"biaoxiongdi", new Relationship("表兄弟", "Male cousins")},
				{"biaojiemei", new Relationship("表姐妹", "Female cousins")},
				{"biaoxiongdi01", new Relationship("表兄弟", "Male cousins")},
				{"biaojiemei01", new Relationship("表姐妹", "Female cousins")}
			};

		textureLoader = new TextureLoader();

		foreach (var album in AlbumsHelper.Albums)
		{
			UpdateFrontCover(album);
			// Tips stay on only while every album has an empty front cover.
			showTips &= string.IsNullOrEmpty(album.frontCover);
		}

		if (showTips)
		{
			bottomTex = new LocalResources("Interface").GetTexture2D("bottom");
			fatherTex = gameRes.GetTexture("Tips/father");
			motherTex = gameRes.GetTexture("Tips/mother");
			meTex = gameRes.GetTexture("Tips/me");
			fatherObj = GameObject.Find("/FamilyAlbum(Clone)/wodejiazu/huadong/baba");
			motherObj = GameObject.Find("/FamilyAlbum(Clone)/wodejiazu/huadong/mama");

			tipsStyle = new GUIStyle();
			tipsStyle.alignment = TextAnchor.MiddleCenter;
			tipsStyle.normal.textColor = Color.white;

			// Without the father tip texture the overlay is skipped entirely.
			if (fatherTex == null)
			{
				showTips = false;
			}
		}

		// 音乐
		AlbumsHelper.OnFrontCoverChanged += UpdateFrontCover;
		isOpenMusic = ConfigHelper.FamilyAlbumMusicSwitch == "1";
		if (isOpenMusic)
		{
			var url = gameRes.GetObject<TextAsset>("music").text;
			StartCoroutine(IPlay(url));
		}
	}

	IEnumerator IPlay(string url)
	{
		loadingmusic = true;
		string cacheDirectory = CHPath.TemporaryCacheFilePath;
		// The cache file name is the MD5 of the URL's file name plus its extension, so the same
		// URL maps to the same cached file.
		string urlHash = Md5Hash.GetMd5Hash(IOHandle.GetFileName(url)) + IOHandle.GetExtension(url);
		var fileExists = IOHandle.Exists(cacheDirectory + urlHash);

		var www = new WWW(fileExists ? "file://" + cacheDirectory + urlHash : url);
		yield return www;
		// Cleared before the error check so OpenMusic works again even after a failed load.
		loadingmusic = false;
		if (!string.IsNullOrEmpty(www.error))
		{
			www.Dispose();
			www = null;
			yield break;
		}

		musicClip = www.GetAudioClip(false, false);
		// Only a fresh download is written to the cache; a cached read is not saved again.
		if (!fileExists)
		{
			// 保存cache
			IOHandle.Save(www.bytes, cacheDirectory + urlHash);
		}
		www.Dispose();
		www = null;

		SoundPlayer.Player.Play(musicClip, true);
	}

	public void InitChapterInfo(int chapterId, CHResources chapterRes, CHResources gameRes)
	{
		this.gameRes = gameRes;
	}

	private void UpdateFrontCover(Album album)
	{
		// Only covers with a matching "z_" object in the tree are updated; others are ignored.
		GameObject obj = GameObject.Find("/FamilyAlbum(Clone)/wodejiazu/huadong/z_" + album.name);
		if (obj)
		{
			if (string.IsNullOrEmpty(album.frontCover))
			{
				// An empty cover hides the object by clearing its texture and making it fully
				// transparent.
				if (obj.GetComponent<Renderer>().material.color.a != 0)
				{
					obj.GetComponent<Renderer>().material.mainTexture = null;
					obj.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
					return;
				}
			}

			string path = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash(album.name) + "/" + album.frontCover + "_thumb";
			if (IOHandle.Exists(path))
			{
				// The indexer's result is assigned at once, and the callback assigns the texture
				// it passes when it finishes loading.
				obj.GetComponent<Renderer>().material.mainTexture = textureLoader["file://" + path, t =>
				{
					obj.GetComponent<Renderer>().material.mainTexture = t;
				}, Priority.Normal];
				obj.GetComponent<Renderer>().material.color = Color.white;
			}
		}
	}
	
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			mousePosition = Input.mousePosition;
		}

		// A release counts as a tap only when the pointer moved under 10 pixels since the press,
		// so drags do not open albums.
		if (Input.GetMouseButtonUp(0) && CHInput.Raycast(myCamera, ref hit, 10f) &&
				Vector2.Distance(mousePosition, Input.mousePosition) < 10f)
		{
			// Started by name so a new tap can stop the previous clip sequence before it reaches
			// its English clip.
			StopCoroutine("PlaySound");
			StartCoroutine("PlaySound");

			if (!hit.transform.name.StartsWith("t_"))
			{
				var view = gameObject.AddComponent<AlbumsView>();
				view.Init(gameRes, relationship[hit.transform.name], AlbumsHelper.Find(hit.transform.name), hit.transform.GetComponent<Renderer>().material.mainTexture);

				// Disabling stops Update, LateUpdate and OnGUI while the album view is open.
				enabled = false;
			}
		}
	}

	private IEnumerator PlaySound()
	{
		string name;
		if (hit.transform.name.StartsWith("t_"))
		{
			// Strips "t_" so prefixed objects play the same clips as their unprefixed names.
			name = hit.transform.name.Remove(0, 2);
		}
		else
		{
			name = hit.transform.name;
		}

		Relationship relation = relationship[name];

		//play chinese voice and then play english voice
		AudioClip clip = gameRes.GetObject<AudioClip>("sound/" + relation.chinese);
		SoundPlayer.Player.PlayOneShot(clip, false);
		// Waits for the Chinese clip's length so the English clip does not overlap it.
		yield return new WaitForSeconds(clip.length);

		clip = gameRes.GetObject<AudioClip>("sound/" + relation.english);
		SoundPlayer.Player.PlayOneShot(clip, false);
	}
	
	void OnGUI()
	{
		screen.Height = screen.IsPhone ? 960 : 1536;
		screen.Recalc();
		if (GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle)
			|| (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
		{
			SoundPlayer.Player.Click();
			FindObjectOfType<GameView>().enabled = true;
			Destroy(gameObject);
		}

		if (isOpenMusic && !loadingmusic)
		{
			// Cycles frames every 0.25 s; with four textures, Time.time 1.3 gives (int)5.2 % 4 =
			// 1.
			GUI.DrawTexture(screen.CanvasRect(screen.Width - 138, 10, 128, 128), sonicTexs[(int)(Time.time / 0.25f) % sonicTexs.Length]);
		}
		else
		{
			GUI.DrawTexture(screen.CanvasRect(screen.Width - 138, 10, 128, 128), sonicTexs[0]);
		}
		// The invisible toggle area (164×138) is larger than the 128×128 icon.
		if (GUI.Button(screen.CanvasRect(screen.Width - 164, 0, 164, 138), string.Empty, GUIStyle.none))
		{
			OpenMusic();
		}

		if (showTips)
		{
			GUI.color = myColor;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bottomTex);
			Vector2 meVector2 = myCamera.WorldToScreenPoint(meObj.transform.position);
			Vector2 fatherVector2 = myCamera.WorldToScreenPoint(fatherObj.transform.position);
			Vector2 motherVector2 = myCamera.WorldToScreenPoint(motherObj.transform.position);
			// On a 1536-tall canvas each tip is 300×Scale; on 960 it is 187.5×Scale.
			float w = screen.Scale * 300 * screen.Height / 1536;
			GUI.DrawTexture(new Rect(meVector2.x - w / 2, Screen.height - meVector2.y - w / 2, w, w), meTex);
			GUI.DrawTexture(new Rect(fatherVector2.x - w / 2, Screen.height - fatherVector2.y - w / 2, w, w), fatherTex);
			GUI.DrawTexture(new Rect(motherVector2.x - w / 2, Screen.height - motherVector2.y - w / 2, w, w), motherTex);
			tipsStyle.fontSize = screen.FontSizeNonScale(42);
			GUI.Label(screen.CanvasRectNonScale(screen.CanvasNormalWidth / 2f - 512 / 2, 1400, 512, 128),
				"为大家拍些照片吧，并把他们的头像设置在这里！\nFor everyone to take some photos of it, and put their avatar set here!",
				tipsStyle);
			// The alpha check starts the fade once; when it finishes, showTips becomes false.
			if (Event.current.type == EventType.MouseDown && myColor.a == 1)
			{
				EvaluateAnimation.StartEasing(EaseType.linear, 1, 0, 0.02f, myValue =>
				{
					myColor.a = myValue;
				}, () =>
				{
					showTips = false;
				});
			}
			GUI.color = Color.white;
		}
		if (GUI.Button(previousRect, string.Empty, previousStyle))
		{
			distance += 5;
		}
		if (GUI.Button(nextRect, string.Empty, nextStyle))
		{
			distance -= 5;
		}
		remoteControl.OnDraw(screen.Scale);
	}

	private void OpenMusic()
	{
		SoundPlayer.Player.Click();
		// Ignored while a load is running, so two IPlay coroutines cannot overlap.
		if (loadingmusic)
			return;

		isOpenMusic = !isOpenMusic;
		if (isOpenMusic)
		{
			ConfigHelper.FamilyAlbumMusicSwitch = "1";
			// Reuses the already decoded clip instead of fetching it again.
			if (musicClip)
			{
				SoundPlayer.Player.Play(musicClip, true);
			}
			else
			{
				var url = gameRes.GetObject<TextAsset>("music").text;
				StartCoroutine(IPlay(url));
			}
		}
		else
		{
			ConfigHelper.FamilyAlbumMusicSwitch = "0";
			// 关闭
			SoundPlayer.Player.Pause();
		}
	}
    
	private void LateUpdate()
	{
		if (Input.GetMouseButtonDown(0))
		{
			mouseWorldSpace = myCamera.ScreenToWorldPoint(Input.mousePosition);
		}

		if (Input.GetMouseButton(0))
		{
			// Adds the world-space x movement since the last frame, so the tree follows the finger
			// while dragging.
			distance += (myCamera.ScreenToWorldPoint(Input.mousePosition) - mouseWorldSpace).x;
			mouseWorldSpace = myCamera.ScreenToWorldPoint(Input.mousePosition);
		}

		if (Input.GetAxis("Mouse ScrollWheel") != 0)
		{
			distance += Input.GetAxis("Mouse ScrollWheel") * 10f;
		}

		if (remoteControl.CurrentId == 5)
		{
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				distance += Time.deltaTime * 10f;
			}

			if (Input.GetKey(KeyCode.RightArrow))
			{
				distance -= Time.deltaTime * 10f;
			}
		}

		distance = Mathf.Clamp(distance, -14, 21);
		// Moves a fraction deltaTime×5 of the remaining gap each frame; at 60 fps that is about
		// 8%.
		wodejiazu.transform.localPosition = Vector3.Lerp(wodejiazu.transform.localPosition, new Vector3(distance, 0, 0), Time.deltaTime * 5f);
	}

	void OnDestroy()
	{
		SoundPlayer.Player.Stop();
		DestroyImmediate(musicClip, true);
		// Unsubscribing stops the album event from calling into this destroyed component.
		AlbumsHelper.OnFrontCoverChanged -= UpdateFrontCover;
		textureLoader.DestroyTexture();

		HistoryReportHelper.Today.AddPuzzleGameHistory("FamilyAlbum", StarterHelper.Duration - responseTime);
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// Reports time so far and resets the baseline: start 100, pause 160 reports 60;
			// destroyed at 200 then reports 40.
			HistoryReportHelper.Today.AddPuzzleGameHistory("FamilyAlbum", StarterHelper.Duration - responseTime);
			responseTime = StarterHelper.Duration;
		}
	}
}
