// Stand-in for Unity's prefab assets: a JSON placeholder built into an inactive template GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
	// {"name": "Hammer", "position": [x,y,z], "scale": [x,y,z],
	//  "components": [{"type": "Animation", "clips": {"Hit": 0.5}, "playAutomatically": true},
	//                 {"type": "MeshRenderer", "material": "[caizhi]"},
	//                 {"type": "PuzzleModule", "fields": {"myCamera": "Camera", "speed": 2}}],
	//  "children": [ ... ]}
	// "fields" works on any component: a string naming a component type sets the field (or property) to
	// that component found in the prefab, other values (numbers, strings, bools, [x,y(,z)] vectors) as such.
	static class Prefab
	{
		public static GameObject Build(string json, string name)
		{
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			var fields = new List<(Component, JsonElement)>();
			var all = new List<Component>();
			GameObject root = Node(doc.RootElement, null, fields, all);
			root.name = name;
			foreach (var (c, f) in fields)
				foreach (JsonProperty p in f.EnumerateObject())
					Set(c, p.Name, p.Value, all);
			return root;
		}

		static GameObject Node(JsonElement e, Transform parent, List<(Component, JsonElement)> fields, List<Component> all)
		{
			// The root is a template (never live, so nothing wakes); children hang under it.
			var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject") { template = parent == null };
			if (parent != null) { go.transform.p = parent; parent.children.Add(go.transform); }
			if (e.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = Vec(pos);
			if (e.TryGetProperty("scale", out JsonElement sc)) go.transform.localScale = Vec(sc);
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement ce in comps.EnumerateArray())
				{
					string typeName = ce.GetProperty("type").GetString();
					Type t = FindType(typeName) ?? throw new Exception("prefab: no component type " + typeName);
					Component c = go.AddComponent(t);
					all.Add(c);
					if (c is Animation a && ce.TryGetProperty("clips", out JsonElement clips))
					{
						foreach (JsonProperty p in clips.EnumerateObject())
						{
							a.clips[p.Name] = p.Value.GetSingle();
							a.defaultClip ??= p.Name;
						}
						if (ce.TryGetProperty("playAutomatically", out JsonElement pa)) a.playAutomatically = pa.GetBoolean();
					}
					if (c is Renderer r && ce.TryGetProperty("material", out JsonElement m)) r.sharedMaterial = new Material(m.GetString());
					if (ce.TryGetProperty("fields", out JsonElement f)) fields.Add((c, f));
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement ch in children.EnumerateArray()) Node(ch, go.transform, fields, all);
			return go;
		}

		static Vector3 Vec(JsonElement e)
		{
			float[] v = e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
			return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
		}

		static void Set(Component c, string member, JsonElement v, List<Component> all)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			FieldInfo fi = null;
			PropertyInfo pi = null;
			for (Type t = c.GetType(); t != null && fi == null && pi == null; t = t.BaseType)
			{
				fi = t.GetField(member, flags | BindingFlags.DeclaredOnly);
				pi = fi == null ? t.GetProperty(member, flags | BindingFlags.DeclaredOnly) : null;
			}
			Type type = fi?.FieldType ?? pi?.PropertyType ?? throw new Exception("prefab: " + c.GetType().Name + " has no member " + member);
			object value;
			if (v.ValueKind == JsonValueKind.String && !type.IsAssignableFrom(typeof(string)) && FindType(v.GetString()) is Type ct && type.IsAssignableFrom(ct))
				value = all.FirstOrDefault(x => ct.IsInstanceOfType(x));
			else if (v.ValueKind == JsonValueKind.Array)
				value = type == typeof(Vector2) ? (object)(Vector2)Vec(v) : Vec(v);
			else if (type.IsEnum)
				value = Enum.Parse(type, v.ToString());
			else
				value = Convert.ChangeType(v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Number ? v.GetDouble() : (object)v.GetBoolean(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (fi != null) fi.SetValue(c, value);
			else pi.SetValue(c, value);
		}

		// A type by name in the assemblies of the load context that holds this engine: engine types first.
		internal static Type FindType(string name)
		{
			Type t = typeof(Object).Assembly.GetType("UnityEngine." + name);
			if (t != null) return t;
			var assemblies = AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies.ToList();
			// the full name (the game's types are global), else a namespaced type of that name
			t = assemblies.Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
			foreach (Assembly a in assemblies)
			{
				try { t ??= a.GetTypes().FirstOrDefault(x => x.Name == name); }
				catch (ReflectionTypeLoadException) { }
			}
			return t;
		}
	}
}
