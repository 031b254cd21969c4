/*
 * Shows one album as a vertically paged grid whose first two cells are camera and add-photo
 * buttons, followed by each photo's thumbnail. Init builds the shared albumRes list and the grid
 * metrics, and the class keeps AlbumThumbsView objects only for the current page and its
 * neighbours, rebuilding that window when the PageScroller finishes a switch. The scroller drives
 * drawing through OnViewPage and clicks through OnClick. OnGUI draws the header, return, edit,
 * delete and confirm controls, and a confirmed delete removes files and entries and then rebuilds
 * the page views. Photos reported by AdsPlugin are copied, downscaled and thumbnailed in a
 * coroutine, then appended to the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using com.SoltaTra.Model;

public class AlbumsView : MonoBehaviour {
	#region Allbum.Property
	private Relationship relationship;
	private string relationTips;
	private GUIStyle tipsStyle;
	private CHScreen screen;
	private GUIStyle returnStyle;
	private Texture blackTex;
	private Texture grayTex;
	private CHResources gameRes;
	#endregion
	
	#region Album.ChildAlbum
	private float imageWidth;
	private float xOffset;
	private float yOffset;
	private int xCount;	//每行看多少
	private int yCount;	//每列看多少	
	
	private Album album;
	private string albumPath;
	private List<AlbumRes> albumRes;
	private List<AlbumThumbsView> albumThumbsViewList;
	private PageScroller pageScroller;
	private int currentPage;
	private int pageCount;
	private int numPerPage;
	private bool enableScroller;
	public bool EnableScroller {
		get { return enableScroller; }
		set { enableScroller = value; }
	}
	#endregion
	
	#region FamilySection.Operation
	private GUIStyle editStyle;
	private GUIStyle deleteStyle;
	private GUIStyle cancelStyle;
	private GUIStyle confirmStyle;
	private Texture selectTex;
	private Texture unselectTex;
	private bool editing;
	private bool confirmDelete;
	#endregion
	
	#region TakingPhoto
	private bool processing;
	private Texture holdonTex;
	private Texture bottomTex;
	#endregion
	
	#region EmptyTips
	private string nonTips;
	private GUIStyle nonTipsStyle;
	#endregion
	
	/// <summary>
	/// Reads screen, which Awake creates. Start in turn reads gameRes, which is set here, so Init
	/// has to run before the component's first frame.
	/// </summary>
	public void Init(CHResources _gameRes, Relationship _relationship, Album _album, Texture _avatar) {
		gameRes = _gameRes;
		relationship = _relationship;
		album = _album;		
		
		relationTips = string.Format("{0}的相册/{1} album", relationship.chinese, relationship.english);
		nonTips = string.Format("快来给{0}创建个相册吧！\nGive {1} create albums now!", relationship.chinese, relationship.english);
		albumPath = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash(album.name);	
		// Drops photo names whose files no longer exist, so each remaining name maps to a file on
		// disk.
		album.photos.RemoveAll(m=>!IOHandle.Exists(albumPath + "/" + m));	
		
		// These two entries have no thumb and fill grid slots 0 and 1. Photo k therefore lives at
		// albumRes index k + 2 throughout this class.
		albumRes = new List<AlbumRes>(){new AlbumRes(null, gameRes.GetTexture("camera")), new AlbumRes(null, gameRes.GetTexture("add"))};
		for (int i = 0; i < album.photos.Count; i++) {
			this.albumRes.Add (new AlbumRes ("file://" + albumPath + "/" + album.photos [i] + "_thumb", null));
		}		
		if (screen.IsPhone) {
			screen.Height = 960;
			screen.Recalc();
			this.yCount = 3;
			this.imageWidth = 210;
			this.yOffset = (screen.Height - imageWidth * yCount - 128) / (yCount + 1);
			this.xCount = Mathf.RoundToInt ((screen.Width - yOffset) / (imageWidth + yOffset));
			this.xOffset = (screen.Width - imageWidth * xCount) / (xCount + 1);			
		} else {
			screen.Height = 1536;
			this.yCount = 4;
			this.imageWidth = 284;
			// The 128 is the header bar. On a tablet: (1536 - 4*284 - 128) / 5 = 54.4. With a
			// width of 2048, xCount = round(1993.6 / 338.4) = 6 and xOffset = (2048 - 1704) / 7 ≈
			// 49.1.
			this.yOffset = (screen.Height - imageWidth * yCount - 128) / (yCount + 1);
			this.xCount = Mathf.RoundToInt ((screen.Width - yOffset) / (imageWidth + yOffset));
			this.xOffset = (screen.Width - imageWidth * xCount) / (xCount + 1);
		}			
		
		albumThumbsViewList = new List<AlbumThumbsView>();
		this.numPerPage = xCount * yCount;
		// Ceiling division: 13 entries at 12 per page give 2 pages. There is always at least 1
		// page because of the two fixed entries.
		this.pageCount = (albumRes.Count - 1) / numPerPage + 1;
		pageScroller = new PageScroller(ORIENTATION.VERTICAL, pageCount);	
		pageScroller.OnViewPage += OnViewPage;
		pageScroller.OnFinishSwitch += OnFinishSwitch;		
		pageScroller.OnClick += OnClick;
		enableScroller = true;
		InitChapterSubView();
	}
	
	private void InitChapterSubView() {
		List<int> pages = new List<int>() {currentPage - 1, currentPage, currentPage + 1};
		// Find returns a single match, so each call drops at most one view outside the current
		// page and its neighbours. Deletion clears the whole list instead.
		var item = albumThumbsViewList.Find (m => !pages.Contains (m.PageIndex));
		if (item != null) {
			item.Destroy ();
			albumThumbsViewList.Remove(item);
		}
		for (int i = 0; i < pages.Count; i++) {
			int pageIndex = pages [i];
			// A full page gets numPerPage entries and the last page gets the remainder. With 30
			// entries at 12 per page, page 2 takes indices 24 to 29. GetRange copies the list, but
			// the AlbumRes objects inside it are shared.
			if(pageIndex >= 0 && pageIndex < pageCount && albumThumbsViewList.FindIndex(m => m.PageIndex == pageIndex) == -1)
				this.albumThumbsViewList.Add(new AlbumThumbsView(albumRes.GetRange(pageIndex * numPerPage, albumRes.Count >= (pageIndex + 1) * numPerPage ? numPerPage : albumRes.Count % numPerPage),screen, pageIndex, imageWidth, xOffset, yOffset, xCount, yCount));
		}				
		// Ascending by PageIndex.
		albumThumbsViewList.Sort((x, y) => {
			if(x.PageIndex > y.PageIndex)
				return 1;
			else if(x.PageIndex < y.PageIndex)
				return -1;
			return 0;
		});
	}
	
	private void OnClick() {
		// Clicks are ignored while the delete confirmation is open.
		if(confirmDelete) return;
		for (int i = 0; i < albumThumbsViewList.Count; i++) {
			for (int j = 0; j < albumThumbsViewList[i].ThumbsRects.Count; j++) {
				if(albumThumbsViewList[i].ThumbsRects[j].Contains(Event.current.mousePosition)) {
					// Slots 0 and 1 of page 0 are the camera and add cells. Only the bool passed
					// to TakePhoto tells them apart.
					if(currentPage == 0 && j == 0) {
						AdsPlugin.TakePhoto(true);
						break;
					} else if(currentPage == 0 && j == 1) {
						AdsPlugin.TakePhoto(false);
						break;
					} else if (editing) {
						// Selection is held twice, on the shared AlbumRes and in the view's own
						// flag list, so both are flipped together.
						albumRes[currentPage * xCount * yCount + j].Selected = !albumRes[currentPage * xCount * yCount + j].Selected;
						albumThumbsViewList[i].SelectedItems[j] = !albumThumbsViewList[i].SelectedItems[j];	
						break;
					} else {
						// Subtracting 2 skips the camera and add cells to reach the photo index.
						// The scroller stays disabled while the picture view is open.
						this.gameObject.AddComponent<PictureView>().Init(gameRes, album, currentPage * xCount * yCount + j - 2, relationTips);
						enableScroller = false;
						break;	
					}				
				}
			}
		}
	}
	
	private void OnFinishSwitch(int index) {
		// Rebuilds the page window only when the page actually changes.
		if(currentPage == index) return;
		currentPage = index;
		InitChapterSubView();		
	}
	
	private void OnViewPage() {
		for (int i = 0; i < albumThumbsViewList.Count; i++) {
			albumThumbsViewList[i].Display(editing, selectTex, unselectTex);
		}
	}
	
	private void Awake() {
		// Created here so that it exists before Init reads screen.IsPhone.
		screen = new CHScreen();		
	}
	
	private void Start() {
		this.returnStyle = new GUIStyle();
		returnStyle.normal.background = new LocalResources("Interface").GetTexture2D("return");
		this.bottomTex = new LocalResources("Interface").GetTexture("bottom");
		this.blackTex = gameRes.GetTexture("black");
		this.grayTex = gameRes.GetTexture("gray");
		this.holdonTex = gameRes.GetTexture("holdon");
		this.tipsStyle = new GUIStyle();
		tipsStyle.normal.textColor = Color.white;
		
		this.nonTipsStyle = new GUIStyle();
		nonTipsStyle.normal.textColor = Color.white;
		nonTipsStyle.alignment = TextAnchor.MiddleCenter;
		
		
		this.editStyle = new GUIStyle();
		editStyle.normal.background = gameRes.GetTexture2D("edit");
		this.deleteStyle = new GUIStyle();
		deleteStyle.normal.background = gameRes.GetTexture2D("delete");
		this.cancelStyle = new GUIStyle();
		cancelStyle.normal.background = gameRes.GetTexture2D("quxiao");
		this.confirmStyle = new GUIStyle();
		confirmStyle.normal.background = gameRes.GetTexture2D("confirm");
		this.selectTex = gameRes.GetTexture("select");
		this.unselectTex = gameRes.GetTexture("unselect");
		// Unsubscribed in OnDestroy.
		AdsPlugin.OnTakePhotoFinished += OnTakePhotoFinished;
	}
	
	private void OnTakePhotoFinished(string path) {
		StartCoroutine(HandlingPhoto(path));
	}
	
	void OnGUI() {
		GUI.depth = 10;
		GUI.skin.font = StarterHelper.Font;		
		screen.Recalc();
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), grayTex);
		GUI.DrawTexture(screen.CanvasRect(0, 0, screen.Width, 128), blackTex);
		// Everything drawn after this point, including the return button, is disabled while the
		// scroller is turned off.
		GUI.enabled = enableScroller;
		if(GUI.Button(screen.CanvasRect(0, 0, 218, 168), string.Empty, returnStyle) || (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape)) {
			SoundPlayer.Player.Click();
			// Leaving re-enables the album list component and removes this view. OnDestroy then
			// frees the page textures.
			FindObjectOfType<FamilyAlbum>().enabled = true;
			Destroy(this);
		}		
		tipsStyle.fontSize = screen.FontSize(50);
		GUI.Label(screen.CanvasRect(190, 35, 800, 100), relationTips, tipsStyle);
		pageScroller.OnDraw(screen.CanvasRect (0, 128, screen.Width, screen.Height - 128));			
		if(editing) {
			if(GUI.Button(screen.CanvasRect(screen.Width - 220, 0, 200, 128), string.Empty, cancelStyle)) {
				SoundPlayer.Player.Click();
				editing = false;
				confirmDelete = false;
				for (int i = 0; i < albumThumbsViewList.Count; i++) {
					for (int j = 0; j < albumThumbsViewList[i].ThumbsRects.Count; j++) {
						// Clears only entries on loaded pages, mapping slot j back to albumRes as
						// PageIndex * numPerPage + j.
						albumRes[albumThumbsViewList[i].PageIndex * xCount * yCount + j].Selected = false;
						albumThumbsViewList[i].SelectedItems[j] = false;
					}
				}			
			}
			// Delete is enabled only while at least one entry is selected.
			GUI.enabled = albumRes.Exists(m=>m.Selected);
			if(GUI.Button(screen.CanvasRect(screen.Width - 430, 0, 200, 128), string.Empty, deleteStyle)) {
				SoundPlayer.Player.Click();
				confirmDelete = !confirmDelete;
			}			
			GUI.enabled = true;			
			if(confirmDelete) {
				if(GUI.Button(screen.CanvasRect(screen.Width - 630, 128, 400, 128), string.Empty, confirmStyle)) {
					SoundPlayer.Player.Click();					
					// Walks backwards and stops before index 2, so the fixed cells are never
					// deleted and RemoveAt on photos never shifts an index still to be visited.
					// The photo index is i - 2.
					for(int i = albumRes.Count - 1; i > 1; i--) {
						if(albumRes[i].Selected)
						{
							File.Delete(string.Format("{0}/{1}", albumPath, album.photos[i - 2]));
							File.Delete(string.Format("{0}/{1}_thumb", albumPath, album.photos[i - 2]));
							album.photos.RemoveAt(i - 2);
						}
					}
					// Done only after the loop, because the loop needs albumRes indices to line up
					// with photos.
					this.albumRes.RemoveAll(m=>m.Selected);
					AlbumsHelper.Update();
					pageCount = (albumRes.Count - 1) / numPerPage + 1;								
					pageScroller.Count = pageCount;
					// All views are rebuilt because every later slot has shifted. currentPage is
					// clamped in case the last page disappeared.
					foreach(var item in albumThumbsViewList) {
						item.Destroy();
					}
					albumThumbsViewList.Clear();
					if(currentPage > pageCount - 1) currentPage = pageCount - 1;
					InitChapterSubView();
					pageScroller.MotionTo(currentPage);					
					confirmDelete = false;
					editing = false;
				}
				// A mouse press anywhere outside the confirm button closes the confirmation.
				if(Event.current.type == EventType.MouseDown) {
					if(!screen.CanvasRect(screen.Width - 630, 128, 400, 128).Contains(Event.current.mousePosition)) confirmDelete = false;					
				}
			}				
		} else {
			if(GUI.Button(screen.CanvasRect(screen.Width - 220, 0, 200, 128), string.Empty, editStyle)) {
				SoundPlayer.Player.Click();
				editing = true;
			}
		}
		if(processing) {
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bottomTex);
			GUI.DrawTexture(screen.CanvasRect((screen.Width - 256) / 2, (screen.Height - 256) / 2, 256, 256), holdonTex);
		}
		if(album.photos.Count == 0) {
			nonTipsStyle.fontSize = screen.FontSize(32);
			GUI.Label(screen.CanvasRect((screen.Width - 512) / 2, (screen.Height - 128) / 2, 512, 128), nonTips, nonTipsStyle);	
		}
	}
	
	
	private IEnumerator HandlingPhoto(string path) {	
		// An empty path does nothing.
		if(string.IsNullOrEmpty(path)) yield break;
		processing = true;
		// Yields once before the blocking copy and decode, with processing already set for the
		// overlay.
		yield return new WaitForFixedUpdate();
		// The tick count becomes the file name, and the thumbnail uses the same name plus
		// "_thumb".
		string fileName = DateTime.Now.Ticks.ToString();
		string target = string.Format("{0}/{1}", albumPath, fileName);		
		IOHandle.CreateDirectory(albumPath);		
		File.Copy (path, target); 
		
		Texture2D myTexture = new Texture2D(0, 0);
		myTexture.LoadImage(File.ReadAllBytes (target));
		// Scales the longer side to 2048 and keeps the aspect ratio. For example, 4000x3000
		// becomes 2048 x floor(0.512 * 3000) = 2048x1536, and the scaled JPG overwrites the copy.
		if(myTexture.width > 2048 || myTexture.height > 2048) {
			int newWidth, newHeight;
			Texture2D tempTexture;			
			if(myTexture.width > myTexture.height) {
				newWidth = 2048;
				newHeight = Mathf.FloorToInt(2048f / myTexture.width * myTexture.height);
				tempTexture = TextureScale.ScaleTextureBilinear(myTexture, newWidth, newHeight);
			} else {
				newHeight = 2048;
				newWidth = Mathf.FloorToInt(2048f / myTexture.height * myTexture.width);
				tempTexture = TextureScale.ScaleTextureBilinear(myTexture, newWidth, newHeight);
			}
			File.WriteAllBytes(target, tempTexture.EncodeToJPG());			
			Destroy(myTexture);
			myTexture = tempTexture;
		}
		Texture2D thumbTexure = TextureScale.CropTextureBilinear(myTexture, 256, 256);
		File.WriteAllBytes(target + "_thumb", thumbTexure.EncodeToJPG());				
		
		Destroy(thumbTexure);
		Destroy(myTexture);		
				
		album.photos.Add(fileName);
		AlbumRes newAlbumRes = new AlbumRes("file://" + target + "_thumb", null);
		albumRes.Add(newAlbumRes);
		pageCount = (albumRes.Count - 1) / numPerPage + 1;								
		pageScroller.Count = pageCount;		
		// If the last page's view is loaded, it gets the new thumbnail directly. Otherwise
		// InitChapterSubView creates a view for that page when it falls inside the current window.
		var subView = albumThumbsViewList.Find(m=>m.PageIndex == pageCount - 1);
		if(subView != null) {			
			subView.AddThumb (newAlbumRes);
		}
		InitChapterSubView();
		AlbumsHelper.Update();
		processing = false;
	}
	
	private void OnDestroy() {
		for (int i = 0; i < albumThumbsViewList.Count; i++) {
			albumThumbsViewList [i].Destroy ();
		}
		AdsPlugin.OnTakePhotoFinished -= OnTakePhotoFinished;
	}
}

/// <summary>
/// Grid cell data: either a thumbnail URL for a photo or a ready texture for a fixed cell, plus a
/// selection flag that page views copy when they are built.
/// </summary>
public class AlbumRes {
	private string thumb;
	private Texture texture;
	public AlbumRes (string _thumb, Texture _texture) {
		this.thumb = _thumb;
		this.texture = _texture;
	}
	
	public string Thumb {
		get { return thumb; }
	}
	
	public Texture Texture {
		get { return texture; }
	}
	
	private bool selected;
	public bool Selected {
		get {
			return selected;
		}
		set {
			this.selected = value;
		}
	}
}
