/*
 * Pairs a texture with a loaded flag that starts false; the default texture is one transparent
 * white pixel.
 */
using UnityEngine;

public class WebTexture{
	public Texture2D texture;
	public bool loaded;
	public WebTexture()
	{
		this.texture = new Texture2D(1,1);
		this.texture.SetPixel(0,0,new Color(1.0f,1.0f,1.0f,0.0f));
		this.texture.Apply();
		loaded = false;
	}

	public WebTexture(Texture2D texture)
	{
		this.texture = texture;
		loaded = false;
	}
}
