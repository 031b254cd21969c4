/*
 * Loads one album page's picture through its own TextureLoader and keeps it with the page index,
 * so Destroy can release that loader's texture when the page leaves the cache.
 */
using UnityEngine;
using com.SoltaTra.Model;

public class PictureModel
{
	TextureLoader textureLoader;
	int pageIndex;
	Texture texture;
	
	public PictureModel (string _path, int _pageIndex)
	{
		textureLoader = new TextureLoader();
        texture = textureLoader[_path, t => {texture = t;}, Priority.Normal];
		pageIndex = _pageIndex;
	}
	
	public int PageIndex
	{
		get
		{
			return pageIndex;
		}
	}
	
	public Texture Texture
	{
		get
		{
			return texture;
		}
	}
	
	public void Destroy ()
	{
		textureLoader.DestroyTexture();
	}
}
