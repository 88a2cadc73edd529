// Stand-in for Unity's Transform (engine stand-in): hierarchy and local/world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
public class Transform : Component, IEnumerable {
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform _parent;
	internal readonly List<Transform> children = new List<Transform>();

	internal Transform() {}

	public Vector3 localPosition { get { return lp; } set { lp = value; } }
	public Quaternion localRotation { get { return lr; } set { lr = value; } }
	public Vector3 localScale { get { return ls; } set { ls = value; } }
	public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

	public Vector3 position {
		get { return _parent == null ? lp : _parent.TransformPoint(lp); }
		set { lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return _parent == null ? lr : _parent.rotation * lr; }
		set { lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
	}
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	public Vector3 lossyScale { get { return _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls); } }

	public Vector3 forward { get { return rotation * Vector3.forward; } }
	public Vector3 up { get { return rotation * Vector3.up; } }
	public Vector3 right { get { return rotation * Vector3.right; } }

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 q = lp + lr * Vector3.Scale(ls, p);
		return _parent == null ? q : _parent.TransformPoint(q);
	}
	public Vector3 InverseTransformPoint(Vector3 p) {
		Vector3 q = Quaternion.Inverse(lr) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - lp);
		return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
	}
	static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

	// a new parent keeps the world pose
	public Transform parent {
		get { return _parent; }
		set { SetParent(value); }
	}
	/// <summary>
	/// Nothing here stops p from being this transform or one of its descendants; Unity refuses such
	/// a parent and leaves the hierarchy unchanged.
	/// </summary>
	void SetParent(Transform p) {
		if (ReferenceEquals(p, _parent)) return;
		bool was = go.activeInHierarchy;
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		if (_parent != null) _parent.children.Remove(this);
		_parent = p;
		if (p != null) p.children.Add(this);
		position = wp;
		rotation = wr;
		Vector3 ps = p == null ? Vector3.one : p.lossyScale;
		ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
		Host.ActiveChanged(go, was);
	}
	public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
	public int childCount { get { return children.Count; } }
	public Transform GetChild(int index) { return children[index]; }
	public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

	// by name or "a/b/c" path among children, inactive included
	public Transform Find(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.children) if (c.go._name == part) { next = c; break; }
			if (next == null) return null;
			t = next;
		}
		return t;
	}
	public Transform FindChild(string name) { return Find(name); }

	/// <summary>
	/// Both LookAt overloads need worldUp here; Unity also has ones without it that use Vector3.up.
	/// </summary>
	public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
	public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
		Vector3 d = worldPosition - position;
		if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
	}
	public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
	public void Rotate(Vector3 axis, float angle, Space relativeTo) {
		Quaternion q = Quaternion.AngleAxis(angle, axis);
		if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
	}
}
}
