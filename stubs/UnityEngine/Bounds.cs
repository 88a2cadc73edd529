// Stand-in for Unity's Bounds (engine stand-in math: an axis-aligned box).
namespace UnityEngine {
public struct Bounds {
	Vector3 c, e;

	public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }

	public Vector3 center { get { return c; } set { c = value; } }
	public Vector3 extents { get { return e; } set { e = value; } }
	public Vector3 size { get { return e * 2f; } set { e = value * 0.5f; } }
	public Vector3 min { get { return c - e; } set { SetMinMax(value, max); } }
	public Vector3 max { get { return c + e; } set { SetMinMax(min, value); } }

	public void SetMinMax(Vector3 min, Vector3 max) { e = (max - min) * 0.5f; c = min + e; }
	public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
	public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
	public void Expand(float amount) { e += Vector3.one * (amount * 0.5f); }
	public void Expand(Vector3 amount) { e += amount * 0.5f; }

	public bool Contains(Vector3 p) {
		Vector3 lo = min, hi = max;
		return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
	}
	public bool Intersects(Bounds b) {
		Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
		return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
	}
	public Vector3 ClosestPoint(Vector3 p) { return Vector3.Max(min, Vector3.Min(max, p)); }
	public float SqrDistance(Vector3 p) { return (ClosestPoint(p) - p).sqrMagnitude; }

	public bool IntersectRay(Ray ray) { float d; return IntersectRay(ray, out d); }
	// distance along the ray to the box entry point; 0 when the ray starts inside
	public bool IntersectRay(Ray ray, out float distance) {
		float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
		Vector3 lo = min, hi = max;
		for (int i = 0; i < 3; i++) {
			float o = ray.origin[i], d = ray.direction[i];
			if (System.Math.Abs(d) < 1e-8f) {
				if (o < lo[i] || o > hi[i]) { distance = 0f; return false; }
				continue;
			}
			float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
			tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
			tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
		}
		distance = Mathf.Max(tmin, 0f);
		return tmax >= distance;
	}

	public static bool operator ==(Bounds a, Bounds b) { return a.c == b.c && a.e == b.e; }
	public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
	public override bool Equals(object o) { return o is Bounds b && c.Equals(b.c) && e.Equals(b.e); }
	public override int GetHashCode() { return c.GetHashCode() ^ (e.GetHashCode() << 2); }
	public override string ToString() { return "Center: " + c + ", Extents: " + e; }
}
}
