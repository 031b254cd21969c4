// Stands in for the ads/offers-wall SDK and the device camera plugin: no ads here, the host gives the photos.
using System;
using System.Collections;
using UnityEngine;

public static class AdsPlugin
{
	// The path of the picture the next TakePhoto gives (set by the host; used once). Null: cancelled.
	public static string NextPhoto;

	public static event Action<string> OnTakePhotoFinished;

	public static void SpendPoints(int points)
	{
		Debug.Log("AdsPlugin.SpendPoints " + points);
	}

	public static void ShowOffersWall()
	{
		Debug.Log("AdsPlugin.ShowOffersWall");
	}

	public static void TakePhoto(bool camera)
	{
		Debug.Log("AdsPlugin.TakePhoto " + (camera ? "camera" : "album"));
		PluginLater.Run("AdsPlugin", delegate
		{
			string path = NextPhoto;
			NextPhoto = null;
			Debug.Log("AdsPlugin.TakePhoto finished " + (path ?? "(cancelled)"));
			if (OnTakePhotoFinished != null)
				OnTakePhotoFinished(path);
		});
	}
}

// Runs a plugin's answer on the next frame from a hidden object of its own.
class PluginLater : MonoBehaviour
{
	public static void Run(string name, Action answer)
	{
		var later = new GameObject(name).AddComponent<PluginLater>();
		later.StartCoroutine(later.Answer(answer));
	}

	IEnumerator Answer(Action answer)
	{
		yield return null;
		Destroy(gameObject);
		answer();
	}
}
