// Stand-in for Unity's Physics queries, RaycastHit and LayerMask (engine stand-in; bounds based, no dynamics).
using System.Collections.Generic;

namespace UnityEngine {
public static class Physics {
	public const int AllLayers = -1;
	public const int DefaultRaycastLayers = ~(1 << 2);

	/// <summary>
	/// Both queries below test each collider's axis-aligned bounds rather than its real shape as
	/// Unity does, so they can report hits where Unity would find none.
	/// </summary>
	static IEnumerable<Collider> Live(int layerMask) {
		foreach (Collider c in Host.colliders.ToArray())
			if (!c.destroyed && c.enabled && c.go.activeInHierarchy && !c.go.isPrefab && (layerMask & (1 << c.go.layer)) != 0) yield return c;
	}
	public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) {
		List<Collider> hits = new List<Collider>();
		foreach (Collider c in Live(layerMask)) if (c.bounds.SqrDistance(position) <= radius * radius) hits.Add(c);
		return hits.ToArray();
	}
	public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
		List<RaycastHit> hits = new List<RaycastHit>();
		float d;
		foreach (Collider c in Live(layerMask))
			if (c.bounds.IntersectRay(ray, out d) && d <= distance) hits.Add(new RaycastHit { collider = c, distance = d });
		return hits.ToArray();
	}
}

public struct RaycastHit {
	public Collider collider { get; internal set; }
	public float distance { get; internal set; }
}

public struct LayerMask {
	int mask;
	public int value { get { return mask; } set { mask = value; } }
	public static implicit operator int(LayerMask m) { return m.mask; }
	public static implicit operator LayerMask(int m) { return new LayerMask { mask = m }; }

	static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Player", "Device", "InputControls" };
	public static int NameToLayer(string layerName) { return layerName == null ? -1 : System.Array.IndexOf(names, layerName); }
}
}
