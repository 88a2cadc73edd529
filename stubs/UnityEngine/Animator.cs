// Stand-in for Unity's Animator (engine stand-in): states of a small RuntimeAnimatorController config, triggers, animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine {
public class RuntimeAnimatorController : Object {
	internal class State {
		internal string name, next;
		internal float length;
		internal bool loop;
		internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
	}
	internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
	// trigger -> (state, wait for the current state's end)
	internal readonly Dictionary<string, KeyValuePair<string, bool>> triggers = new Dictionary<string, KeyValuePair<string, bool>>();
	internal string defaultState;

	// the first state added is the default one
	public RuntimeAnimatorController AddState(string name, float length = 1f, bool loop = true, string next = null) {
		states[name] = new State { name = name, length = length, loop = loop, next = next };
		if (defaultState == null) defaultState = name;
		return this;
	}
	public RuntimeAnimatorController AddTrigger(string trigger, string state, bool atEnd = false) {
		triggers[trigger] = new KeyValuePair<string, bool>(state, atEnd);
		return this;
	}
	// the function is sent as a message to the animator's object each time the state passes time (seconds)
	public RuntimeAnimatorController AddEvent(string state, float time, string function) {
		states[state].events.Add(new KeyValuePair<float, string>(time, function));
		return this;
	}
}

public class Animator : Behaviour {
	public RuntimeAnimatorController runtimeAnimatorController;
	public float speed = 1f;
	internal string state = "";
	internal float t;
	internal bool fresh;
	internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
	internal HashSet<string> triggers = new HashSet<string>();

	RuntimeAnimatorController.State Current {
		get {
			RuntimeAnimatorController.State s = null;
			if (runtimeAnimatorController != null) runtimeAnimatorController.states.TryGetValue(state, out s);
			return s;
		}
	}

	// without a normalized time, the state already playing goes on; another one starts from its beginning
	public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
		if (stateName == state && float.IsNegativeInfinity(normalizedTime)) return;
		state = stateName;
		RuntimeAnimatorController.State s = Current;
		t = float.IsNegativeInfinity(normalizedTime) || s == null ? 0f : normalizedTime * s.length;
		fresh = true;
	}
	public void ForceStateNormalizedTime(float normalizedTime) {
		RuntimeAnimatorController.State s = Current;
		t = s == null ? 0f : normalizedTime * s.length;
	}
	/// <summary>
	/// Any name is kept here until a trigger entry of the controller uses it, while Unity logs a
	/// warning for a parameter the controller does not define.
	/// </summary>
	public void SetTrigger(string name) { triggers.Add(name); }
	/// <summary>
	/// Values are only stored here and no transition reads them, unlike Unity, where bool
	/// parameters drive transition conditions.
	/// </summary>
	public void SetBool(string name, bool value) { bools[name] = value; }
	/// <summary>
	/// The layer index is ignored here, unlike Unity, which returns the state of the given layer.
	/// </summary>
	public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
		RuntimeAnimatorController.State s = Current;
		return new AnimatorStateInfo(state, s == null ? 1f : s.length, t);
	}

	// a controller set after AddComponent still starts in its default state
	internal override void EngineAwake() {
		if (state == "" && runtimeAnimatorController != null && runtimeAnimatorController.defaultState != null)
			Play(runtimeAnimatorController.defaultState, -1, 0f);
	}

	bool TakeTrigger(bool atEnd) {
		if (runtimeAnimatorController == null) return false;
		foreach (string name in triggers) {
			KeyValuePair<string, bool> to;
			if (runtimeAnimatorController.triggers.TryGetValue(name, out to) && to.Value == atEnd) {
				triggers.Remove(name);
				Play(to.Key, -1, 0f);
				return true;
			}
		}
		return false;
	}

	internal override void Tick() {
		EngineAwake();
		TakeTrigger(false);
		RuntimeAnimatorController.State s = Current;
		float prev = fresh ? t - 1e-4f : t;
		fresh = false;
		t += Time.deltaTime * speed;
		if (s == null || s.length <= 0f) return;
		string playing = state;
		foreach (KeyValuePair<float, string> e in s.events) {
			int n = s.loop ? (int)(Mathf.Floor((t - e.Key) / s.length) - Mathf.Floor((prev - e.Key) / s.length))
				: prev < e.Key && e.Key <= t ? 1 : 0;
			for (int i = 0; i < Math.Min(n, 3); i++) Messages.Send(go, e.Value, Messages.NoArg, SendMessageOptions.DontRequireReceiver, 0);
			if (state != playing || destroyed) return;
		}
		bool ended = s.loop ? prev >= 0f && Mathf.Floor(t / s.length) > Mathf.Floor(prev / s.length) : prev < s.length && t >= s.length;
		if (ended && !TakeTrigger(true) && !s.loop && s.next != null) Play(s.next, -1, 0f);
	}
}

public struct AnimatorStateInfo {
	readonly string name;
	readonly float len, time;
	internal AnimatorStateInfo(string name, float length, float time) { this.name = name; len = length; this.time = time; }
	public bool IsName(string n) { return n == name || n == "Base Layer." + name; }
	public float normalizedTime { get { return len > 0f ? time / len : 0f; } }
}
}
