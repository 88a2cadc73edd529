// Stand-in for Unity's Mesh and MeshFilter (engine stand-in; geometry kept, bounds from the vertices).
using System;

namespace UnityEngine {
public class Mesh : Object {
	Vector3[] _vertices = new Vector3[0];
	public Vector3[] normals = new Vector3[0];
	public Vector2[] uv = new Vector2[0];
	public int[] triangles = new int[0];
	public Bounds bounds;

	public void Clear() { _vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; RecalculateBounds(); }
	public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
	void RecalculateBounds() {
		bounds = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
		foreach (Vector3 v in _vertices) bounds.Encapsulate(v);
	}
}

public class MeshFilter : Component {
	public Mesh sharedMesh;
	public Mesh mesh {
		// Here the getter hands back the shared mesh itself, so edits reach every user of it;
		// Unity's mesh property instead duplicates an assigned shared mesh on first access.
		get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
		set { sharedMesh = value; }
	}
}
}
