// Stand-in for Unity's Renderer family (engine stand-in; no drawing): bounds, visibility, per-renderer materials.
using System;

namespace UnityEngine {
public class Renderer : Component {
	public bool enabled = true;
	public bool castShadows, receiveShadows;
	public string sortingLayerName = "Default";
	public int sortingOrder;
	internal Material[] mats = new Material[0];
	[NonSerialized] internal bool ownsMaterial;

	public Material sharedMaterial {
		get { return mats.Length > 0 ? mats[0] : null; }
		set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; ownsMaterial = false; }
	}
	public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); ownsMaterial = false; } }
	// the first use makes this renderer's own copy of its materials
	public Material material {
		get { OwnMaterials(); return mats[0]; }
		set { sharedMaterial = value; ownsMaterial = true; }
	}
	void OwnMaterials() {
		if (ownsMaterial) return;
		if (mats.Length == 0) mats = new Material[] { new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" } };
		for (int i = 0; i < mats.Length; i++)
			if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
		ownsMaterial = true;
	}

	// the box in the object's own space; the world bounds follow the transform
	internal virtual Bounds LocalBounds() { return new Bounds(); }
	public Bounds bounds { get { return WorldBox(transform, LocalBounds()); } }
	/// <summary>
	/// Here visibility means the center of the bounds lies in front of Camera.main and inside its
	/// viewport. Unity's isVisible instead reports whether any camera, the scene view included,
	/// rendered the object, so a large object whose center is off screen still counts as visible
	/// there.
	/// </summary>
	public bool isVisible {
		get {
			Camera cam = Camera.main;
			if (!enabled || !go.activeInHierarchy || cam == null) return false;
			Vector3 v = cam.WorldToViewportPoint(bounds.center);
			return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
		}
	}

	internal static Bounds WorldBox(Transform t, Bounds local) {
		Vector3 lo = local.min, hi = local.max;
		Bounds b = new Bounds(t.TransformPoint(lo), Vector3.zero);
		for (int i = 1; i < 8; i++)
			b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
		return b;
	}
}

public class MeshRenderer : Renderer {
	internal override Bounds LocalBounds() {
		TextMesh text = GetComponent<TextMesh>();
		if (text != null) return text.LocalBounds();
		MeshFilter f = GetComponent<MeshFilter>();
		return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds();
	}
}

public class SpriteRenderer : Renderer {
	public Sprite sprite;
	public Color color = Color.white;
	internal override Bounds LocalBounds() { return sprite != null ? sprite.bounds : new Bounds(); }
}

public class LineRenderer : Renderer {
	internal Vector3[] positions = new Vector3[0];
	public bool useWorldSpace = true;
	public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
	public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	public Vector3 GetPosition(int index) { return positions[index]; }
}

public class TrailRenderer : Renderer {
}
}
