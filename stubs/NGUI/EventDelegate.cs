// Stand-in for NGUI's EventDelegate: a callback, or a target and method name, run by widgets (UI toolkit stand-in).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate {
	public delegate void Callback();

	// Kept so that copies made by Instantiate can call the copied target again.
	public MonoBehaviour target;
	public string methodName;
	[System.NonSerialized] Callback mCall;

	public EventDelegate() {}

	public EventDelegate(Callback call) {
		mCall = call;
		target = call.Target as MonoBehaviour;
		methodName = call.Method.Name;
	}

	public EventDelegate(MonoBehaviour target, string methodName) {
		this.target = target;
		this.methodName = methodName;
	}

	// Calls nothing once its MonoBehaviour target is destroyed.
	public void Execute() {
		if (mCall == null && target != null) {
			MethodInfo m = null;
			for (System.Type t = target.GetType(); m == null && t != null; t = t.BaseType)
				m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			mCall = (Callback)System.Delegate.CreateDelegate(typeof(Callback), target, m);
		}
		if (mCall != null && !(mCall.Target is Object && (Object)mCall.Target == null))
			mCall();
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
			list[i].Execute();
	}
}
