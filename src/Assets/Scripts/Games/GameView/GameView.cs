/*
 * Shows a chapter's games two per page in a horizontal PageScroller and opens the chosen one.
 * InitGameInfo must be called before Start, which sizes the pages from the game list. Mouse
 * clicks, on-screen buttons and TV remote hotspots all lead to GetGameRes. Locked games open a
 * purchase view, local ones open at once, and remote ones download through assetManager with a
 * filling bulb until AssetLoaded enters the game. targetIndex marks the single pending download,
 * -1 when there is none.
 */
using UnityEngine;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class GameView : MonoBehaviour {

	private GameObject bubbleController;
	CHScreen screen;
	CHResources resources;
	
	int numPerPage = 2;
	GUIStyle musicStyle;
	Rect groupRect;
	int currentPage = 0;
	int pageCount;
	GUIStyle previousStyle;
	Rect previousRect;
	GUIStyle nextStyle;
	Rect nextRect;
	
	PageScroller pageScroller;
	
	List<GameSubView> gameSubViewList;
	CHResources chapterRes;
	int chapterId;
	
	GUIStyle returnStyle;
	Rect returnRect;
	
	private MJAssetsManager assetManager;
	
	Texture lightBulbOff;
	Texture lightBulbOn;
	Rect lightBulbPositon;
	GUIStyle lightBulbStyle;
	
	int targetIndex = -1;
	MonoBehaviour previousView;
	List<com.SoltaTra.Model.Game> games;
	
	private TVRemoteControl remoteControl;
	
	private void Awake() {
		assetManager = new MJAssetsManager();
		assetManager.isDoneEvent += new IsDoneEventHandler(this.AssetLoaded);
		
		screen = new CHScreen();
		CalcScreen();
		resources = new LocalResources("Interface/Menu");
		
		// In the remote grid, the top row is the return button (id 1) in both cells, and the
		// bottom row holds the two game slots (ids 5 and 6) at page-0 positions.
		Hotspot[,] gameViewHotspots = new Hotspot[2, 2] { {new Hotspot(1, this.returnRect, true),new Hotspot(1, this.returnRect, true) } , {new Hotspot(5, screen.CanvasRectNonScale(0+(screen.CanvasNormalWidth-2048)/2+282,386, 700, 700), true),  new Hotspot(6, screen.CanvasRectNonScale(0+(screen.CanvasNormalWidth-2048)/2+282+783,386, 700, 700), true)}};
		this.remoteControl = new TVRemoteControl(gameViewHotspots, 1, 0);
		this.remoteControl.OnSelect += new System.Action<int>(this.RemoteControl_OnSelect);
	}

	void RemoteControl_OnSelect (int Id) {
		switch (Id) {
		case 1:	//返回按钮
			SoundPlayer.Player.Click();
			previousView.enabled = true;
			Destroy(this);
			break;
		case 2://音乐
			SoundPlayer.Player.Click();
			GameObject instance = UnityEngine.Object.Instantiate(new LocalResources("MusicPlayer").GetObject<GameObject>("MusicPlayer")) as GameObject;
			instance.GetComponent<MusicPlayerView>().PreviousView = this;
			this.enabled = false;
			break;
		case 3://上翻页
			SoundPlayer.Player.Click();
			pageScroller.AutoMotion(false);
			break;
		case 4://下翻页
			SoundPlayer.Player.Click();
			pageScroller.AutoMotion(true);
			break;
		// Slot ids map to the current page's entries. Id 6 checks that a second game exists, since
		// the last page may hold only one.
		case 5://游戏1
			GetGameRes(games[currentPage * this.numPerPage]);
			break;
		case 6://游戏2
			if(currentPage * this.numPerPage + 1 < games.Count) {
				GetGameRes(games[currentPage * this.numPerPage + 1]);
			}
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Init this instance.
	/// </summary>
	void Start () {
		lightBulbOff = resources.GetTexture("lightBulbOff");
		lightBulbOn = resources.GetTexture("lightBulbOn");
		lightBulbStyle = new GUIStyle();
		lightBulbStyle.alignment = TextAnchor.UpperCenter;
		lightBulbStyle.normal.textColor = new Color32(0, 176, 241, 255);
		lightBulbStyle.fontStyle = FontStyle.Bold;
		
		// Ceiling division: 5 games give 3 pages.
		pageCount =(games.Count-1)/numPerPage+1;
		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
		previousStyle = new GUIStyle();
		previousStyle.normal.background = resources.GetTexture2D("previous");
		nextStyle = new GUIStyle();
		nextStyle.normal.background = resources.GetTexture2D("next");
		musicStyle = new GUIStyle();
		musicStyle.normal.background = resources.GetTexture2D("music");
		pageScroller = new PageScroller(ORIENTATION.HORIZONTAL, pageCount);
		pageScroller.OnViewPage += new System.Action(this.OnViewPage);
		pageScroller.OnFinishSwitch += new System.Action<int>(this.OnFinishSwitch);
		pageScroller.OnClick += OnClick;
		
		gameSubViewList = new List<GameSubView>(3);	
		InitGameSubView();
		Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// Init the game info.
	/// </summary>
	/// <param name="_chapterId">_chapter identifier.</param>
	/// <param name="_chapterRes">_chapter res.</param>
	/// <param name="_previousView">_previous view.</param>
	/// <param name="_games">_games.</param>
	public void InitGameInfo(int _chapterId, CHResources _chapterRes, MonoBehaviour _previousView, List<com.SoltaTra.Model.Game> _games) {
		chapterRes = _chapterRes;
		this.previousView = _previousView;
		games =  _games;
		chapterId = _chapterId;
	}

	/// <summary>
	/// Init the game sub view.
	/// </summary>
	private void InitGameSubView() {

		//删除不符合的
		List<int> pages = new List<int>() {currentPage-1, currentPage, currentPage+1};
		// Only the current page and its neighbours are kept. Find returns the first stale subview,
		// so each call removes at most one.
		GameSubView gsv = gameSubViewList.Find(m=>!pages.Contains(m.PageIndex));
		if(gsv != null) {
			gsv.Destroy();
			gameSubViewList.Remove(gsv);
		}
		//添加不存在的
		for(int i= 0; i<pages.Count; i++){
			int pageIndex = pages[i];
			if(pageIndex>=0 && pageIndex < pageCount  && gameSubViewList.FindIndex(m=>m.PageIndex==pageIndex)==-1) {
				// A full page takes numPerPage games and the last one takes the remainder.
				// Example: 5 games, page 2 gives GetRange(4, 1).
				gameSubViewList.Add(new GameSubView(games.GetRange(pageIndex*numPerPage, games.Count>=(pageIndex+1)*numPerPage?numPerPage:games.Count%numPerPage),
					 screen, pageIndex));
			}
		}
		//排序
		gameSubViewList.Sort(delegate(GameSubView x, GameSubView y) {
			if(x.PageIndex > y.PageIndex) {
				return 1;
			}else if(x.PageIndex < y.PageIndex) {
				return -1;
			}else {
				return 0;
			}
		});
	}

	private void OnClick(){	
		
		for(int i = 0; i < gameSubViewList.Count; i++){
			for(int j = 0; j<gameSubViewList[i].GameRects.Length; j++){
				if(gameSubViewList[i].GameRects[j].Contains(Event.current.mousePosition)){
					SoundPlayer.Player.Click();
					
					// The entry comes from the current page and the hit column j.
					com.SoltaTra.Model.Game game = games[currentPage*numPerPage+j];
					if(!game.Locked) {	
						GetGameRes(game);
					}else {
						if(targetIndex >= 0) {
							games[targetIndex].Loading = false;
							assetManager.DisposeAssets();						
							targetIndex = -1;			
						}
						gameObject.AddComponent<PurchaseGameView>().Game = game;
					}	
					break;
				}
			}
		}
	}
	private void GetGameRes(com.SoltaTra.Model.Game game) {
		if(game.Locked) {	//the remote reaches locked games too: they open their purchase, as a click does
			if(targetIndex >= 0) {
				games[targetIndex].Loading = false;
				assetManager.DisposeAssets();
				targetIndex = -1;
			}
			gameObject.AddComponent<PurchaseGameView>().Game = game;
			return;
		}
		// A module this build does not list reports an upgrade error and stops.
		if(!ConfigHelper.Games.Contains(game.Module)){
			SDKEvents.ErrorHandle(-1, "该游戏需在新版本软件上运行,请升级软件！\nThe game needs to run on the new version of the software, upgrade the software!");
			return;
		}	
		int i = games.IndexOf(game);
		// Choosing the pending game again cancels its download. Choosing another game abandons the
		// first one.
		if(targetIndex >= 0) {
			games[targetIndex].Loading = false;
			if(targetIndex==i) {
				assetManager.DisposeAssets();
				targetIndex = -1;
				return;
			}else {
				targetIndex = -1;			
			}	
		}
		assetManager.DisposeAssets();
		targetIndex = i;
		// A path containing "://" is downloaded, and anything else loads locally.
		if(game.Path.Contains("://")) {
			game.Loading = true;
			StartCoroutine(assetManager.DownLoadAsset(game.Path, true, true));
			//bulb
			int j = targetIndex%numPerPage;
			lightBulbPositon = screen.CanvasRectNonScale(0+(screen.CanvasNormalWidth-2048)/2+282+256+ 783*(j%2) + screen.CanvasNormalWidth*currentPage, 661,
				150, 150);
		}else {
			this.EnterGamePageView(new LocalResources(game.Path));
		}
	}
	/// <summary>
	/// On success the game is marked cached and its id recorded before entering. On failure the
	/// pending state is cleared.
	/// </summary>
	private void AssetLoaded(IsDoneEventArgs e){
		if(e.assetBundle != null){
			games[targetIndex].Cache = true;
			ContentsHelper.UpdateGameIds(games[targetIndex].Id);
			this.EnterGamePageView(new WebResources(e.assetBundle));
		}else {
			games[targetIndex].Loading = false;
			targetIndex = -1;
		}
	}
	private void EnterGamePageView(CHResources gameRes){
		// Clicks is an underscore-separated id list. Searching "_id_" in the list plus a trailing
		// "_" matches whole ids only, so id 1 is not found in "_3_12_" and "_1" is appended.
		if(!(ConfigHelper.Clicks+"_").Contains("_"+games[targetIndex].Id+"_")) {
			ConfigHelper.Clicks = ConfigHelper.Clicks + "_"+games[targetIndex].Id;
		}
		games[targetIndex].Loading = false;
		//进入游戏
		string gameModule = games[targetIndex].Module;
		// The module name serves as both the prefab name and the component type name.
		targetIndex = -1;
		GameObject gameInstance = UnityEngine.Object.Instantiate(new LocalResources("Games").GetObject<GameObject>(gameModule)) as GameObject;
		(gameInstance.GetComponent(gameModule) as IGame).InitChapterInfo(chapterId, chapterRes, gameRes);
		enabled = false;
	}
	private void OnFinishSwitch(int index){
		if(currentPage==index) {
			return;
		}
		currentPage = index;
		InitGameSubView();
	}

	private void OnViewPage(){	
		for(int i = 0; i < gameSubViewList.Count; i++){
			gameSubViewList[i].Display();
		}
		//代表游戏加载
		if(assetManager.Progress!=-1){
			GUI.DrawTexture(lightBulbPositon, lightBulbOff);
			// The lit share runs from 0.275 to 0.775 of the bulb and jumps to full once it passes
			// 0.75. Example: Progress 0.4 lights 0.475 from the bottom.
			float percent = 0.275f + assetManager.Progress*0.5f;		
			percent = percent>0.75?1:percent;
			GUI.DrawTextureWithTexCoords(new Rect(lightBulbPositon.x, lightBulbPositon.yMax-lightBulbPositon.height*percent, 
				lightBulbPositon.width, lightBulbPositon.height*percent), lightBulbOn, new Rect(0, 0, 1, percent));
			this.lightBulbStyle.fontSize = screen.FontSize(40);
			GUI.Label(new Rect(lightBulbPositon.x, lightBulbPositon.y-lightBulbPositon.height*0.2f, 
				lightBulbPositon.width, lightBulbPositon.height*0.2f), (this.assetManager.Progress*100).ToString("f0"), this.lightBulbStyle);
			
		}	
	}
	
	private void CalcScreen () {
		UnityEngine.GUI.depth = 10;
		screen.Recalc();
		// The canvas height is fixed before any rect is computed from it.
		screen.Height = screen.IsPhone?960:1536;
		groupRect = screen.CanvasRectNonScale(0, 0, screen.CanvasNormalWidth, screen.CanvasNormalHeight);
	
		//前一页,后一页
		nextRect = screen.DesignRect(1848, 700, 128, 128);
		previousRect = screen.DesignRect(72, 700, 128, 128);
	
		returnRect= screen.CanvasRect(0, 0, 218, 168);
	}
	void OnGUI() {
		GUI.skin.font = StarterHelper.Font;
		CalcScreen();
		// Escape does the same as the return button: it re-enables the previous view and removes
		// this component.
		if(GUI.Button(returnRect, string.Empty, returnStyle) 
			|| (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape)){
			SoundPlayer.Player.Click();
			previousView.enabled = true;
			Destroy(this);
		}
		
		if(GUI.Button(screen.CanvasRect(screen.Width-148, 12, 128, 128), string.Empty, musicStyle)) {
			RemoteControl_OnSelect(2);
		}
		pageScroller.OnDraw(groupRect);
	
		if(pageCount >=2) {
			if(GUI.Button(previousRect, string.Empty, previousStyle)){
				SoundPlayer.Player.Click();
				pageScroller.AutoMotion(false);
			}
			if(GUI.Button(nextRect, string.Empty, nextStyle)){
				SoundPlayer.Player.Click();
				pageScroller.AutoMotion(true);
			}
		}
		
		this.remoteControl.OnDraw(screen.Scale);
	}

	/// <summary>
	/// The bubble controller lives only while this view is enabled.
	/// </summary>
	void OnDisable() {
		Destroy(bubbleController);
	}
	void OnDestroy() {
		gameSubViewList.ForEach(m => m.Destroy());
	}
	void OnEnable() {
		// Runs again when a game or the music player hands control back, so any loaded bundle is
		// disposed then.
		assetManager.DisposeAssets();
		bubbleController = new GameObject("BubbleController", typeof(BubbleFishController));
		bubbleController.GetComponent<BubbleFishController>().Mode(true);
	}
}
