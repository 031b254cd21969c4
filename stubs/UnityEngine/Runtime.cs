// Stands in for Unity's player loop: the live objects, lifecycle messages by reflection, coroutines and the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction { internal bool done; }

	static class Runtime
	{
		internal class Routine
		{
			public MonoBehaviour owner; public string name; public IEnumerator root;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public Coroutine handle = new Coroutine();
			public object wait; public int frame; public double until;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>(); // all but Transforms, in creation order
		internal static List<Object> doomed = new List<Object>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			objects.Clear(); components.Clear(); doomed.Clear(); routines.Clear();
		}

		// a method of the type or its bases, private ones too
		internal static MethodInfo Method(Type t, string name, int args)
		{
			var key = (t, name, args);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var b = t; b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && m == null; b = b.BaseType)
					foreach (var x in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && x.GetParameters().Length == args) { m = x; break; }
				methods[key] = m;
			}
			return m;
		}

		internal static object Call(Component c, string name, params object[] args)
		{
			var m = Method(c.GetType(), name, args.Length);
			return m == null ? null : Invoke(c, m, args);
		}

		// like the engine: an exception in game code is logged and the frame goes on
		internal static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Report(e, c.GetType().Name + "." + m.Name); return null; }
		}

		static void Report(Exception e, string where)
		{
			var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
			Host.AddLog("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message + (at != null ? " " + at : ""));
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
			if (c.On && !c.destroyed) Call(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (now && !was) Activate(g);
			else if (was && !now) Deactivate(g);
		}

		internal static void Activate(GameObject g)
		{
			foreach (var c in g.components.ToArray()) if (!c.destroyed && !(c is Transform)) Wake(c);
			foreach (var t in g.transform.children.ToArray()) if (t.gameObject.self) Activate(t.gameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (var c in g.components.ToArray())
			{
				if (c.awoken && c.On && !c.destroyed) Call(c, "OnDisable");
				if (c is MonoBehaviour m) Stop(m, r => true);
			}
			foreach (var t in g.transform.children.ToArray()) if (t.gameObject.self) Deactivate(t.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				foreach (var t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
				bool active = g.activeInHierarchy;
				foreach (var c in g.components.ToArray()) Kill(c, active);
				g.destroyed = true;
				g.transform.p?.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (o is Component c)
			{
				if (c is Transform) return;
				Kill(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(Component c, bool active)
		{
			if (c.destroyed) return;
			if (active && c.awoken && c.On) Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
			components.Remove(c);
			if (c is MonoBehaviour m) Stop(m, r => true);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, name = name, root = e };
			r.stack.Push(e);
			routines.Add(r);
			Step(r);
			return r.handle;
		}

		internal static void Stop(MonoBehaviour owner, Func<Routine, bool> which)
		{
			foreach (var r in routines.ToArray()) if (r.owner == (object)owner && which(r)) End(r);
		}

		static void End(Routine r) { r.handle.done = true; r.stack.Clear(); routines.Remove(r); }

		// runs the routine to its next wait; a yielded IEnumerator runs nested at once
		static void Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				var e = r.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Report(x, r.owner.GetType().Name + " coroutine"); End(r); return; }
				if (r.stack.Count == 0) return; // stopped while it ran
				if (!more) { r.stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator n && !(y is WWW)) { r.stack.Push(n); continue; }
				r.wait = y; r.frame = Time.frameCount;
				if (y is WaitForSeconds w) r.until = Time.now + w.seconds;
				return;
			}
			End(r);
		}

		static bool Ready(Routine r)
		{
			if (Time.frameCount <= r.frame) return false;
			switch (r.wait)
			{
				case WaitForSeconds _: return Time.now >= r.until - 1e-4;
				case WWW w: return w.isDone;
				case Coroutine c: return c.done;
				// WaitForFixedUpdate, null and any other value resume on the next frame here;
				// Unity resumes a WaitForFixedUpdate after the next physics step.
				default: return true;
			}
		}

		static void Each(string message)
		{
			foreach (var c in components.ToArray()) if (c.started && c.Live) Call(c, message);
		}

		internal static void Frame()
		{
			Time.frameCount++;
			for (int round = 0; round < 10; round++) // Start, also of components that a Start adds
			{
				var pending = components.Where(c => !c.started && c.awoken && c.Live).ToList();
				if (pending.Count == 0) break;
				foreach (var c in pending)
				{
					if (c.started || !c.Live) continue;
					c.started = true;
					if (Call(c, "Start") is IEnumerator e && c is MonoBehaviour m) m.StartCoroutine(e);
				}
			}
			// No FixedUpdate is sent here; Unity calls it at a fixed time step alongside Update.
			Each("Update");
			foreach (var r in routines.ToArray())
				if (r.stack.Count > 0 && Ready(r)) Step(r);
			Each("LateUpdate");
			GUI.Passes(components.OfType<MonoBehaviour>().Where(m => m.started && Method(m.GetType(), "OnGUI", 0) != null).ToList());
			while (doomed.Count > 0)
			{
				var o = doomed[0];
				doomed.RemoveAt(0);
				DestroyNow(o);
			}
			Input.EndFrame();
		}

		internal static void Pause(bool paused)
		{
			foreach (var c in components.ToArray()) if (c.awoken && !c.destroyed) Call(c, "OnApplicationPause", paused);
		}

		internal static void Shutdown()
		{
			// No OnApplicationQuit is sent before the objects are destroyed; Unity sends it to the
			// behaviours before tearing the scene down.
			foreach (var g in objects.ToArray()) if (g.transform.p is null) DestroyNow(g);
			doomed.Clear();
		}
	}
}
