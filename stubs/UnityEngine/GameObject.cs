// Stand-in for Unity's GameObject (engine stand-in; no rendering).
using System;
using System.Collections.Generic;

namespace UnityEngine {
public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool activeSelfField = true, prefabRoot, keepOnLoad;
	readonly Transform _transform;
	string _tag = "Untagged";
	/// <summary>
	/// Any value is kept here, while Unity reports an error for a layer outside 0 to 31.
	/// </summary>
	public int layer;

	public GameObject() : this("New Game Object") {}
	public GameObject(string name) {
		_name = name;
		Host.objects.Add(this);
		_transform = new Transform();
		Attach(_transform);
	}
	public GameObject(string name, params Type[] components) : this(name) {
		foreach (Type t in components) AddComponent(t);
	}

	public Transform transform { get { return _transform; } }
	public GameObject gameObject { get { return this; } }
	/// <summary>
	/// Any string is accepted here, while Unity raises an error for a tag not defined in its tag
	/// manager.
	/// </summary>
	public string tag { get { return _tag; } set { _tag = value; } }
	public bool activeSelf { get { return activeSelfField; } }
	public bool activeInHierarchy {
		get { for (Transform t = _transform; t != null; t = t._parent) if (!t.go.activeSelfField) return false; return true; }
	}
	internal bool isPrefab { get { return _transform.root.go.prefabRoot; } }
	public void SetActive(bool value) {
		if (activeSelfField == value) return;
		bool was = activeInHierarchy;
		activeSelfField = value;
		Host.ActiveChanged(this, was);
	}

	internal void Attach(Component c) {
		c.go = this;
		components.Add(c);
		Host.Attached(c);
	}
	public Component AddComponent(Type type) {
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			foreach (Type t in r.types)
				if (!t.IsAbstract && GetComponent(t) == null) AddComponent(t);
		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		return c;
	}
	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

	public Component GetComponent(Type type) {
		foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
		return null;
	}
	public T GetComponent<T>() { foreach (Component c in components) if (c is T) return (T)(object)c; return default(T); }
	public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in components) if (c is T) l.Add((T)(object)c); return l.ToArray(); }

	public T GetComponentInChildren<T>() { T[] a = Collect<T>(false, true, false); return a.Length > 0 ? a[0] : default(T); }
	public T[] GetComponentsInChildren<T>() { return Collect<T>(false, false, false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(includeInactive, false, false); }
	public T GetComponentInParent<T>() { T[] a = Collect<T>(false, true, true); return a.Length > 0 ? a[0] : default(T); }

	T[] Collect<T>(bool includeInactive, bool first, bool up) {
		List<T> l = new List<T>();
		foreach (Component c in Collect(typeof(T), includeInactive, first, up)) l.Add((T)(object)c);
		return l.ToArray();
	}
	Component[] Collect(Type type, bool includeInactive, bool first, bool up) {
		List<Component> l = new List<Component>();
		if (up) {
			for (Transform t = _transform; t != null; t = t._parent) {
				if (!includeInactive && !t.go.activeInHierarchy) continue;
				foreach (Component c in t.go.components) if (type.IsInstanceOfType(c)) { l.Add(c); if (first) return l.ToArray(); }
			}
		} else Down(_transform, type, includeInactive, first, l);
		return l.ToArray();
	}
	static bool Down(Transform t, Type type, bool includeInactive, bool first, List<Component> l) {
		if (!includeInactive && !t.go.activeInHierarchy) return false;
		foreach (Component c in t.go.components) if (type.IsInstanceOfType(c)) { l.Add(c); if (first) return true; }
		foreach (Transform ch in t.children) if (Down(ch, type, includeInactive, first, l)) return true;
		return false;
	}

	public void SendMessage(string methodName) { Messages.Send(this, methodName, Messages.NoArg, SendMessageOptions.RequireReceiver, 0); }
	public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver, 0); }
	public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, Messages.NoArg, options, 0); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, options, 0); }
	public void BroadcastMessage(string methodName) { Messages.Send(this, methodName, Messages.NoArg, SendMessageOptions.RequireReceiver, 1); }
	public void BroadcastMessage(string methodName, object parameter) { Messages.Send(this, methodName, parameter, SendMessageOptions.RequireReceiver, 1); }
	public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, Messages.NoArg, options, 1); }
	public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Messages.Send(this, methodName, parameter, options, 1); }
	public void SendMessageUpwards(string methodName) { Messages.Send(this, methodName, Messages.NoArg, SendMessageOptions.RequireReceiver, -1); }
	public void SendMessageUpwards(string methodName, object value) { Messages.Send(this, methodName, value, SendMessageOptions.RequireReceiver, -1); }
	public void SendMessageUpwards(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, Messages.NoArg, options, -1); }
	public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, options, -1); }

	// Unity 4 shortcut properties
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public Collider collider { get { return GetComponent<Collider>(); } }
	public Camera camera { get { return GetComponent<Camera>(); } }
	public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

	static IEnumerable<GameObject> Live() {
		foreach (GameObject go in Host.objects.ToArray()) if (!go.destroyed && !go.isPrefab && go.activeInHierarchy) yield return go;
	}
	public static GameObject Find(string name) {
		if (name.Contains("/")) {
			string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
			foreach (GameObject r in Host.Roots()) {
				if (r._name != parts[0]) continue;
				Transform t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		foreach (GameObject go in Live()) if (go._name == name) return go;
		return null;
	}
	/// <summary>
	/// For a tag that is not defined, Unity throws, while these lookups just match nothing and give
	/// null or an empty array.
	/// </summary>
	public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
	public static GameObject FindGameObjectWithTag(string tag) { foreach (GameObject go in Live()) if (go._tag == tag) return go; return null; }
	public static GameObject[] FindGameObjectsWithTag(string tag) { List<GameObject> l = new List<GameObject>(); foreach (GameObject go in Live()) if (go._tag == tag) l.Add(go); return l.ToArray(); }
}
}
