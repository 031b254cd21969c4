using System;
using System.Collections;
using UnityEngine;

public delegate void IsDoneEventHandler(IsDoneEventArgs e);

public class IsDoneEventArgs : EventArgs
{
	public AssetBundle assetBundle;
}

// Downloads one asset bundle at a time, keeping a copy in the cache folder
public class MJAssetsManager
{
	WWW www;
	AssetBundle bundle;

	public event IsDoneEventHandler isDoneEvent;

	// 0…1 while loading, -1 when idle
	public float Progress { get { return www != null ? www.progress : -1f; } }

	// cache: load the kept copy when there is one; save: keep the download
	public IEnumerator DownLoadAsset(string url, bool cache, bool save)
	{
		// The cache file is named by the hash of the URL, so one URL always maps to the same kept
		// copy.
		string path = CHPath.TemporaryCacheFilePath + Md5Hash.GetMd5Hash(url);
		bool cached = cache && IOHandle.Exists(path);
		WWW loader = www = new WWW(cached ? "file://" + path : url);
		// The loop also ends when DisposeAssets or a newer download replaces www; that superseded
		// load then returns without raising isDoneEvent.
		while (www == loader && !loader.isDone)
		{
			yield return null;
		}
		if (www != loader)
		{
			yield break;
		}
		// Cleared before the event, so Progress reads -1 once a load has ended.
		www = null;
		if (!string.IsNullOrEmpty(loader.error))
		{
			SDKEvents.ErrorHandle(10000, "连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
		}
		else if (save && !cached)
		{
			IOHandle.Save(loader.bytes, path);
		}
		bundle = loader.assetBundle; // null after a failure: the listeners stop waiting
		loader.Dispose();
		if (isDoneEvent != null)
		{
			isDoneEvent(new IsDoneEventArgs { assetBundle = bundle });
		}
	}

	// stops a download and unloads the last bundle
	public void DisposeAssets()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
		if (bundle)
		{
			bundle.Unload(false);
			bundle = null;
		}
	}
}
