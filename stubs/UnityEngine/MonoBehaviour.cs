// Stand-in for Unity's MonoBehaviour (engine stand-in): scripts, coroutines, Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
public class MonoBehaviour : Behaviour {
	[NonSerialized] internal bool started, enabledState;

	public static void print(object message) { Debug.Log(message); }

	/// <summary>
	/// No check for an inactive object here; Unity refuses to start a coroutine then and logs an
	/// error.
	/// </summary>
	public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
	public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, Messages.NoArg); }
	public Coroutine StartCoroutine(string methodName, object value) {
		MethodInfo m = Messages.Find(GetType(), methodName, value);
		if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
		object[] args = m.GetParameters().Length == 0 ? null : new object[] { Messages.Convert(value, m.GetParameters()[0].ParameterType) };
		return Coroutine.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
	}
	public void StopCoroutine(string methodName) { foreach (Coroutine c in Host.coroutines) if (ReferenceEquals(c.owner, this) && c.method == methodName) c.done = true; }
	public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in Host.coroutines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true; }
	public void StopAllCoroutines() { foreach (Coroutine c in Host.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true; }

	public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, time = Time.time + time, rate = -1f }); }
	public void InvokeRepeating(string methodName, float time, float repeatRate) {
		Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, time = Time.time + time, rate = repeatRate });
	}
	public void CancelInvoke() { Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
	public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
}
}
