// Stand-in for Unity's colliders (engine stand-in; no dynamics, only world bounds for queries and clicks).
namespace UnityEngine {
public class Collider : Component {
	/// <summary>
	/// This is a plain field with no side effect here, while disabling a Unity collider removes it
	/// from physics.
	/// </summary>
	public bool enabled = true;
	public bool isTrigger;
	internal virtual Bounds LocalBounds() { return new Bounds(); }
	public Bounds bounds { get { return Renderer.WorldBox(transform, LocalBounds()); } }
}

public class BoxCollider : Collider {
	public Vector3 center, size = Vector3.one;
	internal override Bounds LocalBounds() { return new Bounds(center, size); }
}

public class SphereCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f;
	internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * (radius * 2f)); }
}

public class CapsuleCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f, height = 2f;
	public int direction = 1;
	internal override Bounds LocalBounds() {
		Vector3 size = Vector3.one * (radius * 2f);
		size[direction] = Mathf.Max(height, radius * 2f);
		return new Bounds(center, size);
	}
}
}
