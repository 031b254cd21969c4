// Stand-in for Unity's Resources and AssetBundle: assets read from files (a folder or a zip) by name and type.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	// What a file holds, by its extension: .png/.jpg Texture2D, .txt/.json TextAsset, .wav AudioClip,
	// .ttf/.otf Font, NAME.prefab.json a prefab (an inactive template GameObject).
	static class AssetFile
	{
		public static Type Kind(string file, out string name)
		{
			string f = Path.GetFileName(file), lower = f.ToLowerInvariant();
			if (lower.EndsWith(".prefab.json")) { name = f.Substring(0, f.Length - 12); return typeof(GameObject); }
			name = Path.GetFileNameWithoutExtension(f);
			switch (Path.GetExtension(lower))
			{
				case ".png": case ".jpg": case ".jpeg": return typeof(Texture2D);
				case ".txt": case ".json": return typeof(TextAsset);
				case ".wav": return typeof(AudioClip);
				case ".ttf": case ".otf": return typeof(Font);
				default: return null;
			}
		}

		public static Object Make(Type kind, string name, byte[] data)
		{
			if (kind == typeof(Texture2D)) return Texture2D.FromBytes(data, name);
			if (kind == typeof(TextAsset)) return new TextAsset(data, name);
			if (kind == typeof(AudioClip)) return AudioClip.FromWav(data, name);
			if (kind == typeof(Font)) return new Font { name = name };
			return Prefab.Build(TextAsset.Decode(data), name);
		}
	}

	public static class Resources
	{
		// Loaded assets by file path: the same object each time, until it is destroyed.
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root => Host.ResourcesPath ?? "";

		static IEnumerable<(string file, Type kind, string name)> Files(string folder)
		{
			string dir = Path.Combine(Root, folder ?? "");
			if (!Directory.Exists(dir)) yield break;
			foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				Type kind = AssetFile.Kind(f, out string name);
				if (kind != null) yield return (f, kind, name);
			}
		}

		static Object Get(string file, Type kind, string name)
		{
			if (cache.TryGetValue(file, out Object o) && o) return o;
			return cache[file] = AssetFile.Make(kind, name, File.ReadAllBytes(file));
		}

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type type)
		{
			string name = Path.GetFileName(path);
			foreach (var f in Files(Path.GetDirectoryName(path)))
				if (string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(f.kind))
				{
					Object o = Get(f.file, f.kind, f.name);
					if (o) return o;
				}
			return null;
		}

		// The assets directly in the folder that fit T, by file name.
		public static T[] LoadAll<T>(string folder) where T : Object =>
			Files(folder).Where(f => typeof(T).IsAssignableFrom(f.kind)).Select(f => Get(f.file, f.kind, f.name) as T).Where(o => o).ToArray();

		public static void UnloadUnusedAssets() { }
	}

	// A zip of asset files; names are paths inside the zip without the extension ("picture/3"),
	// a bare file name finds a file in any folder.
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static AssetBundle FromZip(byte[] data)
		{
			try
			{
				var b = new AssetBundle();
				using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
				foreach (var e in zip.Entries)
				{
					if (e.FullName.EndsWith("/")) continue;
					var ms = new MemoryStream();
					using (var s = e.Open()) s.CopyTo(ms);
					b.files[e.FullName.Replace('\\', '/')] = ms.ToArray();
				}
				return b;
			}
			catch (InvalidDataException) { return null; }
		}

		Object Get(string path, Type kind, string name)
		{
			if (loaded.TryGetValue(path, out Object o) && o) return o;
			return loaded[path] = AssetFile.Make(kind, name, files[path]);
		}

		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

		public Object LoadAsset(string name, Type type)
		{
			// The exact path first, then a file of that name in a folder.
			for (int pass = 0; pass < 2; pass++)
				foreach (string path in files.Keys.OrderBy(p => p, StringComparer.Ordinal))
				{
					Type kind = AssetFile.Kind(path, out string n);
					if (kind == null || !type.IsAssignableFrom(kind)) continue;
					string key = path.Substring(0, path.Length - Path.GetFileName(path).Length) + n;
					if (pass == 0 ? !string.Equals(key, name, StringComparison.OrdinalIgnoreCase) : !key.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase)) continue;
					Object o = Get(path, kind, n);
					if (o) return o;
				}
			return null;
		}

		// Afterwards the bundle is gone (null); unloadAllLoadedObjects also destroys what it gave.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in loaded.Values) if (o) DestroyImmediate(o);
			loaded.Clear();
			files.Clear();
			destroyed = true;
		}
	}
}
