// Stands in for UnityEngine.Object: names, destroy at frame end, null-when-destroyed, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string n;
		internal bool destroyed;
		public virtual string name { get { return n; } set { n = value; } }

		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { if (o && !Runtime.doomed.Contains(o)) Runtime.doomed.Add(o); }
		/// <summary>
		/// The delay is ignored and the object goes at the end of this frame, while Unity waits the
		/// given seconds.
		/// </summary>
		public static void Destroy(Object o, float delay) { Destroy(o); }
		public static void DestroyImmediate(Object o) { Runtime.DestroyNow(o); }
		/// <summary>
		/// The flag is ignored here; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets) { Runtime.DestroyNow(o); }
		/// <summary>
		/// Does nothing here; Unity moves the object so that it survives scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type t)
		{
			foreach (var g in Runtime.objects)
				if (g.activeInHierarchy)
				{
					if (t.IsInstanceOfType(g)) return g;
					foreach (var c in g.components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
				}
			return null;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

		// GameObjects (and a component's GameObject) are copied with their hierarchy and components;
		// references inside the copied hierarchy point to the copies. Other objects: a memberwise copy.
		static Object Clone(Object o, Vector3? position, Quaternion? rotation)
		{
			if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
			var g = o as GameObject ?? (o as Component)?.gameObject;
			if (g == null)
			{
				var copy = (Object)o.MemberwiseClone();
				copy.name = o.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = Copy(g, map);
			root.name = g.name + "(Clone)";
			root.self = g.self || g.template;
			if (position != null) root.transform.localPosition = position.Value;
			if (rotation != null) root.transform.rotation = rotation.Value;
			foreach (var p in map)
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
			root.template = false;
			if (root.activeInHierarchy) Runtime.Activate(root);
			return map[o];
		}

		static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
		{
			var d = new GameObject(s.name) { template = true, self = s.self };
			map[s] = d;
			var st = s.transform; var dt = d.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localEulerAngles = st.localEulerAngles; dt.rotation = st.rotation;
			foreach (var c in s.components)
				if (!(c is Transform) && !c.destroyed)
				{
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					d.Attach(n);
					map[c] = n;
				}
			foreach (var child in st.children)
			{
				var cd = Copy(child.gameObject, map);
				cd.template = false;
				cd.transform.p = dt;
				dt.children.Add(cd.transform);
			}
			return d;
		}

		static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
		{
			// Every instance field, private and non-serialized ones too, is copied; Unity's
			// Instantiate carries over only serialized fields.
			for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(d, Remap(f.GetValue(s), map));
			if (s is Behaviour b) ((Behaviour)d).on = b.on;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var r) ? r : v;
			if (v is Array a)
			{
				var c = (Array)a.Clone();
				for (int i = 0; a.Rank == 1 && i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
				return c;
			}
			if (v is IDictionary d && v.GetType().IsGenericType)
			{
				var c = (IDictionary)Activator.CreateInstance(v.GetType());
				foreach (DictionaryEntry e in d) c[e.Key] = Remap(e.Value, map);
				return c;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var c = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) c.Add(Remap(e, map));
				return c;
			}
			return v;
		}
	}
}
