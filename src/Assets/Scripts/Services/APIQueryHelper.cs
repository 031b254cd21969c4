/*
 * Each public call hands its path and name/value pairs to Get, which builds the query string and
 * starts Request as a coroutine on EngineBehaviour's kept runner. Request waits for the WWW,
 * parses the body with JsonMapper, or passes it on as text when the callback takes a string,
 * reports any failure through SDKEvents.ErrorHandle and then still calls back. Music queries
 * remember the musicRound they started in, so an answer that arrives after CancelRequest is thrown
 * away. UrlPrefix is read as each request starts, so it must be set before the first call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using com.SoltaTra.Model;
using LitJson;
using UnityEngine;

// The game's server calls: a GET to UrlPrefix + path, answered on a later frame (null on an error).
public static class APIQueryHelper
{
	public static string UrlPrefix;
	static int musicRound; // CancelRequest moves it on: older music answers are dropped

	public static void QueryEarlyLearningInfo(Action<EarlyLearningInfo> callback, string flag)
	{
		Get("/info", callback, false, "flag", flag, "deviceId", ConfigHelper.DeviceId, "deviceModel", ConfigHelper.DeviceModel,
			"platform", ConfigHelper.Platform, "version", ConfigHelper.Version, "source", ConfigHelper.Source, "clicks", ConfigHelper.Clicks);
	}

	public static void AwardPoints(int points, string remark, Action<string> callback)
	{
		Get("/award", callback, false, "points", points, "remark", remark);
	}

	public static void ContentPurchase(string ids, int type, Action<List<string>> callback)
	{
		Get("/purchase", callback, false, "ids", ids, "type", type);
	}

	public static void ContentPurchase(string phone, string code, string ids, int type, Action<List<string>> callback)
	{
		Get("/purchasebyphone", callback, false, "phone", phone, "code", code, "ids", ids, "type", type);
	}

	public static void SengSMS(string phone, Action<string> callback)
	{
		Get("/sms", callback, false, "phone", phone);
	}

	public static void QueryMusic(int page, int categoryId, Action<List<Song>> callback)
	{
		Get("/music", callback, true, "page", page, "categoryId", categoryId);
	}

	public static void QueryMusicByName(string where, int categoryId, Action<List<Song>> callback)
	{
		Get("/musicbyname", callback, true, "where", where, "categoryId", categoryId);
	}

	public static void QueryRealUrl(string path, Action<Dictionary<string, string>> callback)
	{
		Get("/realurl", callback, false, "path", path);
	}

	public static void Feedback(string text, Action<string> callback)
	{
		Get("/feedback", callback, false, "text", text);
	}

	public static void CancelRequest()
	{
		musicRound++;
	}

	// query: name, value, name, value...
	static void Get<T>(string path, Action<T> callback, bool music, params object[] query) where T : class
	{
		// Names go in as they are, while values are converted with the invariant culture and then
		// escaped, so AwardPoints(5, "a b", cb) asks for "/award?points=5&remark=a%20b"; the pairs
		// must be complete, since query[i + 1] is read for every name.
		for (int i = 0; i < query.Length; i += 2)
			path += (i == 0 ? "?" : "&") + query[i] + "=" + Uri.EscapeDataString(Convert.ToString(query[i + 1], CultureInfo.InvariantCulture));
		// Requests that aren't music get round -1, which Request never drops.
		EngineBehaviour.Runner.StartCoroutine(Request(UrlPrefix + path, callback, music ? musicRound : -1));
	}

	static IEnumerator Request<T>(string url, Action<T> callback, int round) where T : class
	{
		WWW www = new WWW(url);
		yield return www;
		// A music request started at round 3 whose answer arrives after CancelRequest has raised
		// musicRound to 4 ends here, with no error report and no callback.
		if (round >= 0 && round != musicRound)
		{
			www.Dispose();
			yield break;
		}
		T result = null;
		string unreadable = null;
		if (string.IsNullOrEmpty(www.error))
		{
			try
			{
				result = typeof(T) == typeof(string) ? (T)(object)www.text : JsonMapper.ToObject<T>(www.text);
			}
			catch (Exception e)
			{
				unreadable = e.Message;
			}
		}
		int status;
		// Checked in order: first a parse failure; then an HTTP error whose text begins with a
		// number, such as "403 Forbidden", where the server's own body is shown with that number;
		// then any other null result, which is reported as a network failure.
		if (unreadable != null)
			SDKEvents.ErrorHandle(-1, unreadable); // an answer that isn't what was asked for
		else if (result == null && !string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text) && int.TryParse(www.error.Split(' ')[0], out status))
			SDKEvents.ErrorHandle(status, www.text); // the server's refusal, as it said it
		else if (result == null)
			SDKEvents.ErrorHandle(10000, "连接网络失败，请确保您的设备已连接网络！\nConnect to the network fails, make sure your device is connected to the network!");
		www.Dispose();
		callback(result);
	}
}
