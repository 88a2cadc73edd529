// Stand-in for Unity's Component (engine stand-in): a part of a GameObject, with Unity 4 shortcuts.
using System;

namespace UnityEngine {
public class Component : Object {
	[NonSerialized] internal GameObject go;
	[NonSerialized] internal bool awoken;

	public GameObject gameObject { get { return go; } }
	public Transform transform { get { return go.transform; } }
	public string tag { get { return go.tag; } set { go.tag = value; } }

	public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
	public Collider collider { get { return go.GetComponent<Collider>(); } }
	public Camera camera { get { return go.GetComponent<Camera>(); } }
	public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
	public ParticleSystem particleSystem { get { return go.GetComponent<ParticleSystem>(); } }

	public Component GetComponent(Type type) { return go.GetComponent(type); }
	public T GetComponent<T>() { return go.GetComponent<T>(); }
	public T[] GetComponents<T>() { return go.GetComponents<T>(); }
	public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

	public void SendMessage(string methodName) { go.SendMessage(methodName); }
	public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
	public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
	public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
	public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
	public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName); }
	public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
	public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
	public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }

	// engine components: called once when the object first becomes active in the scene (playOnAwake etc.)
	internal virtual void EngineAwake() {}
	// engine components that advance each frame (Animator, ParticleSystem)
	internal virtual void Tick() {}
}
}
