// Stand-in for Unity's Camera (engine stand-in; a pinhole projection from fieldOfView over the Screen size).
namespace UnityEngine {
public class Camera : Behaviour {
	public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;

	public static Camera main {
		get {
			foreach (Camera c in Host.cameras)
				if (!c.destroyed && c._enabled && c.go.tag == "MainCamera" && c.go.activeInHierarchy && !c.go.isPrefab) return c;
			return null;
		}
	}
	/// <summary>
	/// This is always the full screen's ratio here, while Unity also allows a set aspect and a
	/// camera rect.
	/// </summary>
	public float aspect { get { return (float)Screen.width / Screen.height; } }

	// half the view height at distance z
	float HalfHeight(float z) { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

	public Vector3 WorldToViewportPoint(Vector3 p) {
		Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
		float hh = HalfHeight(l.z);
		return new Vector3(0.5f + l.x / (2f * hh * aspect), 0.5f + l.y / (2f * hh), l.z);
	}
	public Vector3 ViewportToWorldPoint(Vector3 v) {
		float hh = HalfHeight(v.z);
		Vector3 l = new Vector3((v.x - 0.5f) * 2f * hh * aspect, (v.y - 0.5f) * 2f * hh, v.z);
		return transform.position + transform.rotation * l;
	}
	public Vector3 WorldToScreenPoint(Vector3 p) {
		Vector3 v = WorldToViewportPoint(p);
		return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
	}
	public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
}
}
