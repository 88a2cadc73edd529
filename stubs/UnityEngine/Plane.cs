// Stand-in for Unity's Plane (engine stand-in math).
namespace UnityEngine {
public struct Plane {
	public Vector3 normal;
	public float distance;

	public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
	public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }

	public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(normal, p) + distance; }
	public bool GetSide(Vector3 p) { return GetDistanceToPoint(p) > 0f; }
	public bool Raycast(Ray ray, out float enter) {
		float dn = Vector3.Dot(ray.direction, normal);
		if (System.Math.Abs(dn) < 1e-8f) { enter = 0f; return false; }
		enter = -GetDistanceToPoint(ray.origin) / dn;
		return enter > 0f;
	}
}
}
