/*
 * Draws one page of an album grid as square thumbnails and, in edit mode, a selection marker on
 * each one. The constructor fills four parallel lists (textures, thumbnail rects, marker rects and
 * selection flags) that share one index per slot. Display recomputes and stores the rects each
 * time it runs, so hit-testing through ThumbsRects uses the positions from the last draw.
 * Thumbnails with a path load through this page's own TextureLoader, and Destroy releases them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlbumThumbsView {
	private CHScreen screen;
	private List<AlbumRes> albumRess;
	private List<Texture> thumbsTexs;
	private List<Rect> thumbsRects;
	private List<Rect> selectRects;
	private float imageWidth;
	private float xOffset;
	private float yOffset;
	private int xCount;	
	private int yCount;	
	private bool editing;
	private List<bool> selectedItems;
	private TextureLoader textureLoader = new TextureLoader();
	private int pageIndex;
	
	/// <summary>
	/// Entries with a Thumb string get the loader's returned texture now, and their slot is
	/// overwritten when the load callback fires. Entries without one use their fixed Texture
	/// directly.
	/// </summary>
	public AlbumThumbsView (List<AlbumRes> _albumRess, CHScreen _screen, int _pageIndex, float _imageWidth, float _xOffset, float _yOffset, int _xCount, int _yCount) {
		this.albumRess = _albumRess;
		this.screen = _screen;
		this.pageIndex = _pageIndex;
		this.imageWidth = _imageWidth;
		this.xOffset = _xOffset;
		this.yOffset = _yOffset;
		this.xCount =  _xCount;
		this.yCount = _yCount;
		this.thumbsTexs = new List<Texture>(_albumRess.Count);
		this.thumbsRects = new List<Rect> (_albumRess.Count);		
		this.selectedItems = new List<bool>(_albumRess.Count);
		this.selectRects = new List<Rect>(_albumRess.Count);			
		for (int i = 0; i < _albumRess.Count; i++) {
			if(!string.IsNullOrEmpty(_albumRess[i].Thumb)) {
				// Copies i so that each callback writes to its own slot instead of the loop
				// variable's final value.
				int index = i;
				thumbsTexs.Add(textureLoader[_albumRess[i].Thumb, t=>thumbsTexs[index] = t, Priority.Normal]);
			}
			else 
				thumbsTexs.Add(_albumRess[i].Texture);
			thumbsRects.Add(new Rect());
			selectRects.Add(new Rect());
			this.selectedItems.Add(_albumRess[i].Selected);
		}
	}
	
	public List<bool> SelectedItems	{
		get { return selectedItems; }
		set { selectedItems = value; }
	}
	
	public List<Rect> ThumbsRects {		
		get { return this.thumbsRects; }	
	}
	
	public int PageIndex {
		get { return pageIndex; }
	}
	
	/// <summary>
	/// Nothing is appended until the loader calls back. Then all five lists grow together by one
	/// slot, which starts unselected.
	/// </summary>
	public void AddThumb(AlbumRes _albumRes) {
		var thumb = textureLoader[_albumRes.Thumb, t=>{
			thumbsTexs.Add(t);
			albumRess.Add(_albumRes);
			thumbsRects.Add(new Rect());
			selectedItems.Add(false);
			selectRects.Add(new Rect());
		}, Priority.Normal];
		GameObject.Destroy(thumb);
	}
	
	public void Display(bool editing, Texture select, Texture unselect) {
		for (int rowIndex = 0; rowIndex < yCount; rowIndex++) {
			for (int columnIndex = 0; columnIndex < xCount; columnIndex++) {
				if(rowIndex * xCount + columnIndex >= albumRess.Count) break;	
				// Pages stack vertically with a stride of the screen height minus the 128-unit
				// header. For example, with height 960, yOffset 50.5 and width 210, row 1 on page
				// 1 starts at y = 832 + 101 + 210 = 1143.
				thumbsRects[rowIndex * xCount + columnIndex] = screen.CanvasRect(xOffset * (columnIndex + 1) + imageWidth * columnIndex, pageIndex * (screen.Height - 128) + yOffset * (rowIndex + 1) + imageWidth * rowIndex, imageWidth, imageWidth);				
				GUI.DrawTexture(thumbsRects[rowIndex * xCount + columnIndex], thumbsTexs[rowIndex * xCount + columnIndex], ScaleMode.ScaleAndCrop);				
			}
		}
		if(editing) {
			for (int rowIndex = 0; rowIndex < yCount; rowIndex++) {
				for (int columnIndex = 0; columnIndex < xCount; columnIndex++) {
					if(rowIndex * xCount + columnIndex >= albumRess.Count) break;
					// The first two slots of page 0 get no marker.
					if(pageIndex == 0 && columnIndex < 2 && rowIndex == 0) continue;
					// The 96-unit marker sits 12 units in from the thumbnail's right edge and 10
					// units down from its top.
					selectRects[rowIndex * xCount + columnIndex] = screen.CanvasRect(xOffset * (columnIndex + 1) + imageWidth * columnIndex + (imageWidth - 108), pageIndex * (screen.Height - 128) + yOffset * (rowIndex + 1) + imageWidth * rowIndex + 10, 96, 96);
					GUI.DrawTexture(selectRects[rowIndex * xCount + columnIndex], selectedItems[rowIndex * xCount + columnIndex] ? select : unselect);
				}
			}
		}
	}
	
	public void Destroy() {
		textureLoader.DestroyTexture();
	}
}
