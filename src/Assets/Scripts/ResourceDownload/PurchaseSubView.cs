/*
 * Holds one page of up to six chapter thumbnails for the chapter dialog. The constructor starts
 * loading each thumbnail, Display draws them in a three-column grid and records each cell's rect
 * for click tests, and Destroy frees the textures that were downloaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.SoltaTra.Model;

public class PurchaseSubView {
	private CHScreen screen;

	private List<Chapter> chapters;

	private Texture[] chapterTexs;
	private Rect[] chapterRects;

	private Texture select;

	private TextureLoader textureLoader;

	private int pageIndex;

	public Rect[] ChapterRects {
		get {
			return chapterRects;
		}
	}

	public int PageIndex {
		get {
			return pageIndex;
		}
	}

	public PurchaseSubView(List<Chapter> chapters, CHScreen screen, int pageIndex){
		this.chapters = chapters;

		this.screen = screen;

		this.pageIndex = pageIndex;

		select = new LocalResources ("Interface/Purchase").GetTexture ("select");

		chapterTexs = new Texture[chapters.Count];
		chapterRects = new Rect[chapters.Count];

		textureLoader = new TextureLoader ();

		for (int i = 0; i < chapters.Count; i++) {
			if (chapters [i].Thumb.Contains ("://")) {
				// A copy of i, so each callback fills its own slot rather than the loop's final
				// index.
				int index = i;
				chapterTexs [i] = textureLoader [chapters[i].Thumb, delegate(Texture2D t) {
					chapterTexs [index] = t;
				}, Priority.Normal];
			} else {
				chapterTexs [i] = Resources.Load<Texture> (chapters [i].Thumb);
			}
		}
	}

	public void Display(){

		for (int i = 0; i < chapters.Count; i++) {
			// Pages sit 1260 units apart on the scroller strip; for page 1, slot 4, x = 1260 + 105
			// + 350 = 1715 and y = 350. Rects stay zero until Display first runs.
			chapterRects[i] = screen.CanvasRect (pageIndex * 1260 + 105 + 350 * (i % 3), 350 * (i/3), 350, 350);
			GUI.DrawTexture (chapterRects[i], chapterTexs [i]);
			if(chapters[i].Selected){
				GUI.DrawTexture (chapterRects[i], select);
			}
		}
	}

	public void Destroy(){
		textureLoader.DestroyTexture ();
	}
}
