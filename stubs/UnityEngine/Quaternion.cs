// Stand-in for Unity's Quaternion (engine stand-in math; Euler angles in degrees, Z then X then Y).
using System.Globalization;

namespace UnityEngine {
public struct Quaternion {
	public float x, y, z, w;

	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		// v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Vector3.Cross(u, v) * 2f;
		return v + t * q.w + Vector3.Cross(u, t);
	}
	public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
	public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

	public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
	/// <summary>
	/// Unity's Angle returns 0 once the dot passes the equality threshold used by ==, while here
	/// such a nearly equal pair still yields a small nonzero angle.
	/// </summary>
	public static float Angle(Quaternion a, Quaternion b) {
		return (float)System.Math.Acos(System.Math.Min(System.Math.Abs(Dot(a, b)), 1f)) * 2f * Mathf.Rad2Deg;
	}

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		axis = axis.normalized;
		double h = angle * Mathf.Deg2Rad * 0.5;
		float s = (float)System.Math.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(h));
	}
	public static Quaternion Euler(float x, float y, float z) {
		return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	}
	public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

	public Vector3 eulerAngles {
		get {
			// rotation matrix entries of R = Ry * Rx * Rz
			float m12 = 2f * (y * z - w * x);
			float ex, ey, ez;
			if (System.Math.Abs(m12) < 0.999999f) {
				ex = (float)System.Math.Asin(-m12);
				ey = (float)System.Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
				ez = (float)System.Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
			} else {
				ex = m12 < 0 ? Mathf.PI / 2f : -Mathf.PI / 2f;
				ey = (float)System.Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
				ez = 0f;
			}
			return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
		}
		set { this = Euler(value); }
	}
	static float Wrap(float a) { a %= 360f; if (a < 0f) a += 360f; return a >= 360f ? 0f : a + 0f; }   // + 0f: no "-0.0"

	public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
	public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
		// A near-zero forward vector silently yields identity here, while Unity also logs that the
		// look rotation viewing vector is zero.
		if (forward.sqrMagnitude < 1e-10f) return identity;
		Vector3 f = forward.normalized;
		Vector3 r = Vector3.Cross(up, f);
		if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(System.Math.Abs(f.z) < 0.9f ? Vector3.forward : Vector3.right, f);
		r.Normalize();
		return FromAxes(r, Vector3.Cross(f, r), f);
	}
	// rotation whose columns are the given orthonormal axes
	static Quaternion FromAxes(Vector3 c0, Vector3 c1, Vector3 c2) {
		float tr = c0.x + c1.y + c2.z;
		Quaternion q;
		if (tr > 0f) {
			float s = (float)System.Math.Sqrt(tr + 1f) * 2f;
			q = new Quaternion((c1.z - c2.y) / s, (c2.x - c0.z) / s, (c0.y - c1.x) / s, 0.25f * s);
		} else if (c0.x > c1.y && c0.x > c2.z) {
			float s = (float)System.Math.Sqrt(1f + c0.x - c1.y - c2.z) * 2f;
			q = new Quaternion(0.25f * s, (c1.x + c0.y) / s, (c2.x + c0.z) / s, (c1.z - c2.y) / s);
		} else if (c1.y > c2.z) {
			float s = (float)System.Math.Sqrt(1f + c1.y - c0.x - c2.z) * 2f;
			q = new Quaternion((c1.x + c0.y) / s, 0.25f * s, (c2.y + c1.z) / s, (c2.x - c0.z) / s);
		} else {
			float s = (float)System.Math.Sqrt(1f + c2.z - c0.x - c1.y) * 2f;
			q = new Quaternion((c2.x + c0.z) / s, (c2.y + c1.z) / s, 0.25f * s, (c0.y - c1.x) / s);
		}
		return Normalize(q);
	}
	public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
		Vector3 axis = Vector3.Cross(from, to);
		if (axis.sqrMagnitude < 1e-10f) axis = Vector3.Cross(System.Math.Abs(from.normalized.x) < 0.9f ? Vector3.right : Vector3.up, from);
		return AngleAxis(Vector3.Angle(from, to), axis);
	}

	public static Quaternion Inverse(Quaternion q) {
		float n = Dot(q, q);
		return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
	}
	static Quaternion Normalize(Quaternion q) {
		float m = (float)System.Math.Sqrt(Dot(q, q));
		return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
	}
	public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
		t = Mathf.Clamp01(t);
		if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
		return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
	}
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
		t = Mathf.Clamp01(t);
		float d = Dot(a, b);
		if (d < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
		if (d > 0.9995f) return Lerp(a, b, t);
		double th = System.Math.Acos(d), s = System.Math.Sin(th);
		float wa = (float)(System.Math.Sin((1 - t) * th) / s), wb = (float)(System.Math.Sin(t * th) / s);
		return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
	}
	public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegrees) {
		float a = Angle(from, to);
		return a == 0f ? to : Slerp(from, to, Mathf.Min(1f, maxDegrees / a));
	}

	public override bool Equals(object o) { return o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w); }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
	public override string ToString() {
		return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}
}
}
