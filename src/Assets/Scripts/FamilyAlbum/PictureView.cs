/*
 * Shows an album's photos as horizontally swiped pages under a header bar with a back button, a
 * caption and a front-cover avatar button. Init has to run before Start and OnGUI, because it
 * builds the screen, the loaders, the PageScroller and the cover subscription they all use. The
 * scroller calls OnViewPage to draw the cached PictureModels and OnFinishSwitch when a swipe
 * settles. OnFinishSwitch moves currentPage and lets LoadTexture refresh the cache around the new
 * page. OnDestroy releases the cached pictures and the cover loader and unsubscribes from
 * AlbumsHelper.
 */
using UnityEngine;
using System.Collections.Generic;
using com.SoltaTra.Model;
using LitJson;

public class PictureView : MonoBehaviour
{
	PageScroller pageScroller;
	
	CHScreen screen;
	GUIStyle returnStyle;
	CHResources gameRes;
	Texture grayTex;
	Texture blackTex;
	
	Album album;
	string relationTips;
	int currentPage;
	int pageCount;
	/// <summary>
	/// Cache of loaded pages, kept sorted by PageIndex by LoadTexture.
	/// </summary>
	List<PictureModel> pictures;
	Color color;
	GUIStyle tipsStyle;
	
	Texture avatarStyle;
	Texture avatarTex;
	Texture avatarTips;
	
	/// <summary>
	/// Set only when the album has no front cover and the tip texture loaded; the first mouse-down
	/// in OnGUI clears it.
	/// </summary>
	bool showTips;
	
	/// <summary>
	/// Loads only the front-cover thumbnail; each PictureModel owns a separate loader for its page.
	/// </summary>
	TextureLoader textureLoader;
	
	public void Init (CHResources _gameRes, Album _album, int _pageIndex, string _relationTips)
	{
		gameRes = _gameRes;
		returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
		
		grayTex = gameRes.GetTexture("gray");
		blackTex = gameRes.GetTexture("black");
		avatarTips = gameRes.GetTexture2D("Tips/avatar");
		
		relationTips = _relationTips;
		
		screen = new CHScreen();
		album = _album;
		currentPage = _pageIndex;
		pageCount = album.photos.Count;
		pictures = new List<PictureModel>();
		
		avatarStyle = gameRes.GetTexture("avatar");
		textureLoader = new TextureLoader();
		
		// The call right after the subscription shows the current cover at once; OnDestroy removes
		// the handler so the static event stops calling into a destroyed view.
		AlbumsHelper.OnFrontCoverChanged += UpdateFrontCover;
		UpdateFrontCover(album);
		
		if(string.IsNullOrEmpty(album.frontCover) && avatarTips)
		{
			showTips = true;
		}
		
		pageScroller = new PageScroller(ORIENTATION.HORIZONTAL, pageCount);
		pageScroller.OnViewPage += OnViewPage;
		pageScroller.OnFinishSwitch += OnFinishSwitch;
		LoadTexture();
	}
	
	void UpdateFrontCover (Album album)
	{
		if(!string.IsNullOrEmpty(album.frontCover))
		{
			// Thumbnail path: persistent data path + MD5 of the album name + "/" + cover name +
			// "_thumb".
			string path = string.Format("{0}{1}/{2}_thumb", CHPath.PersistentDataFilePath, Md5Hash.GetMd5Hash(album.name), album.frontCover);
			
			// If the thumbnail file is missing, avatarTex keeps whatever it held before.
			if(IOHandle.Exists(path))
			{
				// The indexer's return value is stored now, and the callback overwrites avatarTex
				// again once the loader delivers the texture.
				avatarTex = textureLoader["file://" + path, t => {avatarTex = t;}, Priority.Normal];
			}
		}
		else
		{
			avatarTex = null;
		}
	}
	
	/// <summary>
	/// Waits one frame before moving the scroller to the start page, then fades the gray backdrop's
	/// alpha from 0 to 1.
	/// </summary>
	System.Collections.IEnumerator Start ()
	{
		tipsStyle = new GUIStyle();
		tipsStyle.normal.textColor = Color.white;
		
		color = new Color(1, 1, 1, 0);
		yield return null;
		pageScroller.MotionTo(currentPage);
		EvaluateAnimation.StartEasing(EaseType.easeOutQuint, 0, 1, 0.04f, myValue => color.a = myValue, null);
	}
	
	void LoadTexture ()
	{
		// Window of the current page and its two neighbours; on page 0 the -1 entry is dropped by
		// the range check below.
		List<int> pages = new List<int>{currentPage - 1, currentPage, currentPage + 1};
		// Only the first cached picture outside the window is destroyed per call, which covers a
		// one-page swipe where exactly one page leaves.
		var first = pictures.Find(m => !pages.Contains(m.PageIndex));
		
		if(first != null)
		{
			first.Destroy();
			pictures.Remove(first);
		}
		
		string path = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash(album.name);
		for(int i=0; i<pages.Count; i++)
		{
			int pageIndex = pages[i];
			// Skips indices outside the album and pages that are already cached, so no page is
			// loaded twice.
			if(pageIndex >= 0 && pageIndex < pageCount && pictures.FindIndex(m => m.PageIndex == pageIndex) == -1)
			{
				pictures.Add(new PictureModel(string.Format("file://{0}/{1}", path, album.photos[pageIndex]), pageIndex));
			}
		}
		// Ascending by page index.
		pictures.Sort((x, y) => {
			if(x.PageIndex > y.PageIndex) return 1;
			else if(x.PageIndex < y.PageIndex) return -1;
			else return 0;
		});
	}
	
	/// <summary>
	/// Each picture is shifted right by its page index times the canvas width, so page 2 starts two
	/// canvas widths from the left.
	/// </summary>
	void OnViewPage ()
	{
		for(int i=0; i<pictures.Count; i++)
		{
			PictureModel m = pictures[i];
			GUI.DrawTexture(CalculateSize(m.Texture, m.PageIndex * screen.CanvasNormalWidth), m.Texture);
		}
	}
	
	void OnFinishSwitch (int index)
	{
		// A swipe that settles back on the same page needs no reload.
		if(currentPage == index)
		{
			return;
		}
		currentPage = index;
		LoadTexture();
	}
	
	public void OnGUI ()
	{
		GUI.depth = 5;
		GUI.skin.font = StarterHelper.Font;
		screen.Recalc();
		// The backdrop uses the fading colour; resetting to white keeps the pages and header fully
		// opaque.
		GUI.color = color;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), grayTex);
		GUI.color = Color.white;
		pageScroller.OnDraw(new Rect(0, 0, Screen.width, Screen.height));
		
		GUI.DrawTexture(screen.CanvasRect(0, 0, screen.Width, 128), blackTex);
		screen.Height = screen.IsPhone ? 960 : 1536;
		
		// The back button or Escape re-enables the album list's scroller and destroys only this
		// component, not its GameObject.
		if(GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle) || 
			(Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape))
		{
			SoundPlayer.Player.Click();
			FindObjectOfType<AlbumsView>().EnableScroller = true;
			Destroy(this);
		}
		
		tipsStyle.fontSize = screen.FontSize(50);
		GUI.Label(screen.CanvasRect(190, 35, 800, 100), relationTips, tipsStyle);
		
		// An invisible hit area over the avatar opens AvatarView for the current photo; this view
		// is disabled, not destroyed.
		if(GUI.Button(screen.CanvasRect(screen.Width - 200, 0, 200, 128), string.Empty, GUIStyle.none))
		{
			SoundPlayer.Player.Click();
			AvatarView view = gameObject.AddComponent<AvatarView>();
			enabled = false;
			view.Init(gameRes, album, album.photos[currentPage]);
		}
		GUI.DrawTexture(screen.CanvasRect(screen.Width - 138, 0, 128, 128), avatarStyle);
		
		if(avatarTex)
		{
			GUI.DrawTexture(screen.CanvasRect(screen.Width - 116, 21, 86, 86), avatarTex);
		}
		
		if(showTips)
		{
			if(Event.current.type == EventType.MouseDown)
			{
				showTips = false;
			}
			
			GUI.DrawTexture(screen.CanvasRect(screen.Width - 160, 107, 160, 160), avatarTips);
		}
	}
	
	void OnDestroy ()
	{
		for(int i=0; i<pictures.Count; i++)
		{
			PictureModel m = pictures[i];
			m.Destroy();
		}
		// The cover loader is released together with the pages.
		textureLoader.DestroyTexture();
		AlbumsHelper.OnFrontCoverChanged -= UpdateFrontCover;
	}
	
	/// <summary>
	/// Returns the on-screen rect for a picture in the area below the header. The picture fills the
	/// height or width when doubling its pixel size would overflow, and otherwise shows at twice
	/// its pixel size. Example: canvas 2048×1536 and screen.Height 1536 give a header margin of 128
	/// and an area of 2048×1408. A 1000×500 texture is wider than the area, and 2000 ≤ 2048, so it
	/// is drawn 2000×1000 at x = 24 + offset, y = 128 + 204 = 332.
	/// </summary>
	public Rect CalculateSize (Texture texture, float offset)
	{
		float totalWidth = screen.CanvasNormalWidth;
		float totalHeight = screen.CanvasNormalHeight - 768 * 256 / screen.Height;
		float totalAspect = totalWidth / totalHeight;
		float textureAspect = texture.width * 1.0f / texture.height ;
		
		float rateWidth = 1;
		float rateHeight = 1;
		if(totalAspect > textureAspect)
		{
			// Taller than the area's shape: if doubled height overflows, use the full height and
			// scale the width by the texture's aspect.
			if(texture.height * 2 > totalHeight)
			{
				rateHeight = 1;
				rateWidth = textureAspect;
			}
			else
			{
				rateHeight = texture.height * 2.0f / totalHeight;
				rateWidth = rateHeight * textureAspect;
			}
		}
		else
		{
			if(texture.width * 2 > totalWidth)
			{
				// Wider than the area's shape: rateWidth = totalAspect makes the drawn width equal
				// totalWidth once multiplied by totalHeight.
				rateWidth = totalAspect;
				rateHeight = totalAspect / textureAspect;
			}
			else
			{
				rateHeight = texture.height * 2.0f / totalHeight;
				rateWidth = rateHeight * textureAspect;
			}
		}
		
		// Sizes are fractions of totalHeight; the rect is centred horizontally plus the page
		// offset, and vertically within the area below the header.
		return screen.CanvasRectNonScale((totalWidth - rateWidth * totalHeight) / 2 + offset, 768 * 256 / screen.Height + (totalHeight - rateHeight * totalHeight) / 2, rateWidth * totalHeight, rateHeight * totalHeight);
	}
}
