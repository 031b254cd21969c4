// Stand-in for Unity's asset types: textures (pixels, PNG/JPG in and out), fonts, text assets, audio clips and the audio source.
using System;
using System.IO;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	// Pixels are kept bottom row first, as Unity does (y = 0 is the bottom of the image).
	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c;
		}

		// Bilinear sample at normalised coordinates (0..1), edges clamped.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		public Color32[] GetPixels32(int miplevel = 0) => (Color32[])pixels.Clone();

		public void SetPixels32(Color32[] colors, int miplevel = 0)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels32: wrong number of pixels");
			Array.Copy(colors, pixels, colors.Length);
		}

		public void Apply() { }

		// Decodes PNG/JPG bytes into this texture, resizing it; false (texture unchanged) when they are no image.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null) return false;
			width = img.Width;
			height = img.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
				}
			return true;
		}

		byte[] Rgba()
		{
			var data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			return data;
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			var ms = new MemoryStream();
			new ImageWriter().WriteJpg(Rgba(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
			return ms.ToArray();
		}

		internal static Texture2D FromBytes(byte[] data, string name)
		{
			var t = new Texture2D(0, 0);
			if (!t.LoadImage(data)) return null;
			t.name = name;
			return t;
		}
	}

	// Nothing renders here: only the size of the target.
	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width; this.height = height; this.depth = depth; this.format = format;
		}
	}

	public class Font : Object { }

	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		public TextAsset(byte[] bytes, string name) { this.bytes = bytes; this.name = name; }
		public string text => Decode(bytes);

		internal static string Decode(byte[] b)
		{
			string s = Encoding.UTF8.GetString(b);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}
	}

	// Sound is not played: a clip only knows its format and length, read from a WAV header.
	public class AudioClip : Object
	{
		public int frequency { get; private set; }
		public int samples { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0;

		// Null when the bytes are no RIFF/WAVE file.
		internal static AudioClip FromWav(byte[] d, string name)
		{
			if (d == null || d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return null;
			int channels = 0, rate = 0, bits = 0, dataSize = -1;
			for (int p = 12; p + 8 <= d.Length;)
			{
				string id = Encoding.ASCII.GetString(d, p, 4);
				int size = BitConverter.ToInt32(d, p + 4);
				if (id == "fmt " && p + 24 <= d.Length)
				{
					channels = BitConverter.ToInt16(d, p + 10);
					rate = BitConverter.ToInt32(d, p + 12);
					bits = BitConverter.ToInt16(d, p + 22);
				}
				else if (id == "data") { dataSize = Math.Min(size, d.Length - p - 8); break; }
				p += 8 + size + (size & 1);
			}
			if (channels <= 0 || rate <= 0 || bits <= 0 || dataSize < 0) return null;
			return new AudioClip { name = name, frequency = rate, samples = dataSize / (channels * ((bits + 7) / 8)) };
		}
	}

	// Silent: it keeps the play position in game time (Time.time). Logs nothing.
	public class AudioSource : Behaviour
	{
		AudioClip current;
		public bool loop;
		public float volume = 1;
		bool playing;
		double startTime, oneShotsEnd;
		float pausedAt;

		// A new clip stops the old one and starts at 0.
		public AudioClip clip
		{
			get => current;
			set { if (value != current) { current = value; playing = false; pausedAt = 0; } }
		}

		double Elapsed => Time.now - startTime;
		bool Running => playing && clip && (loop || Elapsed < clip.length - 1e-4);
		public bool isPlaying => Running || Time.now < oneShotsEnd - 1e-4;
		// seconds into the clip; 0 once it has ended
		float Position => !playing ? pausedAt : !Running ? 0 : (float)(loop && clip.length > 0 ? Elapsed % clip.length : Elapsed);

		public int timeSamples
		{
			get => clip ? (int)(Position * clip.frequency + 1e-3) : 0;
			set
			{
				pausedAt = clip && clip.frequency > 0 ? (float)value / clip.frequency : 0;
				startTime = Time.now - pausedAt;
			}
		}

		public void Play()
		{
			if (!clip) return;
			startTime = Time.now - (playing || pausedAt >= clip.length ? 0 : pausedAt);
			playing = true;
		}

		public void Stop() { playing = false; pausedAt = 0; oneShotsEnd = 0; }

		public void Pause()
		{
			pausedAt = Position;
			playing = false;
		}

		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip) oneShotsEnd = Math.Max(oneShotsEnd, Time.now + clip.length);
		}
	}
}
