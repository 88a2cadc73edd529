// Stand-in for the iTween tween library: each tween is a component on its target, run in Update.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	// grouped In, Out, InOut per curve family; the last three stand alone
	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
		linear, spring, punch
	}
	public enum LoopType { none, loop, pingPong }
	enum Kind { Value, MoveTo, MoveBy, RotateTo, RotateBy, ScaleTo, ScaleBy, PunchPosition, ShakeRotation }

	Kind kind;
	Hashtable args;
	float time, delay, elapsed;
	EaseType ease;
	LoopType loop;
	bool begun, done, reverse, local, world;
	Vector3 from, to;
	Quaternion q0;
	Type valueType;

	public static Hashtable Hash(params object[] a) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < a.Length; i += 2) h[a[i]] = a[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleBy); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation); }

	public static void Stop(GameObject target) {
		foreach (iTween t in target.GetComponents<iTween>()) t.Kill();
	}

	// 0 = value tweens (many run side by side), else the transform part a tween drives
	static int Channel(Kind k) {
		switch (k) {
			case Kind.MoveTo: case Kind.MoveBy: case Kind.PunchPosition: return 1;
			case Kind.RotateTo: case Kind.RotateBy: case Kind.ShakeRotation: return 2;
			case Kind.ScaleTo: case Kind.ScaleBy: return 3;
			default: return 0;
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind) {
		// a new tween replaces running ones that drive the same transform part
		if (Channel(kind) != 0)
			foreach (iTween old in target.GetComponents<iTween>())
				if (Channel(old.kind) == Channel(kind)) old.Kill();
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		// Only "time" sets the duration here; the "speed" key, which iTween uses to derive the
		// duration from the distance travelled, is not read.
		t.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		t.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		// The ease and loop types must be enum values here; iTween also accepts their names as
		// strings, which these casts reject.
		t.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		t.loop = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		t.local = args.Contains("islocal") && (bool)args["islocal"];
		t.world = args.Contains("space") && (Space)args["space"] == Space.World;
	}

	void Kill() {
		if (done) return;
		done = true;
		Destroy(this);
	}

	void Update() {
		if (done) return;
		if (args == null) { Kill(); return; }   // a copy made by Instantiate has no state
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		// No "onstart" message is sent when a tween begins, unlike iTween, which sends it at this
		// point.
		if (!begun) { begun = true; Begin(); }
		float t = time > 0f ? (elapsed - delay) / time : 1f;
		if (loop != LoopType.none && time > 0f) {
			while (t >= 1f) {
				t -= 1f;
				elapsed -= time;
				if (loop == LoopType.pingPong) reverse = !reverse;
			}
		}
		if (t < 1f) {
			Apply(reverse ? 1f - t : t);
			return;
		}
		Apply(1f);
		done = true;
		Destroy(this);
		if (args.Contains("oncomplete"))
			Send("oncomplete", "oncompletetarget", args.Contains("oncompleteparams") ? args["oncompleteparams"] : null);
	}

	void Send(string key, string targetKey, object arg) {
		GameObject target = args.Contains(targetKey) ? (GameObject)args[targetKey] : gameObject;
		if (target == null) return;
		if (arg == null) target.SendMessage((string)args[key], SendMessageOptions.DontRequireReceiver);
		else target.SendMessage((string)args[key], arg, SendMessageOptions.DontRequireReceiver);
	}

	// start values are taken when the delay is over
	void Begin() {
		Transform tr = transform;
		switch (kind) {
			case Kind.Value:
				object f = args["from"], e = args["to"];
				// Only Vector3, Vector2 and numbers are told apart; iTween's ValueTo also tweens
				// Color and Rect values, which here fall through to Convert.ToSingle.
				valueType = e is Vector3 ? typeof(Vector3) : e is Vector2 ? typeof(Vector2) : typeof(float);
				from = Vec(f);
				to = Vec(e);
				break;
			case Kind.MoveTo:
				from = local ? tr.localPosition : tr.position;
				to = Target("position", from);
				break;
			case Kind.MoveBy:
				local = false;
				from = tr.position;
				to = from + (world ? Amount(0f) : tr.rotation * Amount(0f));
				break;
			case Kind.RotateTo:
				from = (local ? tr.localRotation : tr.rotation).eulerAngles;
				to = Target("rotation", from);
				for (int i = 0; i < 3; i++) to[i] = from[i] + Mathf.DeltaAngle(from[i], to[i]);
				break;
			case Kind.RotateBy:
				q0 = world ? tr.rotation : tr.localRotation;
				to = Amount(0f) * 360f;   // amount is in full turns
				break;
			case Kind.ScaleTo:
				from = tr.localScale;
				to = Target("scale", from);
				break;
			case Kind.ScaleBy:
				from = tr.localScale;
				to = Vector3.Scale(from, Amount(1f));
				break;
			case Kind.PunchPosition:
				from = tr.position;
				to = world ? Amount(0f) : tr.rotation * Amount(0f);
				break;
			case Kind.ShakeRotation:
				q0 = tr.localRotation;
				to = Amount(0f);
				break;
		}
	}

	static Vector3 Vec(object o) {
		if (o is Vector3) return (Vector3)o;
		if (o is Vector2) return (Vector2)o;
		return new Vector3(Convert.ToSingle(o), 0f, 0f);
	}

	// the key's Vector3 (or current value), then single axes from "x"/"y"/"z"
	Vector3 Target(string key, Vector3 current) {
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : current;
		return Axes(v);
	}
	Vector3 Amount(float unset) {
		return args.Contains("amount") ? (Vector3)args["amount"] : Axes(new Vector3(unset, unset, unset));
	}
	Vector3 Axes(Vector3 v) {
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	void Apply(float t) {
		Transform tr = transform;
		float e = t >= 1f ? 1f : Ease(ease, t);
		Vector3 v = Vector3.LerpUnclamped(from, to, e);
		switch (kind) {
			case Kind.Value:
				object val = valueType == typeof(Vector3) ? v : valueType == typeof(Vector2) ? (Vector2)v : (object)v.x;
				if (args.Contains("onupdate")) Send("onupdate", "onupdatetarget", val);
				return;
			case Kind.MoveTo: case Kind.MoveBy:
				if (local) tr.localPosition = v; else tr.position = v;
				break;
			case Kind.RotateTo:
				if (local) tr.localRotation = Quaternion.Euler(v); else tr.rotation = Quaternion.Euler(v);
				break;
			case Kind.RotateBy:
				if (world) tr.rotation = Quaternion.Euler(to * e) * q0; else tr.localRotation = q0 * Quaternion.Euler(to * e);
				break;
			case Kind.ScaleTo: case Kind.ScaleBy:
				tr.localScale = v;
				break;
			case Kind.PunchPosition:
				// a quick kick towards amount that swings back and settles at the start
				tr.position = from + to * ((1f - t) * (1f - t) * Mathf.Sin(t * Mathf.PI * 5f));
				break;
			case Kind.ShakeRotation:
				// a fading vibration of up to amount degrees, ending at the start
				tr.localRotation = q0 * Quaternion.Euler(to * ((1f - t) * Mathf.Sin(t * 60f)));
				break;
		}
		if (args.Contains("onupdate")) Send("onupdate", "onupdatetarget", args["onupdateparams"]);
	}

	// In for each family; Out and InOut are mirrored from it
	static float Ease(EaseType type, float t) {
		switch (type) {
			case EaseType.linear: case EaseType.punch: return t;
			// spring borrows the Back curve's overshoot here; iTween's spring is a curve of its
			// own that oscillates about the end value before settling.
			case EaseType.spring: return 1f - In(8, 1f - t);
		}
		int fam = (int)type / 3;
		switch ((int)type % 3) {
			case 0: return In(fam, t);
			case 1: return 1f - In(fam, 1f - t);
			default: return t < 0.5f ? In(fam, 2f * t) / 2f : 1f - In(fam, 2f - 2f * t) / 2f;
		}
	}

	static float In(int fam, float t) {
		switch (fam) {
			case 0: case 1: case 2: case 3: return Mathf.Pow(t, fam + 2);
			case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case 6: return 1f - Mathf.Sqrt(1f - t * t);
			case 7: return 1f - BounceOut(1f - t);
			case 8: return t * t * (2.70158f * t - 1.70158f);
			default: return t <= 0f ? 0f : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
		}
	}

	static float BounceOut(float t) {
		const float k = 7.5625f, d = 2.75f;
		if (t < 1f / d) return k * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
		t -= 2.625f / d;
		return k * t * t + 0.984375f;
	}
}
