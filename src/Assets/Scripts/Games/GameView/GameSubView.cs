/*
 * Holds one page of up to two game thumbnails and draws them at that page's horizontal offset, so
 * neighbouring pages sit side by side for the scroller. Remote thumbnails start as whatever the
 * loader returns and are replaced in its callback, and Destroy releases them through the same
 * loader.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSubView {
	CHScreen screen;
	List<com.SoltaTra.Model.Game> games;
	Texture[] gameTexs;
	Rect[] gameRects;
	Texture lockTex;
	int pageIndex;
	Color colorAlpha = new Color(1f, 1f, 1f, 0.5f);
	TextureLoader textureLoader;

	public Rect[] GameRects {
		get { return gameRects;}
	}
	public int PageIndex {
		get { return pageIndex;}
	}
	
	public GameSubView(List<com.SoltaTra.Model.Game> games, CHScreen screen, int pageIndex) {
		this.games = games;
		this.screen = screen;
		this.pageIndex = pageIndex;
		lockTex = new LocalResources("Interface/Menu").GetTexture("lock");
		gameTexs = new Texture[games.Count];
		gameRects = new Rect[games.Count];
		textureLoader = new TextureLoader();
		for(int i = 0; i<games.Count; i++) {		
			
			if(games[i].Thumb.Contains("://")) {
				// This copy of i lets each callback write its own slot instead of the loop
				// variable's final value.
				int index = i;
				gameTexs[i] = textureLoader[games[i].Thumb, delegate(Texture2D t) {
					gameTexs[index] = t;
					}, Priority.Normal];
			}else {
				gameTexs[i] = Resources.Load<Texture>(games[i].Thumb);
			}
		}
	}

	public void Display() {
		for(int i = 0; i<games.Count; i++) {			
			// x is the page offset plus the centring margin plus 282, with the second column 783
			// further right. The rects are refreshed every draw.
			gameRects[i] = screen.CanvasRectNonScale(pageIndex*screen.CanvasNormalWidth +(screen.CanvasNormalWidth-2048)/2+282+ 783*(i%2),
				386, 700, 700);
			if(games[i].Loading || !games[i].Cache){
				GUI.color = colorAlpha;
				GUI.DrawTexture(gameRects[i], gameTexs[i]);
				GUI.color = Color.white;
			}else {				
				GUI.DrawTexture(gameRects[i], gameTexs[i]);
			}
			if(games[i].Locked && gameTexs[i].width > 1){
				GUI.DrawTexture(screen.CanvasRectNonScale(pageIndex*screen.CanvasNormalWidth +
				(screen.CanvasNormalWidth-2048)/2+568+ 783*(i%2), 672, 128, 128), lockTex);
			}
		}
	}
	
	public void Destroy() {
		textureLoader.DestroyTexture();
	}
}
