// The host side of the engine stand-in: registration, the frame loop, input gestures, inspection.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine {
public static class Host {
	public static float frameTime = 1f / 30f;
	public static bool realtime;
	public static bool echo = true;
	public static readonly List<string> log = new List<string>();
	public static event Action<string> Logged;
	public static bool quitRequested;
	public static Func<bool> uiInputAllowed = () => true;

	internal class Invocation { internal MonoBehaviour owner; internal string method; internal float time, rate; }
	class Level { internal string name; internal Action build; }

	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	internal static readonly List<Component> ticking = new List<Component>();
	internal static readonly List<Collider> colliders = new List<Collider>();
	internal static readonly List<Camera> cameras = new List<Camera>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly List<Invocation> invokes = new List<Invocation>();
	static readonly List<Component> pendingAwake = new List<Component>();
	static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
	static readonly List<Level> levels = new List<Level>();
	static Action stagedInput;
	internal static bool inFrame;
	internal static int phase, building;
	static float fixedAccum;
	static readonly Stopwatch clock = new Stopwatch();

	public static void Print(string line) {
		log.Add(line);
		if (echo) Console.Out.WriteLine(line);
		if (Logged != null) Logged(line);
	}
	internal static void LogException(Exception e) {
		string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
		Debug.LogError(e.GetType().Name + ": " + e.Message + " " + at);
	}

	// ---- registration
	public static void RegisterLevel(string name, Action build) { levels.Add(new Level { name = name, build = build }); }
	public static void RegisterResource(string path, Func<Object> factory) { Resources.factories[path] = factory; }
	public static GameObject CreatePrefab(string name) { GameObject go = new GameObject(name); go.prefabRoot = true; return go; }
	internal static int LevelIndex(string name) { return levels.FindIndex(l => l.name == name); }
	internal static string LevelName(int index) { return index >= 0 && index < levels.Count ? levels[index].name : null; }

	// ---- lifecycle
	public static void Reset() {
		for (int pass = 0; pass < 3; pass++)   // OnDestroy handlers may make new objects
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform._parent == null) DestroyNow(go);
		objects.Clear(); behaviours.Clear(); ticking.Clear(); colliders.Clear(); cameras.Clear();
		coroutines.Clear(); invokes.Clear(); pendingAwake.Clear(); destroyQueue.Clear();
		stagedInput = null; Input.Clear(); TouchScreenKeyboard.current = null;
		Application.loads.Clear(); Application.loadedLevel = -1;
		Time.Reset(); fixedAccum = 0f; building = 0; inFrame = false; phase = 0;
		log.Clear(); quitRequested = false;
		Resources.cache.Clear(); PlayerPrefs.Unload(); Screen.Reload();
		int seed;
		if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out seed)) Random.seed = seed;
		clock.Restart();
	}
	public static void Boot() { Reset(); LoadLevelNow(0); }

	internal static void LoadLevelNow(int index) {
		foreach (GameObject go in Roots()) if (!go.keepOnLoad) DestroyNow(go);
		objects.RemoveAll(o => o.destroyed);
		Application.loadedLevel = index;
		BeginBuild();
		try { levels[index].build(); }
		catch (Exception e) { LogException(e); }
		finally { EndBuild(); }
		Print("[scene] loaded " + levels[index].name + " (" + index + ")");
	}

	internal static void BeginBuild() { building++; }
	internal static void EndBuild() {
		if (--building > 0) return;
		Component[] list = pendingAwake.ToArray();
		pendingAwake.Clear();
		foreach (Component c in list)
			if (!c.destroyed && !c.awoken && !c.go.isPrefab && c.go.activeInHierarchy) AwakeComponent(c);
	}

	internal static void Attached(Component c) {
		if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
		if (c is Animator || c is ParticleSystem) ticking.Add(c);
		if (c is Collider) colliders.Add((Collider)c);
		if (c is Camera) cameras.Add((Camera)c);
		if (building > 0) pendingAwake.Add(c);
		else if (!c.go.isPrefab && c.go.activeInHierarchy) AwakeComponent(c);
	}

	static void AwakeComponent(Component c) {
		c.awoken = true;
		MonoBehaviour mb = c as MonoBehaviour;
		if (mb == null) { c.EngineAwake(); return; }
		Messages.Call(mb, "Awake", Messages.NoArg);
		if (!mb.destroyed && mb._enabled && mb.go.activeInHierarchy) SetEnabledState(mb, true);
	}
	static void SetEnabledState(MonoBehaviour mb, bool on) {
		if (mb.enabledState == on) return;
		mb.enabledState = on;
		Messages.Call(mb, on ? "OnEnable" : "OnDisable", Messages.NoArg);
	}
	internal static void EnabledChanged(Behaviour b) {
		MonoBehaviour mb = b as MonoBehaviour;
		if (mb == null || !mb.awoken || mb.destroyed || mb.go.isPrefab || !mb.go.activeInHierarchy) return;
		SetEnabledState(mb, mb._enabled);
	}

	// activation of go changed (SetActive or a new parent): Awake/OnEnable or OnDisable below it
	internal static void ActiveChanged(GameObject go, bool was) {
		bool now = go.activeInHierarchy;
		if (now == was || go.isPrefab) return;
		Activate(go.transform, now);
	}
	static void Activate(Transform t, bool on) {
		foreach (Component c in t.go.components.ToArray()) {
			if (c.destroyed) continue;
			MonoBehaviour mb = c as MonoBehaviour;
			if (on) {
				if (!c.awoken) { if (building > 0) pendingAwake.Add(c); else AwakeComponent(c); }
				else if (mb != null && mb._enabled) SetEnabledState(mb, true);
			} else if (mb != null) {
				SetEnabledState(mb, false);
				foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, mb)) co.done = true;
			}
		}
		foreach (Transform ch in t.children.ToArray()) if (ch.go.activeSelfField) Activate(ch, on);
	}

	internal static void QueueDestroy(Object obj, float delay) {
		if (ReferenceEquals(obj, null) || obj.destroyed) return;
		if (delay <= 0f) obj.dying = true;
		destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
	}

	internal static void DestroyNow(Object obj) {
		if (ReferenceEquals(obj, null) || obj.destroyed || obj.inDestroy) return;
		GameObject go = obj as GameObject;
		Component comp = obj as Component;
		if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
		if (go == null && comp == null) { obj.destroyed = true; return; }
		List<Component> all = new List<Component>();
		List<GameObject> gos = new List<GameObject>();
		if (go != null) Subtree(go.transform, gos, all); else all.Add(comp);
		foreach (GameObject g in gos) g.inDestroy = true;
		foreach (Component c in all) c.inDestroy = true;
		foreach (Component c in all) if (c is MonoBehaviour) SetEnabledState((MonoBehaviour)c, false);
		foreach (Component c in all) if (c.awoken && c is MonoBehaviour) Messages.Call((MonoBehaviour)c, "OnDestroy", Messages.NoArg);
		foreach (Component c in all) {
			c.destroyed = true;
			if (c is MonoBehaviour) {
				foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, c)) co.done = true;
				invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
			}
			if (!ReferenceEquals(comp, null)) c.go.components.Remove(c);
		}
		foreach (GameObject g in gos) g.destroyed = true;
		if (!ReferenceEquals(go, null) && go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
	}
	static void Subtree(Transform t, List<GameObject> gos, List<Component> all) {
		gos.Add(t.go);
		all.AddRange(t.go.components);
		foreach (Transform c in t.children) Subtree(c, gos, all);
	}

	// ---- the frame
	static bool Ready(MonoBehaviour b) {
		return b.started && !b.destroyed && !b.dying && b._enabled && b.go.activeInHierarchy && !b.go.isPrefab;
	}
	static void CallAll(string method) {
		foreach (MonoBehaviour b in behaviours.ToArray()) if (Ready(b)) Messages.Call(b, method, Messages.NoArg);
	}

	public static void Frame() {
		inFrame = true;
		// 1 time
		Time.unscaledDeltaTime = frameTime;
		Time.unscaledTime += frameTime;
		Time.deltaTime = frameTime * Time.timeScale;
		Time.time += Time.deltaTime;
		Time.frameCount++;
		// 2 a level whose activation is allowed switches now
		phase = 2;
		Application.ActivatePending();
		// 3 input
		phase = 3;
		Input.BeginFrame();
		if (stagedInput != null) { Action a = stagedInput; stagedInput = null; a(); }
		// 4 fixed steps
		phase = 4;
		fixedAccum += Time.deltaTime;
		// A behaviour first started in this frame's Start pass gets no FixedUpdate until the next
		// frame, whereas Unity runs Start ahead of the physics steps.
		while (fixedAccum >= Time.fixedDeltaTime) { fixedAccum -= Time.fixedDeltaTime; CallAll("FixedUpdate"); }
		// 5 Start
		phase = 5;
		for (int i = 0; i < behaviours.Count; i++) {
			MonoBehaviour b = behaviours[i];
			if (!b.started && b.awoken && !b.destroyed && !b.dying && b._enabled && b.go.activeInHierarchy && !b.go.isPrefab) {
				b.started = true;
				Messages.Call(b, "Start", Messages.NoArg);
			}
		}
		// 6 Update
		phase = 6;
		CallAll("Update");
		// 7 coroutines, invokes
		phase = 7;
		foreach (Coroutine c in coroutines.ToArray()) if (c.Ready) c.Step();
		foreach (Invocation inv in invokes.ToArray()) {
			if (Time.time < inv.time || !invokes.Contains(inv) || inv.owner.destroyed || !inv.owner.go.activeInHierarchy) continue;
			if (inv.rate > 0f) inv.time += inv.rate; else invokes.Remove(inv);
			if (!Messages.Call(inv.owner, inv.method, Messages.NoArg))
				Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
		}
		// 8 LateUpdate
		phase = 8;
		CallAll("LateUpdate");
		// 9 engine components
		phase = 9;
		// Animators tick here, after LateUpdate, whereas Unity evaluates animation between Update
		// and LateUpdate, so LateUpdate here runs before this frame's animator step.
		foreach (Component c in ticking.ToArray())
			if (!c.destroyed && c.go.activeInHierarchy && !c.go.isPrefab && (!(c is Behaviour) || ((Behaviour)c)._enabled)) c.Tick();
		// 10 OnGUI
		phase = 10;
		// OnGUI gets one call per frame here; Unity calls it at least twice, for layout and
		// repaint, plus once per input event.
		CallAll("OnGUI");
		// 11 end of frame
		phase = 11;
		foreach (Coroutine c in coroutines.ToArray())
			if (c.endOfFrame && !c.done && c.readyFrame <= Time.frameCount) { c.endOfFrame = false; c.Step(); }
		coroutines.RemoveAll(c => c.done);
		// 12 destroys
		phase = 12;
		foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
			if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
		objects.RemoveAll(o => o.destroyed);
		behaviours.RemoveAll(o => o.destroyed);
		ticking.RemoveAll(o => o.destroyed);
		colliders.RemoveAll(o => o.destroyed);
		cameras.RemoveAll(o => o.destroyed);
		// 13 async loads
		phase = 13;
		Application.Progress();
		inFrame = false;
		phase = 0;
		if (realtime) {
			int wait = (int)(Time.unscaledTime * 1000f - clock.ElapsedMilliseconds);
			if (wait > 0) System.Threading.Thread.Sleep(wait);
		}
	}

	public static void RunFrames(int n) { for (int i = 0; i < n && !quitRequested; i++) Frame(); }
	public static void RunSeconds(float seconds) {
		float end = Time.unscaledTime + seconds - frameTime * 0.001f;
		while (Time.unscaledTime < end && !quitRequested) Frame();
	}
	public static bool RunUntil(Func<bool> done, float maxSeconds = 60f, bool wallClock = false) {
		Stopwatch sw = Stopwatch.StartNew();
		float end = Time.unscaledTime + maxSeconds;
		while (!done()) {
			if (quitRequested || (wallClock ? sw.Elapsed.TotalSeconds >= maxSeconds : Time.unscaledTime >= end)) return false;
			Frame();
		}
		return true;
	}

	// ---- input gestures
	static void Staged(Action input) { stagedInput = input; Frame(); }
	static Vector2 centre { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

	// A gesture on an object needs an enabled collider on it, active in hierarchy; on the UI it must
	// also show, as NGUI skips a widget whose alpha times those of the widgets and panels above is 0
	static bool Reachable(GameObject target, string gesture) {
		Collider col = target == null ? null : target.GetComponent<Collider>();
		if (col != null && col.enabled && target.activeInHierarchy && (target.layer != LayerMask.NameToLayer("UI") || Alpha(target.transform) > 0.001f)) return true;
		Print("[input] " + gesture + " ignored: " + (target == null ? "null" : target.name));
		return false;
	}
	static float Alpha(Transform t) {
		if (t == null) return 1f;
		UIWidget w = t.GetComponent<UIWidget>();
		UIPanel p = t.GetComponent<UIPanel>();
		return (w != null ? w.alpha : 1f) * (p != null ? p.alpha : 1f) * Alpha(t.parent);
	}
	public static void Click(GameObject target) {
		if (!Reachable(target, "click")) return;
		bool ui = target.layer == LayerMask.NameToLayer("UI");
		Camera cam = Camera.main;
		Vector2 p = ui || cam == null ? centre : (Vector2)cam.WorldToScreenPoint(target.transform.position);
		Staged(() => {
			Input.Press(p, 0);
			// The message goes straight to the target with no ray cast, so another collider in
			// front does not intercept the click as it would in Unity.
			if (!ui) target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			else if (uiInputAllowed()) target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		});
		Staged(() => {
			Input.Release(p, 0);
			if (!ui) {
				target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			} else if (uiInputAllowed()) {
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		});
	}
	// A one-finger drag across a UI object: NGUI's OnPress, OnDrag (pixels a frame), OnPress(false)
	public static void Drag(GameObject target, Vector2 delta, int frames = 10) {
		if (!Reachable(target, "drag")) return;
		Vector2 p = centre, step = delta / frames;
		Action<string, object> send = (m, a) => { if (uiInputAllowed()) target.SendMessage(m, a, SendMessageOptions.DontRequireReceiver); };
		Staged(() => { Input.Press(p, 0); send("OnPress", true); });
		for (int i = 0; i < frames; i++) Staged(() => { p += step; Input.Move(p); send("OnDrag", step); });
		Staged(() => { Input.Release(p, 0); send("OnPress", false); });
	}
	public static void MouseClick(int button) {
		Vector2 p = centre;
		Staged(() => Input.MouseDown(p, button));
		Staged(() => Input.MouseUp(p, button));
	}
	public static void KeyPress(KeyCode key) {
		Staged(() => Input.KeyDown(key));
		Staged(() => Input.KeyUp(key));
	}
	public static void Swipe(Vector2 from, Vector2 to, int frames = 10) {
		if (frames < 2) frames = 2;
		Staged(() => Input.Press(from, 0));
		for (int i = 1; i < frames - 1; i++) {
			Vector2 p = Vector2.Lerp(from, to, i / (frames - 1f));
			Staged(() => Input.Move(p));
		}
		Staged(() => Input.Release(to, 0));
	}
	public static void Type(string text) {
		TouchScreenKeyboard k = TouchScreenKeyboard.current;
		if (k != null && k.active && !k.done) Staged(() => k.text += text);
		else Staged(() => Input.inputStringField = text);
	}
	public static void SubmitKeyboard() {
		TouchScreenKeyboard k = TouchScreenKeyboard.current;
		if (k == null) Print("[input] no keyboard open");
		Staged(() => { if (k != null) { k.done = true; k.active = false; } });
	}

	// ---- inspection
	public static GameObject[] Roots() {
		return objects.FindAll(o => !o.destroyed && o.transform._parent == null && !o.prefabRoot).ToArray();
	}
	public static GameObject Find(string path) {
		GameObject[] roots = Roots();
		if (path.Contains("/")) {
			string[] parts = path.Split(new char[] { '/' }, 2);
			foreach (GameObject r in roots) {
				if (r.name != parts[0]) continue;
				Transform t = r.transform.Find(parts[1]);
				if (t != null) return t.go;
			}
			return null;
		}
		foreach (GameObject r in roots) { Transform t = Search(r.transform, path); if (t != null) return t.go; }
		return null;
	}
	static Transform Search(Transform t, string name) {
		if (t.go.name == name) return t;
		foreach (Transform c in t.children) { Transform f = Search(c, name); if (f != null) return f; }
		return null;
	}
}
}
