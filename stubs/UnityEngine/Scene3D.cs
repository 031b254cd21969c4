// Stand-in for Unity's plain 3D parts: an orthographic top-down Camera, rays against box colliders, renderers with materials, Animation and TextMesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// Orthographic, looking straight down (-y) from its transform.position. orthographicSize (default 5)
	// is half the visible height in world units, as in Unity: the view spans z = c.z +- size and
	// x = c.x +- size * aspect. World x -> screen x, world z -> screen y (bottom-left origin, pixels
	// of the targetTexture or else the Screen), screen z = the depth below the camera (c.y - world y).
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public RenderTexture targetTexture;
		float setAspect;

		float W => targetTexture ? targetTexture.width : Screen.width;
		float H => targetTexture ? targetTexture.height : Screen.height;

		public float aspect { get => setAspect > 0 ? setAspect : W / H; set => setAspect = value; }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(W / 2 + (p.x - c.x) * W / (2 * orthographicSize * aspect),
				H / 2 + (p.z - c.z) * H / (2 * orthographicSize), c.y - p.y);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - W / 2) * 2 * orthographicSize * aspect / W,
				c.y - s.z, c.z + (s.y - H / 2) * 2 * orthographicSize / H);
		}

		public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), new Vector3(0, -1, 0));
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics
	{
		// Seen from above: the box (position + center, +- size/2 times the world scale) whose x/z holds the
		// ray's origin x/z; of several, the one with the highest top. Rotation is ignored.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = default;
			bool found = false;
			foreach (BoxCollider box in Runtime.components.OfType<BoxCollider>())
			{
				if (!box.enabled || !box.Live) continue;
				Vector3 s = WorldScale(box.transform), half = Vector3.Scale(box.size, s) / 2;
				Vector3 c = box.transform.position + Vector3.Scale(box.center, s);
				half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
				if (Math.Abs(ray.origin.x - c.x) > half.x || Math.Abs(ray.origin.z - c.z) > half.z) continue;
				float top = c.y + half.y;
				if (found && top <= hit.point.y) continue;
				found = true;
				hit = new RaycastHit { collider = box, point = new Vector3(ray.origin.x, top, ray.origin.z), distance = Math.Abs(ray.origin.y - top) };
			}
			return found;
		}

		static Vector3 WorldScale(Transform t)
		{
			Vector3 s = Vector3.one;
			for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
			return s;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		internal Renderer owner;
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
		internal Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		internal Material sharedMaterial;
		Material own;

		// As in Unity: the first use gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (own == null || own.owner != this)
				{
					own = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material("Default-Material (Instance)");
					own.owner = this;
					sharedMaterial = own;
				}
				return own;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class AnimationState
	{
		public string name;
		public float length;
	}

	// No motion: a clip is a name and a length in seconds (from the prefab's "clips").
	// It plays for its length in game time (for ever with WrapMode.Loop or PingPong).
	public class Animation : Behaviour
	{
		internal Dictionary<string, float> clips = new Dictionary<string, float>();
		internal string defaultClip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		string playing;
		double startTime;

		public AnimationState this[string name] => clips.TryGetValue(name, out float len) ? new AnimationState { name = name, length = len } : null;

		public bool isPlaying => playing != null && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || Time.now - startTime < clips[playing] - 1e-4);

		public bool Play() => defaultClip != null && Play(defaultClip);

		public bool Play(string name)
		{
			if (name == null || !clips.ContainsKey(name)) return false;
			playing = name;
			startTime = Time.now;
			return true;
		}

		public void Stop() { playing = null; }

		void OnEnable() { if (playAutomatically) Play(); }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public int fontSize;
	}
}
