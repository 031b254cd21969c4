/*
 * Lets the user crop a square from an album photo to become the album's cover thumbnail. Init
 * loads the photo from the album's folder, fits it to the canvas through CalculateSize and centres
 * a first square crop on it. Start builds the GUI styles from the resources that Init stored, so
 * Init must run first. OnGUI redraws every frame: it turns mouse presses and drags into moving the
 * square or resizing it from its top-left or bottom-right handle, darkens everything outside the
 * square, and handles the cancel, OK and default buttons. Each button re-enables the PictureView
 * on the same object and destroys this component, and OnDestroy then frees the loaded photo.
 */
using UnityEngine;
using System.IO;
using com.SoltaTra.Model;

public class AvatarView:MonoBehaviour{

	private Rect cutRect;
	private Rect upRect;
	private Rect downRect;
	private Rect leftRect;
	private Rect rightRect;
	private Rect leftupRect;
	private Rect rightdownRect;
	private Rect textureRect;

	private CHResources gameRes;

	private CHScreen screen;
	
	private Texture grayTex;
	private Texture blackTex;
	private Texture bottomTex;


	private GUIStyle cutStyle;
	private GUIStyle cancelStyle;
	private GUIStyle tipsStyle;
	private GUIStyle okStyle;
	private GUIStyle defaultStyle;
	
	private Texture2D myTexture;
	
	private bool selectLeftup;
	private bool selectRightdown;
	private bool selectCenter;
	
	private Album album;

	/// <summary>
	/// The first crop side is the shorter displayed side, capped at 800 scaled units, and it is
	/// centred in textureRect; for example, a 1000x600 rect at scale 1 gives a 600 square offset
	/// 200 across and 0 down.
	/// </summary>
	public void Init(CHResources _gameRes,Album _album,string photoname){
		gameRes = _gameRes;
		album = _album;
		string filePath = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash (album.name);
		
		// The 0x0 texture is only a placeholder, because LoadImage resizes it to the decoded
		// image.
		myTexture = new Texture2D (0, 0);
		myTexture.LoadImage(File.ReadAllBytes(filePath+"/"+photoname));
		
		screen = new CHScreen ();
		// Height must be set before CalculateSize, which reserves a top band of 196608/Height
		// (204.8 on phone, 128 otherwise).
		screen.Height = screen.IsPhone ? 960 : 1536;
		
		textureRect = CalculateSize (myTexture);
		
		float width;
		if (textureRect.width > textureRect.height) {
			width = textureRect.height > 800 * screen.Scale ? 800 * screen.Scale : textureRect.height;
			cutRect = new Rect ( textureRect.x+(textureRect.width - width) / 2, textureRect.y+(textureRect.height - width )/ 2, width,width);
		} else {
			width = textureRect.width > 800 * screen.Scale ? 800 * screen.Scale : textureRect.width;
			cutRect = new Rect ( textureRect.x+(textureRect.width - width )/ 2, textureRect.y+(textureRect.height - width) / 2, width,width);
		}
	}
	
	void Start () {
		LocalResources res = new LocalResources ("Interface");
		bottomTex = res.GetTexture2D ("bottom");
		
		grayTex = gameRes.GetTexture("gray");
		blackTex = gameRes.GetTexture ("black");
		tipsStyle = new GUIStyle ();
		tipsStyle.normal.textColor = Color.white;
		tipsStyle.alignment = TextAnchor.MiddleCenter;
		
		cutStyle = new GUIStyle ();
		cutStyle.normal.background = gameRes.GetTexture2D("cut");
		// The 64-pixel border keeps the frame's corners unstretched as the square is resized.
		cutStyle.border = new RectOffset (64, 64, 64, 64);
		
		okStyle = new GUIStyle ();
		okStyle.normal.background = gameRes.GetTexture2D("ok");
		
		defaultStyle = new GUIStyle ();
		defaultStyle.normal.background = gameRes.GetTexture2D("default");
		
		cancelStyle = new GUIStyle ();
		cancelStyle.normal.background = gameRes.GetTexture2D("cancel");
	}
	
	public void OnGUI(){
		GUI.depth = 5;
		
		GUI.skin.font = StarterHelper.Font;
		
		screen.Recalc ();
		
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),grayTex);
		screen.Height = screen.IsPhone ? 960 : 1536;
		
		// The photo rect is recomputed every frame, so it follows changes in screen size.
		textureRect = CalculateSize (myTexture);
		
		GUI.DrawTexture (textureRect, myTexture);
		
		// The handle rects tested here are the ones built at the end of the previous frame. They
		// reach 128 scaled units past each corner, and because they are tested before cutRect, a
		// press near a corner resizes the square instead of moving it.
		if (Event.current.type == EventType.MouseDown) {
			if (leftupRect.Contains (Event.current.mousePosition)) {
				selectLeftup = true;
			} else if (rightdownRect.Contains (Event.current.mousePosition)) {
				selectRightdown = true;
			}else if(cutRect.Contains(Event.current.mousePosition)){
				selectCenter = true;
			}
		}		
		
		if (Event.current.type == EventType.MouseDrag) {			
			Vector2 delta = Event.current.delta;
			Rect r;
			if (selectLeftup) {
				
				// Only delta.x is used so the crop stays square: a +10 drag moves x and y by 10
				// and shrinks both sides by 10, keeping the bottom-right corner fixed. The change
				// is kept only if the square stays inside the photo's top-left and stays wider
				// than 256 scaled units.
				r=new Rect(cutRect.x+delta.x,cutRect.y+delta.x,cutRect.width-delta.x,cutRect.height-delta.x);
				
				if(r.x>=textureRect.x && r.y>=textureRect.y && r.width>256*screen.Scale){
					cutRect = r;
				}
			} else if (selectRightdown) {
				// This grows the square by delta.x with the top-left fixed, checked against the
				// photo's right and bottom edges.
				r=new Rect(cutRect.x,cutRect.y,cutRect.width+delta.x,cutRect.height+delta.x);
				if(r.xMax<=textureRect.xMax && r.yMax<=textureRect.yMax  && r.width>256*screen.Scale){
					cutRect = r;
				}
			} else if(selectCenter){
				r=new Rect(cutRect.x+delta.x,cutRect.y+delta.y,cutRect.width,cutRect.height);
				
				// The axes are checked separately, so a diagonal drag that hits one edge still
				// slides along the other.
				if(r.x>=textureRect.x && r.xMax<=textureRect.xMax){
					cutRect.x = r.x;
				}
				if(r.y>=textureRect.y && r.yMax<=textureRect.yMax){
					cutRect.y = r.y;
				}
			}else{
				selectLeftup = false;
				selectRightdown = false;
				selectCenter = false;
			}
		} 
		
		if (Event.current.type == EventType.MouseUp) {
			selectLeftup = false;
			selectRightdown = false;
			selectCenter = false;
		}
		
		// These four bands cover the screen outside the square. The left and right bands span only
		// the square's height, so they do not overlap the top and bottom bands.
		upRect = new Rect (0, 0, Screen.width, cutRect.y);
		downRect = new Rect (0, cutRect.yMax, Screen.width, Screen.height - cutRect.yMax);
		leftRect = new Rect (0, cutRect.y, cutRect.x, cutRect.height);
		rightRect = new Rect (cutRect.xMax, cutRect.y, Screen.width - cutRect.xMax, cutRect.height);
		leftupRect = new Rect (cutRect.x - 128 * screen.Scale, cutRect.y - 128 * screen.Scale, 256 * screen.Scale, 256 * screen.Scale);
		rightdownRect = new Rect (cutRect.xMax - 128 * screen.Scale, cutRect.yMax - 128 * screen.Scale, 256 * screen.Scale, 256 * screen.Scale);
		
		//绘制方形与四个角
		GUI.Label (cutRect, string.Empty, cutStyle);

		
		GUI.DrawTexture (upRect, bottomTex);
		GUI.DrawTexture (downRect, bottomTex);
		GUI.DrawTexture (leftRect, bottomTex);
		GUI.DrawTexture (rightRect, bottomTex);
		
		//绘制顶部提示
		GUI.DrawTexture(screen.CanvasRect(0,0,screen.Width,128),blackTex);
		
		tipsStyle.fontSize = screen.FontSize (50);
		GUI.Label (screen.CanvasRect (0, 128 * 0, screen.Width, 128), "更换头像/Change the avatar", tipsStyle);
		
		
		
		//绘制返回按钮
		if(GUI.Button(screen.CanvasRect(screen.Width-210,128*0,200,128),"",cancelStyle) || (Event.current.type==EventType.KeyUp && Event.current.keyCode ==KeyCode.Escape))
		{
			SoundPlayer.Player.Click ();

			gameObject.GetComponent<PictureView>().enabled = true;
			Destroy(this);
		}
		
		//绘制确定按钮
		if(GUI.Button(screen.CanvasRect(screen.Width-420,128*0,200,128),"",okStyle))
		{
			SoundPlayer.Player.Click ();

			// The rate maps display units back to source pixels: a 2000-wide photo shown 1000 wide
			// gives 2, so a 400 square becomes 800 source pixels before being resampled to
			// 256x256.
			float rate = myTexture.width*1.0f / textureRect.width;
			Texture2D texture = TextureScale.CutTextureBilinear(myTexture,new Rect((cutRect.x - textureRect.x)*rate,(cutRect.y - textureRect.y)*rate,cutRect.width*rate,cutRect.height*rate),256,256);
			// The current tick count becomes the new cover name, and the file is stored as that
			// name plus "_thumb". The old thumbnail is deleted only when a previous cover name
			// exists.
			string photoname = System.DateTime.Now.Ticks.ToString ();
			string filePath = CHPath.PersistentDataFilePath + Md5Hash.GetMd5Hash (album.name);
			File.WriteAllBytes(filePath+"/"+photoname+"_thumb",texture.EncodeToJPG());
			Destroy(texture);
			if(!string.IsNullOrEmpty(album.frontCover) && File.Exists(filePath+"/"+album.frontCover+"_thumb")){
				File.Delete(filePath+"/"+album.frontCover+"_thumb");
			}
			album.frontCover = photoname;
			AlbumsHelper.FrontCoverChanged(album);
			AlbumsHelper.Update();
			gameObject.GetComponent<PictureView>().enabled = true;
			Destroy(this);
		}
		
		//绘制默认按钮
		if(GUI.Button(screen.CanvasRect(20,128*0,256,128),"",defaultStyle))
		{
			SoundPlayer.Player.Click ();

			// The default button empties the cover name and writes no file.
			album.frontCover = string.Empty;
			AlbumsHelper.FrontCoverChanged(album);
			AlbumsHelper.Update();
			gameObject.GetComponent<PictureView>().enabled = true;
			Destroy(this);
		}
		
	}
	
	/// <summary>
	/// This fits the texture to the canvas area below the top band, working in fractions of
	/// canvasHeight. A photo larger than twice its pixel size fills the limiting dimension; a
	/// smaller one is shown at twice its pixel height. The result is centred. For example, a 2:1
	/// photo on a narrower canvas gets width = canvasRate, so it spans the full canvas width at
	/// half that height.
	/// </summary>
	public Rect CalculateSize(Texture texture){
		
		
		float canvasWidth = screen.CanvasNormalWidth;
		float canvasHeight = screen.CanvasNormalHeight - 196608f/screen.Height;
		float canvasRate = canvasWidth/canvasHeight;
		
		
		float textureRate = texture.width*1.0f/texture.height;
		float width = 1.0f;
		float height = 1.0f;
		if(canvasRate>textureRate){
			if(texture.height*2>canvasHeight){
				height = 1.0f;
				width = textureRate;
			}else{
				height = (texture.height*2)/canvasHeight;
				width = height * textureRate;
			}
		}else{
			if(texture.width*2>canvasWidth){
				width = canvasRate;
				height = canvasRate/textureRate;
			}else{
				height = (texture.height*2)/canvasHeight;
				width = height * textureRate;
			}
		}
		
		
		
		return screen.CanvasRectNonScale ((canvasWidth-width * canvasHeight)/2,(196608f/screen.Height+(canvasHeight - height * canvasHeight)/2), width * canvasHeight, height * canvasHeight);
	}
	
	/// <summary>
	/// The decoded photo texture is released here, when the view closes.
	/// </summary>
	void OnDestroy(){
		Destroy(myTexture);
	}
}
