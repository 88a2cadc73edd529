// Stand-in for Unity's Vector3 (engine stand-in math).
using System.Globalization;

namespace UnityEngine {
public struct Vector3 {
	public const float kEpsilon = 1E-05f;
	public float x, y, z;

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

	public float this[int i] {
		get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new System.IndexOutOfRangeException("Invalid Vector3 index!"); }
		set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else throw new System.IndexOutOfRangeException("Invalid Vector3 index!"); }
	}

	public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	public static Vector3 one { get { return new Vector3(1, 1, 1); } }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 down { get { return new Vector3(0, -1, 0); } }
	public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
	public static Vector3 right { get { return new Vector3(1, 0, 0); } }
	public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
	public static Vector3 back { get { return new Vector3(0, 0, -1); } }

	public float sqrMagnitude { get { return x * x + y * y + z * z; } }
	public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y + z * z); } }
	public Vector3 normalized { get { return Normalize(this); } }
	public void Normalize() { this = Normalize(this); }
	public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }

	public static Vector3 Normalize(Vector3 v) {
		float m = v.magnitude;
		return m > kEpsilon ? v / m : zero;
	}
	public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
	public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	public static Vector3 Cross(Vector3 a, Vector3 b) {
		return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
	public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta) {
		Vector3 d = target - current;
		float m = d.magnitude;
		return m <= maxDelta || m == 0f ? target : current + d / m * maxDelta;
	}
	public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
	public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
	public static float Angle(Vector3 from, Vector3 to) {
		return (float)System.Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
	}
	public static Vector3 Project(Vector3 v, Vector3 onNormal) {
		float d = Dot(onNormal, onNormal);
		return d < Mathf.Epsilon ? zero : onNormal * (Dot(v, onNormal) / d);
	}
	/// <summary>
	/// Unity's Vector3 also has Slerp, RotateTowards, SmoothDamp, Reflect and ProjectOnPlane, which
	/// this stub lacks.
	/// </summary>
	public static Vector3 ClampMagnitude(Vector3 v, float max) { return v.sqrMagnitude > max * max ? v.normalized * max : v; }

	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
	public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	// Unity compares vectors approximately.
	public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
	public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
	public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

	public override bool Equals(object o) { return o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
	public override string ToString() { return ToString("F1"); }
	public string ToString(string format) {
		return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ")";
	}
}
}
