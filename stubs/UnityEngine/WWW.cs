// Stand-in for Unity's WWW: file:// and http(s):// downloads in deterministic game time.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// file:// is done from the next frame. http(s):// is fetched in the background, but in game time
	// progress rises 0.04 a frame from creation and it is done after 25 frames (the isDone check
	// at that point waits for the fetch). error: null when fine, "404 Not Found" for an HTTP error
	// status (the body stays in bytes/text), the exception message when the connection fails.
	public class WWW : IDisposable
	{
		const int HttpFrames = 25;
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string url;
		readonly int startFrame;
		readonly bool http;
		readonly Task fetch;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] data = new byte[0];
		string err;
		bool disposed;
		AssetBundle bundle;

		public WWW(string url)
		{
			this.url = url;
			startFrame = Time.frameCount;
			http = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
			if (http) fetch = Fetch(cancel.Token);
			else ReadFile();
		}

		void ReadFile()
		{
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
		}

		async Task Fetch(CancellationToken token)
		{
			try
			{
				using var response = await client.GetAsync(url, token).ConfigureAwait(false);
				data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { err ??= e.Message; }
		}

		int Frames => Time.frameCount - startFrame;

		public bool isDone
		{
			get
			{
				if (disposed) return true;
				if (!http) return Frames >= 1;
				if (Frames < HttpFrames) return false;
				fetch.Wait();
				return true;
			}
		}

		public float progress => isDone ? 1 : http ? Math.Min(1f, Frames * 0.04f) : 0;

		public string error => isDone ? err : null;

		public byte[] bytes => isDone ? data : new byte[0];

		public string text => TextAsset.Decode(bytes);

		public Texture2D texture => isDone ? Texture2D.FromBytes(data, Name) : null;

		public AssetBundle assetBundle => bundle ??= isDone && err == null ? AssetBundle.FromZip(data) : null;

		public AudioClip GetAudioClip(bool threeD, bool stream) => isDone ? AudioClip.FromWav(data, Name) : null;

		string Name => Path.GetFileNameWithoutExtension(url.Split('?')[0]);

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			if (err == null && http && !fetch.IsCompleted) err = "aborted";
			cancel.Cancel();
		}
	}
}
