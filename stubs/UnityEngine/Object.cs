// Stand-in for Unity's Object (engine stand-in): instance ids, fake null, Instantiate, Destroy.
using System;

namespace UnityEngine {
public class Object {
	static int nextId;
	[NonSerialized] internal int id = ++nextId;
	[NonSerialized] internal bool destroyed, dying, inDestroy;
	internal string _name = "";
	public HideFlags hideFlags;

	public string name {
		get { Component c = this as Component; return c != null ? c.go._name : _name; }
		set { Component c = this as Component; if (c != null) c.go._name = value; else _name = value; }
	}
	public int GetInstanceID() { return id; }
	public override int GetHashCode() { return id; }
	public override bool Equals(object o) { return o is Object ? ReferenceEquals(this, o) : o == null && destroyed; }
	public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

	static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
	public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || IsNull(a) && IsNull(b); }
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return !IsNull(o); }

	internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }

	public static Object Instantiate(Object original) { return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity); }
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, true, position, rotation); }
	public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

	public static void Destroy(Object obj) { Host.QueueDestroy(obj, 0f); }
	public static void Destroy(Object obj, float t) { Host.QueueDestroy(obj, t); }
	public static void DestroyObject(Object obj) { Host.QueueDestroy(obj, 0f); }
	public static void DestroyObject(Object obj, float t) { Host.QueueDestroy(obj, t); }
	public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
	public static void DontDestroyOnLoad(Object target) {
		GameObject go = target as GameObject ?? (target as Component).go;
		// Any object is marked here; Unity applies this only to root objects and warns for others.
		go.keepOnLoad = true;
	}
}
}
