using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

// Assets by name, from the Resources folder or from a downloaded bundle
public abstract class CHResources
{
	public abstract T GetObject<T>(string name) where T : Object;

	// every asset in the folder, in numeric-aware name order (frames 0…14)
	public abstract T[] LoadAll<T>(string folder) where T : Object;

	public Texture GetTexture(string name)
	{
		return GetObject<Texture>(name);
	}

	public Texture2D GetTexture2D(string name)
	{
		return GetObject<Texture2D>(name);
	}

	// null when absent
	public GameObject TryGetGameObject(string name)
	{
		return GetObject<GameObject>(name);
	}

	protected static T[] Sorted<T>(IEnumerable<T> assets) where T : Object
	{
		return assets.OrderBy(m => Regex.Replace(m.name, @"\d+", d => d.Value.PadLeft(10, '0')), System.StringComparer.Ordinal).ToArray();
	}
}

public class LocalResources : CHResources
{
	string folder;

	public LocalResources(string folder)
	{
		this.folder = folder;
	}

	public override T GetObject<T>(string name)
	{
		return Resources.Load<T>(folder + "/" + name);
	}

	public override T[] LoadAll<T>(string folder)
	{
		return Sorted(Resources.LoadAll<T>(this.folder + "/" + folder));
	}
}

public class WebResources : CHResources
{
	AssetBundle bundle;

	public WebResources(AssetBundle bundle)
	{
		this.bundle = bundle;
	}

	public override T GetObject<T>(string name)
	{
		return bundle.LoadAsset<T>(name);
	}

	// a bundle's frames are named by their number
	public override T[] LoadAll<T>(string folder)
	{
		List<T> assets = new List<T>();
		T asset;
		while ((asset = GetObject<T>(folder + "/" + assets.Count)) != null)
		{
			assets.Add(asset);
		}
		return assets.ToArray();
	}
}
