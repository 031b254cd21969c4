// Stands in for UnityEngine.GameObject: components, activation, Find by name or path, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each object's components in a list and registers the object and its non-Transform
	/// components in shared Runtime lists; activity follows the parent chain, and anything under a
	/// template is never active in hierarchy, while component lookups skip destroyed components and
	/// Find skips objects that are not active in hierarchy.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool self = true;
		// A template (a loaded prefab) is never live: its components don't wake; Instantiate makes live copies.
		internal bool template;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Runtime.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return Up && !Dormant; } }
		// active by the chain of activeSelf (templates included), and under a template
		internal bool Up { get { return self && !destroyed && (transform.p is null || transform.p.gameObject.Up); } }
		bool Dormant { get { return template || (!(transform.p is null) && transform.p.gameObject.Dormant); } }

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			Runtime.ActiveChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (!(c is Transform)) Runtime.components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			if (activeInHierarchy) Runtime.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t)
		{
			foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(l, includeInactive);
			return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}
		void Collect<T>(List<T> l, bool inactive)
		{
			if (!inactive && !Up) return;
			foreach (var c in components) if (!c.destroyed && c is T x) l.Add(x);
			foreach (var t in transform.children) t.gameObject.Collect(l, inactive);
		}

		public void SendMessage(string methodName) { Send(methodName, null, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true); }
		void Send(string methodName, object value, bool withValue)
		{
			bool found = false;
			foreach (var c in components.ToArray())
			{
				if (c.destroyed) continue;
				var m = Runtime.Method(c.GetType(), methodName, withValue ? 1 : 0) ?? Runtime.Method(c.GetType(), methodName, withValue ? 0 : 1);
				if (m == null) continue;
				found = true;
				Runtime.Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
			}
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// "name" finds any active object of that name; "a/b" a path ending there; "/a/b" a path from a root.
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Runtime.objects)
			{
				if (!g.activeInHierarchy) continue;
				var t = g.transform;
				int i = parts.Length - 1;
				for (; i >= 0 && !(t is null) && t.name == parts[i]; i--) t = t.p;
				if (i < 0 && (!name.StartsWith("/") || t is null)) return g;
			}
			return null;
		}
	}
}
