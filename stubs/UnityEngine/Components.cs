// Stands in for Unity's Component, Behaviour, MonoBehaviour (coroutines) and Transform (plain hierarchy and positions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		internal bool On { get { return !(this is Behaviour b) || b.on; } }
		internal bool Live { get { return !destroyed && On && gameObject.activeInHierarchy; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (awoken && !destroyed && gameObject.activeInHierarchy) Runtime.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal int guiDepth;

		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Runtime.Method(GetType(), methodName, 1);
			var e = m != null ? Runtime.Invoke(this, m, new[] { value }) : Runtime.Call(this, methodName);
			if (e is IEnumerator r) return Runtime.Start(this, r, methodName);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		public void StopCoroutine(string methodName) { Runtime.Stop(this, r => r.name == methodName); }
		public void StopCoroutine(IEnumerator routine) { Runtime.Stop(this, r => r.stack.Count > 0 && r.root == routine); }
		public void StopCoroutine(Coroutine routine) { Runtime.Stop(this, r => r.handle == routine); }
		public void StopAllCoroutines() { Runtime.Stop(this, r => true); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles { get; set; }
		/// <summary>
		/// In this stub, rotation and localEulerAngles are stored separately and affect neither
		/// each other nor position. In Unity, rotation is the world rotation and follows from the
		/// local Euler angles and those of the parents.
		/// </summary>
		public Quaternion rotation { get; set; } = Quaternion.identity;

		// world = parent's world position + localPosition scaled by the parent's world scale
		Vector3 lossyScale { get { return p is null ? localScale : Mul(p.lossyScale, localScale); } }
		public Vector3 position
		{
			// This stub's position takes only parent positions and scales into account. In Unity,
			// the parent's rotation also turns the local offset.
			get { return p is null ? localPosition : p.position + Mul(localPosition, p.lossyScale); }
			set
			{
				if (p is null) { localPosition = value; return; }
				var s = p.lossyScale; var d = value - p.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		// a new parent keeps the world position
		public Transform parent
		{
			get { return p; }
			set
			{
				var w = position;
				bool was = gameObject.activeInHierarchy;
				if (!(p is null)) p.children.Remove(this);
				p = value;
				if (!(value is null)) value.children.Add(this);
				position = w;
				Runtime.ActiveChanged(gameObject, was);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string path) { return Find(path); }
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t is null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
