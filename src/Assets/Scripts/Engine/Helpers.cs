/*
 * Small static wrappers used across the game: the app's folder paths, MD5 hex text, file
 * operations, URL file names, a mouse raycast and full-screen movie playback.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// The app's data and cache folders, with a trailing "/"
public static class CHPath
{
	/// <summary>
	/// The trailing slash lets callers append a file name directly.
	/// </summary>
	public static string PersistentDataFilePath { get { return Application.persistentDataPath + "/"; } }

	public static string TemporaryCacheFilePath { get { return Application.temporaryCachePath + "/"; } }
}

public static class Md5Hash
{
	// lower-case hex MD5 of the UTF-8 text
	public static string GetMd5Hash(string text)
	{
		// The result is always 32 lower-case hex characters.
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
	}
}

public static class IOHandle
{
	public static bool Exists(string path)
	{
		// This is true for a file or a folder at the path.
		return File.Exists(path) || Directory.Exists(path);
	}

	public static void CreateDirectory(string path)
	{
		Directory.CreateDirectory(path);
	}

	public static void Delete(string path)
	{
		File.Delete(path);
	}

	public static void Save(byte[] bytes, string path)
	{
		// Missing parent folders are created first, so saving into a new cache subfolder works.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, bytes);
	}

	public static string GetFileName(string url)
	{
		// For "a/b.png?v=2", this returns "b.png", and GetExtension returns ".png".
		return Path.GetFileName(UrlPath(url));
	}

	public static string GetExtension(string url)
	{
		return Path.GetExtension(UrlPath(url));
	}

	// the url without its query string
	static string UrlPath(string url)
	{
		int query = url.IndexOf('?');
		return query < 0 ? url : url.Substring(0, query);
	}
}

public static class CHInput
{
	// what the ray from the camera through the mouse hits
	public static bool Raycast(Camera camera, ref RaycastHit hit, float distance)
	{
		return Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, distance);
	}
}

public static class MoviePlayer
{
	public static void PlayMovie(string url, int mode)
	{
		// mode is cast straight to FullScreenMovieControlMode, so callers pass that enum's integer
		// values.
		Handheld.PlayFullScreenMovie(url, Color.black, (FullScreenMovieControlMode)mode);
	}
}
