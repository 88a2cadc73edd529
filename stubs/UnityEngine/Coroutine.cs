// Stand-in for Unity's Coroutine and yield instructions (engine stand-in; stepped by Host.Frame).
using System;
using System.Collections;

namespace UnityEngine {
public class YieldInstruction {}

public sealed class WaitForSeconds : YieldInstruction {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction {}

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal string method;
	internal bool done, endOfFrame;
	internal object waitOn;
	internal int readyFrame;
	internal float readyTime;

	internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method) {
		if (!owner.go.activeInHierarchy || owner.go.isPrefab || owner.destroyed) {
			Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
			return null;
		}
		Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
		Host.coroutines.Add(c);
		c.Step();
		return c;
	}

	internal bool Ready {
		get {
			if (done || endOfFrame || Time.frameCount < readyFrame || Time.time < readyTime) return false;
			Coroutine c = waitOn as Coroutine;
			if (c != null) return c.done;
			WWW w = waitOn as WWW;
			if (w != null) return w.isDone;
			AsyncOperation a = waitOn as AsyncOperation;
			return a == null || a.isDone;
		}
	}

	internal void Step() {
		bool more;
		try { more = routine.MoveNext(); }
		catch (Exception e) { Host.LogException(e); more = false; }
		if (!more || done) { done = true; ResumeWaiters(); return; }
		object y = routine.Current;
		waitOn = null;
		endOfFrame = false;
		readyTime = 0f;
		readyFrame = Time.frameCount + 1;
		WaitForSeconds ws = y as WaitForSeconds;
		if (ws != null) readyTime = Time.time + ws.seconds;
		else if (y is WaitForEndOfFrame) {
			endOfFrame = true;
			readyFrame = Host.inFrame && Host.phase < 11 ? Time.frameCount : Time.frameCount + 1;
		}
		else if (y is Coroutine && !((Coroutine)y).done || y is WWW || y is AsyncOperation) waitOn = y;
	}

	// a finished coroutine resumes the ones that yielded it, in the same frame
	void ResumeWaiters() {
		foreach (Coroutine w in Host.coroutines.ToArray())
			if (w.waitOn == this && !w.done) w.Step();
	}
}
}
