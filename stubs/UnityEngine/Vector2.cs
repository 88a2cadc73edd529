// Stand-in for Unity's Vector2 (engine stand-in math).
using System.Globalization;

namespace UnityEngine {
public struct Vector2 {
	public const float kEpsilon = 1E-05f;
	public float x, y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }

	public float this[int i] {
		get { return i == 0 ? x : i == 1 ? y : throw new System.IndexOutOfRangeException("Invalid Vector2 index!"); }
		set { if (i == 0) x = value; else if (i == 1) y = value; else throw new System.IndexOutOfRangeException("Invalid Vector2 index!"); }
	}

	public static Vector2 zero { get { return new Vector2(0, 0); } }
	public static Vector2 one { get { return new Vector2(1, 1); } }
	public static Vector2 up { get { return new Vector2(0, 1); } }
	public static Vector2 down { get { return new Vector2(0, -1); } }
	public static Vector2 left { get { return new Vector2(-1, 0); } }
	public static Vector2 right { get { return new Vector2(1, 0); } }

	public float sqrMagnitude { get { return x * x + y * y; } }
	public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }
	public Vector2 normalized { get { float m = magnitude; return m > kEpsilon ? this / m : zero; } }
	public void Normalize() { this = normalized; }
	public void Set(float x, float y) { this.x = x; this.y = y; }
	public void Scale(Vector2 s) { x *= s.x; y *= s.y; }

	public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
	public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDelta) {
		Vector2 d = target - current;
		float m = d.magnitude;
		return m <= maxDelta || m == 0f ? target : current + d / m * maxDelta;
	}
	public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
	public static Vector2 Min(Vector2 a, Vector2 b) { return new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y)); }
	public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y)); }
	public static float Angle(Vector2 from, Vector2 to) {
		return (float)System.Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
	}

	public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
	public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
	public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

	public override bool Equals(object o) { return o is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
	public override string ToString() { return ToString("F1"); }
	public string ToString(string format) {
		return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ")";
	}
}
}
