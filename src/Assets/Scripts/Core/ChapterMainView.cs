/*
 * A paged chapter browser drawn with IMGUI. ChapterMainView draws the frame, title tab, page
 * numbers and arrow buttons, and hands the scrolling area to a PageScroller, which calls back
 * OnViewPage to draw, OnFinishSwitch when a page settles and OnClick on taps. ChapterSubView
 * objects for the current page and its neighbours each draw up to six thumbnails in a three-by-two
 * grid, offset by 1400 canvas units per page. Selecting a chapter plays a cartoon stream, opens
 * local resources, downloads an asset bundle with a light-bulb progress display, or opens a
 * purchase view when the chapter is locked. targetIndex ties a running load to its chapter and
 * returns to -1 when the load ends or is cancelled.
 */
using UnityEngine;
using System.Collections;
using com.SoltaTra.Model;
using System.Collections.Generic;
public class ChapterMainView
{
	/// <summary>
	/// Six chapters per page, matching the three columns and two rows laid out in
	/// ChapterSubView.Display.
	/// </summary>
	int numPerPage = 6;
	CHScreen screen;
	CHResources resources;
	
	ChapterType chapterType;
	Rect groupRect, frameRect;
	
	Texture frameTex;
	
	int currentPage;
	int pageCount;
	
	Texture[] dotTexture;
	Rect[] dotsRect;
	
	GUIStyle previousStyle;
	Rect previousRect;
	
	List<ChapterSubView> chapterSubViewList;
	
	GUIStyle nextStyle;
	Rect nextRect;

	GameObject bubbleController;
	MJAssetsManager assetManager;
	Texture lightBulbOff;
	Texture lightBulbOn;
	Rect lightBulbPositon;
	GUIStyle lightBulbStyle;
	/// <summary>
	/// Index into chapters of the chapter whose assets are loading, or -1 when none; AssetLoaded
	/// and EnterShowPageView read chapters at this index.
	/// </summary>
	int targetIndex = -1;
	
	PageScroller pageScroller;
	ChapterView behaviour;
	
	List<Chapter> chapters;
	Texture titleTex;
	Texture titleRightTex;
	
	Rect titleRect;
	Rect titleClickRect;
	GUIStyle pageNumStyle;
	GUIStyle pageNumSelectStyle;
	/// <summary>
	/// Page index of the first of at most five page numbers shown under the frame.
	/// </summary>
	int dotOffset;
	
	/// <summary>
	/// The chapter type should be one of the three handled cases, because chapters is read when
	/// pageCount is computed.
	/// </summary>
	public ChapterMainView(ChapterView _behaviour, ChapterType _chapterType, bool initSubView = false)
	{
		screen = new CHScreen();
		resources = new LocalResources ("Interface/Menu");

		pageNumStyle = new GUIStyle ();
		pageNumStyle.alignment = TextAnchor.UpperCenter;
		pageNumStyle.normal.textColor = Color.white;

		pageNumSelectStyle = new GUIStyle ();
		pageNumSelectStyle.alignment = TextAnchor.UpperCenter;
		pageNumSelectStyle.normal.textColor = new Color32(180,215,58,255);
		pageNumSelectStyle.fontStyle = FontStyle.Bold;

		chapterType = _chapterType;
		
		switch (chapterType)
		{
		case ChapterType.ObjectCard:
			chapters = ContentsHelper.ObjectCards;
			titleTex = resources.GetTexture("objectCard");
			titleRightTex = resources.GetTexture("objectCardRight");
			break;
		case ChapterType.WordCard:
			chapters = ContentsHelper.WordCards;
			titleTex = resources.GetTexture("wordCard");
			titleRightTex = resources.GetTexture("wordCardRight");
			break;
		case ChapterType.Cartoon:
			chapters = ContentsHelper.Cartoons;
			titleTex = resources.GetTexture("cartoon");
			titleRightTex = resources.GetTexture("cartoonRight");
			break;
		default:
			break;
		}
		
		assetManager = new MJAssetsManager ();
		assetManager.isDoneEvent += new IsDoneEventHandler (AssetLoaded);
		
		behaviour = _behaviour;
		
		lightBulbOff = resources.GetTexture("lightBulbOff");
		lightBulbOn = resources.GetTexture("lightBulbOn");

		lightBulbStyle = new GUIStyle ();
		lightBulbStyle.alignment = TextAnchor.UpperCenter;
		lightBulbStyle.normal.textColor = Color.yellow;
		lightBulbStyle.fontStyle = FontStyle.Bold;
		
		frameTex = resources.GetTexture("frame");
		
		previousStyle = new GUIStyle();
		previousStyle.normal.background = resources.GetTexture2D("previous");
		
		nextStyle = new GUIStyle();
		nextStyle.normal.background = resources.GetTexture2D("next");
		
		dotTexture =new Texture[2];
		dotTexture[0] = resources.GetTexture("dotNormal");
		dotTexture[1] = resources.GetTexture("dotSelect");

		// Ceiling division by integer truncation: 13 chapters give 12/6+1 = 3 pages, 12 give
		// 11/6+1 = 2, and an empty list gives 0+1 = 1.
		pageCount = (chapters.Count-1) / numPerPage + 1;
        dotsRect = new Rect[pageCount > 5?5:pageCount];

		pageScroller = new PageScroller(ORIENTATION.HORIZONTAL, pageCount);
		pageScroller.OnViewPage += new System.Action(OnViewPage);
		pageScroller.OnFinishSwitch += new System.Action<int>(OnFinishSwitch);
		pageScroller.OnClick += new System.Action(OnClick);
		
		// When false, the sub views are created later by CheckInit; OnClick and InitChapterSubView
		// need the list to exist.
		if (initSubView)
		{
			chapterSubViewList = new List<ChapterSubView>(3);
			InitChapterSubView();
		}
	}
	
	public void OnDraw(Rect position)
	{
		// Recomputed every frame so the design rects below follow the current screen size.
		screen.Recalc();
		
		GUI.BeginGroup(position);
		
		groupRect = screen.DesignRect(324, 310, 1400, 930);
		
		frameRect = screen.DesignRect(293, 278, 1462, 1000);
		nextRect = screen.DesignRect(1768, 700, 128, 128);
		previousRect = screen.DesignRect(152, 700, 128, 128);
		
		GUI.DrawTexture(frameRect, frameTex);
		
		// The hit area is the one stored on the previous frame, because titleClickRect is set only
		// further down.
		if(GUI.Button(titleClickRect, string.Empty, GUIStyle.none))
        {
            behaviour.SwitchCardsView((int)chapterType);
		}
		
		pageScroller.OnDraw(groupRect);
		
		// Once the group has been moved left by more than the content width, the title tab is
		// drawn at the right edge with the alternate texture.
		if (position.x < - groupRect.width)
		{
			titleClickRect = screen.DesignRect(1615, 297, 128, 960);
			titleRect = screen.DesignRect(1615, 297, 128, 256);
			GUI.DrawTexture(titleRect, titleRightTex);
		}
		else
		{
			titleClickRect = screen.DesignRect(300, 297, 128, 960);
			titleRect = screen.DesignRect(300, 297, 128, 256);
			GUI.DrawTexture(titleRect, titleTex);
		}

		pageNumStyle.fontSize = screen.FontSizeNonScale (40);
		pageNumSelectStyle.fontSize = screen.FontSizeNonScale (40);

		// A leading ellipsis shows that earlier pages are hidden.
		if (dotOffset > 0)
        {
			GUI.Label(screen.DesignRect(211.5f + (1625 - 80 * dotsRect.Length) / 2f - 50 + 32, 1165, 64, 64),"…", pageNumStyle);
		}
		
		// The row of n slots is centred by (1625 - 80n)/2; with five slots the first number sits
		// at 211.5 + 612.5 + 32 = 856. Each slot shows a 1-based page number and, 30 units lower,
		// a dot; dotsRect ends up holding the dot position.
		for (int i =0;i< dotsRect.Length; i++)
		{
            dotsRect[i] = screen.DesignRect(211.5f + (1625-80*dotsRect.Length) / 2f + i*80 + 32, 1165, 64, 64);
			GUI.Label(dotsRect[i], (dotOffset + i + 1).ToString(), (dotOffset + i == currentPage?pageNumSelectStyle:pageNumStyle));

            dotsRect[i] = screen.DesignRect(211.5f + (1625 - 80 * dotsRect.Length) / 2f + i * 80 + 32, 1195, 64, 64);
			GUI.DrawTexture(dotsRect[i], (dotOffset + i == currentPage?dotTexture[1]:dotTexture[0]));
		}

		if (dotOffset + 5 < pageCount)
		{
			GUI.Label(screen.DesignRect(211.5f +  (1625 - 80 * dotsRect.Length)/2f + 5*80, 1165, 64, 64),"…", pageNumStyle);
		}

		// The arrows respond only while the view is not displaced.
		if (position.x == 0 && GUI.Button (previousRect, string.Empty, previousStyle))
		{
			SwicthPage(false);
		}
		
		if (position.x == 0 && GUI.Button (nextRect, string.Empty, nextStyle))
		{
			SwicthPage(true);
		}
		
		GUI.EndGroup ();
	}
	
	public void CheckInit()
	{
		if (chapterSubViewList == null)
        {
			chapterSubViewList = new List<ChapterSubView>(3);
			InitChapterSubView();
		}
	}
	
	/// <summary>
	/// The slot index j is passed on, and SelectChapter adds the current page offset to it. break
	/// leaves only the inner loop, so the other sub views are still tested.
	/// </summary>
	void OnClick()
	{
		for (int i=0;i<chapterSubViewList.Count;i++)
		{
			for (int j=0;j<chapterSubViewList[i].ChapterRects.Length;j++)
			{
				if (chapterSubViewList[i].ChapterRects[j].Contains(Event.current.mousePosition))
				{
					SelectChapter(j);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// The page change itself is reported later through OnFinishSwitch once the scroller's motion
	/// ends.
	/// </summary>
	public void SwicthPage(bool next)
	{
		SoundPlayer.Player.Click ();
		pageScroller.AutoMotion(next);
	}
	
	/// <summary>
	/// With 13 chapters on page 1, the next page is the last, so this returns 13 - 2*6 = 1; on the
	/// last page it returns 0.
	/// </summary>
	public int NextPageCount()
	{
		if (currentPage + 1 == pageCount - 1)
		{
			return chapters.Count - (currentPage+1) * numPerPage;
		}
		else if (currentPage == pageCount - 1)
		{
			return 0;
		}
		
		return numPerPage;
	}
	
	/// <summary>
	/// With 13 chapters on page 2, this returns 13 - 12 = 1.
	/// </summary>
	public int CurrentPageCount()
	{
		if (chapters.Count - currentPage * numPerPage >= numPerPage)
		{
			return numPerPage;
		}
		
		return chapters.Count - currentPage * numPerPage;
	}
	
	public void SelectChapter(int index)
	{
		SoundPlayer.Player.Click();

		Chapter chapter = chapters[currentPage*numPerPage + index];
		
		if (!chapter.Locked)
        {
			if (chapterType == ChapterType.Cartoon)
            {
				// The movie plays only when the query result contains a "url" entry.
				APIQueryHelper.QueryRealUrl(chapter.Path, delegate(Dictionary<string, string> result) {
				    if (result != null && result.ContainsKey("url"))
                    {
				        MoviePlayer.PlayMovie(result["url"], 2);
				    }
				});
			}else
            {
				GetChapterRes(chapter);
			}
		}else
        {
            // Before the purchase view opens, any pending download is cancelled so that no load
            // stays tied to a chapter.
            if (targetIndex >= 0)
            {
                chapters[targetIndex].Loading = false;
                assetManager.DisposeAssets();
                targetIndex = -1;
            }
            
            chapter.Selected = true;

            behaviour.gameObject.AddComponent<PurchaseChapterView>();
		}
	}
	
	/// <summary>
	/// With 12 pages and page 11 reached, dotOffset becomes 10, which is then pulled back by 3 to 7
	/// so that the labels read 8 to 12.
	/// </summary>
	void OnFinishSwitch(int index)
	{
		if (currentPage == index)
		{
			return;
		}
		
		currentPage = index;
		
		if (pageCount > 5)
		{
			dotOffset = currentPage / 5 * 5;

			if (dotOffset + 5 > pageCount)
			{
				dotOffset -= dotOffset + 5 - pageCount;
			}
		}

		InitChapterSubView();

	}
	
	/// <summary>
	/// Keeps sub views for the pages from currentPage-1 to currentPage+1. Find returns one sub view
	/// that falls outside this window, which is enough after a move of one page.
	/// </summary>
	void InitChapterSubView()
	{
		List<int> pages = new List<int>{currentPage-1,currentPage,currentPage+1};
		
		ChapterSubView destroySubView = chapterSubViewList.Find(delegate(ChapterSubView m) {
			return !pages.Contains(m.PageIndex);
		});
		
		if(destroySubView != null)
		{
			destroySubView.Destroy();
			chapterSubViewList.Remove(destroySubView);
		}
		
		for (int i=0;i< pages.Count;i++)
		{
			int pageIndex = pages[i];
            if (pageIndex >= 0 && pageIndex < pageCount && chapterSubViewList.FindIndex(delegate(ChapterSubView m)
            {
                return m.PageIndex == pageIndex;
            })== -1)
            {
				// The last page takes chapters.Count % numPerPage items: 13 chapters give 1 on
				// page 2. When the count is a multiple of six, the first branch supplies a full
				// page instead.
				chapterSubViewList.Add(new ChapterSubView(chapters.GetRange (pageIndex*numPerPage, chapters.Count>= (pageIndex + 1)*numPerPage?numPerPage:chapters.Count % numPerPage), screen, pageIndex));
			}
		}

		// Sorted by page index so the sub views are drawn and hit-tested in page order.
		chapterSubViewList.Sort(delegate(ChapterSubView x, ChapterSubView y) {
			if(x.PageIndex > y.PageIndex)
			{
				return 1;
			}else if (x.PageIndex < y.PageIndex)
			{
				return -1;
			}
			
			return 0;
		});
	}
	
	void OnViewPage()
	{
		if (chapterSubViewList != null)
		{
			for (int i=0;i<chapterSubViewList.Count;i++)
			{
				chapterSubViewList[i].Display ();
			}
		}
		
		// The fill height starts at 0.275 and rises by half the progress: 0.5 gives 0.525. Past
		// 0.75 it jumps to 1, so 0.96 gives 0.755, which becomes a full bulb. The lit texture is
		// cropped from the bottom.
		if (assetManager.Progress != -1)
		{
			GUI.DrawTexture(lightBulbPositon, lightBulbOff);
			float height = 0.275f + assetManager.Progress * 0.5f;
			height = height > 0.75f ? 1 : height;
			GUI.DrawTextureWithTexCoords(new Rect(lightBulbPositon.x, lightBulbPositon.yMax - lightBulbPositon.height * height, lightBulbPositon.width, lightBulbPositon.height * height), lightBulbOn, new Rect(0,0,1,height));
			lightBulbStyle.fontSize = screen.FontSize(42);
			GUI.Label (new Rect(lightBulbPositon.x, lightBulbPositon.y - lightBulbPositon.height*0.2f, lightBulbPositon.width , lightBulbPositon.height*0.2f), (assetManager.Progress*100).ToString("f0"), lightBulbStyle);
		}
	}
	
	/// <summary>
	/// Tapping the chapter that is already loading shows a tip and opens a two-second window, and a
	/// second tap within it cancels the download. Tapping another chapter drops the current load
	/// and starts the new one.
	/// </summary>
	void GetChapterRes(Chapter chapter)
	{
		int index = chapters.IndexOf(chapter);
		
		if (targetIndex >= 0)
		{
            chapters[targetIndex].Loading = false;

            if (targetIndex == index)
            {
				if (!applyCancel)
                {
					SDKEvents.InfoTipsHandle("再点击一次取消下载！" + "\n" + "Click again to cancel the download!");
					chapter.Loading = true;
					applyCancel = true;
					behaviour.StartCoroutine(DelayedCancel());
				}else
                {
					assetManager.DisposeAssets();
					targetIndex = -1;
				}
                
                return;
            }
            else
            {
				targetIndex = -1;
			}
		}
		
		assetManager.DisposeAssets();
		targetIndex = index;

		// A path containing "://" is downloaded, and any other path is loaded locally.
		if (chapter.Path.Contains("://"))
        {
            chapter.Loading = true;
			behaviour.StartCoroutine(assetManager.DownLoadAsset(chapter.Path, true, true));
			int line = targetIndex%numPerPage;
			// The bulb is centred over the thumbnail slot: slot 4 is column 1, row 1, giving x =
			// 195 + 430 + 1400*page and y = 550.
			lightBulbPositon = screen.CanvasRectNonScale(195 + 430*(line%3) + 1400 * currentPage, 130 + 420*(line/3), 150, 150);
		}else
        {
			EnterShowPageView(new LocalResources(chapter.Path));
		}
	}
	
	/// <summary>
	/// True while a second tap would cancel the current download; DelayedCancel clears it after two
	/// seconds.
	/// </summary>
	bool applyCancel = false;
	
	IEnumerator DelayedCancel()
	{
		yield return new WaitForSeconds(2);
		applyCancel = false;
	}
	
	/// <summary>
	/// On success the chapter is marked cached and its id recorded before the page view opens; on
	/// failure the load state is cleared.
	/// </summary>
	void AssetLoaded(IsDoneEventArgs e)
	{
		if (e.assetBundle != null)
		{
			chapters[targetIndex].Cache = true;
			ContentsHelper.UpdateChapterIds(chapters[targetIndex].Id);
            EnterShowPageView(new WebResources(e.assetBundle));
		}
		else
		{
			chapters[targetIndex].Loading = false;
			targetIndex = -1;
		}
	}
	
	void EnterShowPageView(CHResources chapterRes)
	{
	    // The page view is added only once, since the behaviour is disabled right after.
	    if (behaviour.enabled)
	    {
            ShowPageView showPageView = behaviour.gameObject.AddComponent<ShowPageView>();
			showPageView.InitChapterInfo(chapters[targetIndex].Id, chapterRes, chapterType);
            behaviour.enabled = false;
	    }

		// Clicks holds ids separated by underscores. Wrapping both sides with underscores avoids
		// partial matches: with "_12_3", id 3 matches "_3_", but id 1 finds no "_1_".
		if (!(ConfigHelper.Clicks + "_").Contains("_" + chapters[targetIndex].Id + "_"))
		{
			ConfigHelper.Clicks += "_" + chapters[targetIndex].Id;
		}

		chapters[targetIndex].Loading = false;
		targetIndex = -1;
	}

	public void DisposeAssets()
	{
		assetManager.DisposeAssets();
	}
}

/// <summary>
/// Draws one page of chapter thumbnails and keeps their screen rects for hit-testing.
/// </summary>
public class ChapterSubView
{
	CHScreen screen;
	List<Chapter> chapters;
	Texture[] chapterTexs;
	Rect[] chapterRects;
	Texture lockTex;
	Color colorAlpha = new Color(1,1,1,0.5f);
	TextureLoader textureLoader;
	int pageIndex;
	
	public ChapterSubView(List<Chapter> chapters, CHScreen screen, int pageIndex)
	{
		this.chapters = chapters;
		this.screen = screen;
		this.pageIndex = pageIndex;
		lockTex = new LocalResources("Interface/Menu").GetTexture("lock");
		
		chapterTexs = new Texture[chapters.Count];
		chapterRects = new Rect[chapters.Count];
		textureLoader = new TextureLoader(); 
		for (int i=0;i<chapters.Count;i++)
		{
			// A remote thumbnail is requested through the TextureLoader, and its callback replaces
			// the slot when the texture arrives. The copy of i keeps the slot each callback writes
			// to.
			if (chapters[i].Thumb.Contains("://"))
            {
				int index = i;
                chapterTexs[i] = textureLoader[chapters[i].Thumb, delegate(Texture2D t) { 
					chapterTexs[index] = t; 
				}, Priority.Normal];
			}else
            {	
				chapterTexs[i] = Resources.Load<Texture>(chapters[i].Thumb);
			}
		}
	}

	public Rect[] ChapterRects
	{
		get
		{
			return chapterRects;
		}
	}
	
	public  int PageIndex
	{
		get
		{
			return pageIndex;
		}
	}
	
	public void Display()
	{
		for (int i =0;i<chapters.Count;i++)
		{
			// The rects are recomputed on every draw, and ChapterMainView.OnClick reads these
			// values.
			chapterRects[i] = screen.CanvasRectNonScale(pageIndex * 1400 + 70 + 430 * (i % 3) , 50 + 420 * (i / 3), 400, 400);
			// Chapters that are loading or not cached are drawn at half alpha.
			if(chapters[i].Loading  || !chapters[i].Cache)
			{
                GUI.color = colorAlpha;
                GUI.DrawTexture(chapterRects[i], chapterTexs[i]);
				GUI.color = Color.white;
			}else
			{
				GUI.DrawTexture(chapterRects[i], chapterTexs[i]);
			}
			
			if (chapters[i].Locked && chapterTexs[i].width > 1)
			{
				GUI.DrawTexture(screen.CanvasRectNonScale(206 + 430*(i%3) + 1400 * pageIndex, 130 + 420*(i/3), 128, 128), lockTex);
			}
		}
	}

	/// <summary>
	/// Called when the page leaves the three-page window kept by ChapterMainView.
	/// </summary>
	public void Destroy()
	{
		textureLoader.DestroyTexture();
	}
}
