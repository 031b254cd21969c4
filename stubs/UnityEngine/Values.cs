// Stand-in for Unity's value types: vectors, Quaternion, Rect, colours, Mathf, Random, AnimationCurve and small enums.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Unity-style value types built on ordinary C# floats and System.Random: vectors, a rotation
	/// that only holds the identity, rectangles, colours, math helpers, a seeded random source and
	/// a Hermite keyframe curve.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => a * d;
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		/// <summary>
		/// Components are compared exactly here, unlike Unity, whose == treats two vectors as equal
		/// when their difference has a squared length below about 1e-10.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public override bool Equals(object o) => o is Vector2 v && v == this;
		public override int GetHashCode() => HashCode.Combine(x, y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		// Turns a towards b by angle and length together; falls back to Lerp when either is zero or they are parallel.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float ma = a.magnitude, mb = b.magnitude;
			if (ma < 1e-5f || mb < 1e-5f) return Lerp(a, b, t);
			Vector3 da = a / ma, db = b / mb;
			float dot = Mathf.Clamp(Dot(da, db), -1, 1);
			Vector3 rel = db - da * dot;
			float mr = rel.magnitude, th = (float)Math.Acos(dot) * t;
			if (mr < 1e-5f) return Lerp(a, b, t);
			return (da * (float)Math.Cos(th) + rel / mr * (float)Math.Sin(th)) * (ma + (mb - ma) * t);
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		/// <summary>
		/// Exact comparison, unlike Unity, where == passes when the squared length of the
		/// difference is below about 1e-10, so tiny float drift counts as equal there but not here.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && v == this;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	// Rotation is not simulated: only the identity is used.
	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity => new Quaternion { w = 1 };
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public static Rect zero => new Rect(0, 0, 0, 0);
		public float xMin => x;
		public float yMin => y;
		public float xMax => x + width;
		public float yMax => y + height;
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator !=(Rect a, Rect b) => !(a == b);
		public override bool Equals(object o) => o is Rect r && r == this;
		public override int GetHashCode() => HashCode.Combine(x, y, width, height);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color white => new Color(1, 1, 1, 1);
		public static Color black => new Color(0, 0, 0, 1);
		public static Color clear => new Color(0, 0, 0, 0);
		public static Color red => new Color(1, 0, 0, 1);
		public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		/// <summary>
		/// Exact per-channel comparison, unlike Unity, whose Color == compares the colours as
		/// Vector4 values with a small tolerance.
		/// </summary>
		public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		public static bool operator !=(Color x, Color y) => !(x == y);
		public override bool Equals(object o) => o is Color c && c == this;
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	}

	// One generator per engine load; the host seeds it through InitState (Host.RandomSeed).
	public static class Random
	{
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) { rng = new System.Random(seed); }
		// Max excluded (when max > min), as Unity's int Range.
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
		// Max included.
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		/// <summary>
		/// A plain public field here, so changing an element or assigning a new unsorted array
		/// changes the curve directly, unlike Unity, whose keys property hands out a copy.
		/// </summary>
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (Keyframe[])keys.Clone();
			Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
		}
		// Cubic Hermite between the two keys around t, with their tangents; clamped outside the keys.
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe k0 = keys[i - 1], k1 = keys[i];
				if (t > k1.time) continue;
				float dt = k1.time - k0.time;
				if (dt <= 0) return k1.value;
				float s = (t - k0.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
					+ (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum RenderTextureFormat { Default }
}
