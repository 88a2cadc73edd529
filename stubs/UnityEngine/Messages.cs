// Part of the engine stand-in: calls script methods by name (SendMessage family, lifecycle messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
internal static class Messages {
	internal static readonly object NoArg = new object();
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

	// methods of that name with 0 or 1 parameter, most derived first
	static List<MethodInfo> Candidates(Type type, string name) {
		Dictionary<string, List<MethodInfo>> byName;
		if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, List<MethodInfo>>();
		List<MethodInfo> list;
		if (!byName.TryGetValue(name, out list)) {
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
						&& !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			byName[name] = list;
		}
		return list;
	}

	static bool IsNumeric(Type t) { return t.IsPrimitive && t != typeof(bool) && t != typeof(char) || t == typeof(decimal); }

	// a 1-parameter overload that accepts the argument wins, else a 0-parameter one
	internal static MethodInfo Find(Type type, string name, object arg) {
		MethodInfo zero = null, best = null;
		int bestScore = 0;
		foreach (MethodInfo m in Candidates(type, name)) {
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) { if (zero == null) zero = m; continue; }
			Type pt = ps[0].ParameterType;
			int score = arg == NoArg ? 1 : arg == null ? (pt.IsValueType ? 0 : 3)
				: pt == arg.GetType() ? 4 : pt.IsInstanceOfType(arg) ? 3 : IsNumeric(pt) && IsNumeric(arg.GetType()) ? 2 : 0;
			if (score > bestScore) { best = m; bestScore = score; }
		}
		return arg == NoArg ? zero ?? best : best ?? zero;
	}

	internal static object Convert(object arg, Type to) {
		if (arg == NoArg) return to.IsValueType ? Activator.CreateInstance(to) : null;
		if (arg != null && !to.IsInstanceOfType(arg) && IsNumeric(to)) return System.Convert.ChangeType(arg, to);
		return arg;
	}

	// calls the method on one script; an IEnumerator result is started as a coroutine
	internal static bool Call(MonoBehaviour mb, string name, object arg) {
		MethodInfo m = Find(mb.GetType(), name, arg);
		if (m == null) return false;
		object result;
		try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { Convert(arg, m.GetParameters()[0].ParameterType) }); }
		catch (TargetInvocationException e) { Host.LogException(e.InnerException); return true; }
		IEnumerator routine = result as IEnumerator;
		if (routine != null && !mb.destroyed) mb.StartCoroutine(routine);
		return true;
	}

	// direction: 0 the object, 1 it and its active descendants, -1 it and its ancestors
	internal static void Send(GameObject go, string name, object arg, SendMessageOptions options, int direction) {
		List<GameObject> targets = new List<GameObject>();
		if (direction < 0) for (Transform t = go.transform; t != null; t = t._parent) targets.Add(t.go);
		else if (direction > 0) Collect(go.transform, targets);
		else targets.Add(go);
		bool received = false;
		foreach (GameObject target in targets) {
			if (target.destroyed || target.isPrefab || !target.activeInHierarchy) continue;
			foreach (Component c in target.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && Call(mb, name, arg)) received = true;
			}
		}
		if (!received && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + name + " has no receiver!");
	}
	static void Collect(Transform t, List<GameObject> into) {
		if (!t.go.activeInHierarchy) return;
		into.Add(t.go);
		foreach (Transform c in t.children) Collect(c, into);
	}
}
}
