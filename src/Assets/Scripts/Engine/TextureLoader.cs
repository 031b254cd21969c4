using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Textures from urls (file:// or http): a 1x1 clear placeholder at once, the texture when loaded
public class TextureLoader
{
	List<Texture2D> loaded = new List<Texture2D>();

	public Texture2D this[string url, Action<Texture2D> done, Priority priority]
	{
		get
		{
			EngineBehaviour.Runner.StartCoroutine(Load(url, done));
			return new WebTexture().texture;
		}
	}

	// a failed load leaves the placeholder
	IEnumerator Load(string url, Action<Texture2D> done)
	{
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
		if (texture)
		{
			loaded.Add(texture);
			done(texture);
		}
		www.Dispose();
	}

	public void DestroyTexture()
	{
		foreach (Texture2D texture in loaded)
		{
			UnityEngine.Object.Destroy(texture);
		}
		loaded.Clear();
	}
}
