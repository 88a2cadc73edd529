// Part of the engine stand-in: Instantiate's deep copy, following Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
internal static class Cloner {
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<Type, List<KeyValuePair<FieldInfo, bool>>> fieldCache = new Dictionary<Type, List<KeyValuePair<FieldInfo, bool>>>();
	static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>();

	internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation) {
		if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
		if (original is Material) return new Material((Material)original);
		if (src == null) return original.ShallowCopy();
		Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		Host.BeginBuild();
		try {
			GameObject copy = CopyObject(src, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = placed ? position : src.transform.position;
			copy.transform.rotation = placed ? rotation : src.transform.rotation;
			copy.transform.localScale = src.transform.localScale;
			return (Object)map[original];
		} finally { Host.EndBuild(); }
	}

	static GameObject CopyObject(GameObject src, Transform parent, Dictionary<object, object> map) {
		GameObject dst = new GameObject(src._name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
		dst.activeSelfField = src.activeSelfField;
		map[src] = dst;
		map[src.transform] = dst.transform;
		Transform t = dst.transform;
		t.lp = src.transform.lp; t.lr = src.transform.lr; t.ls = src.transform.ls;
		if (parent != null) { t._parent = parent; parent.children.Add(t); }
		foreach (Component c in src.components) {
			if (c is Transform) continue;
			Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
			dst.Attach(nc);
			map[c] = nc;
		}
		foreach (Transform child in src.transform.children) CopyObject(child.go, t, map);
		return dst;
	}

	// fields to copy, with true for the engine's own (all their state) and false for scripts' (Unity's rule)
	static List<KeyValuePair<FieldInfo, bool>> Fields(Type type) {
		List<KeyValuePair<FieldInfo, bool>> list;
		if (fieldCache.TryGetValue(type, out list)) return list;
		list = new List<KeyValuePair<FieldInfo, bool>>();
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Flags)) {
				if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				bool engine = t.Namespace == "UnityEngine";
				if (engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializable(f.FieldType))
					list.Add(new KeyValuePair<FieldInfo, bool>(f, engine));
			}
		fieldCache[type] = list;
		return list;
	}

	static bool IsSerializable(Type t) {
		bool ok;
		if (serializable.TryGetValue(t, out ok)) return ok;
		serializable[t] = false;
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) ok = true;
		else if (t.IsArray) ok = t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
		else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ok = IsSerializable(t.GetGenericArguments()[0]);
		else if (typeof(Delegate).IsAssignableFrom(t)) ok = false;
		else if (t.IsValueType) ok = true;
		else ok = t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		return serializable[t] = ok;
	}

	static void CopyFields(object src, object dst, Dictionary<object, object> map) {
		foreach (KeyValuePair<FieldInfo, bool> f in Fields(src.GetType()))
			f.Key.SetValue(dst, Copy(f.Key.GetValue(src), f.Value, map));
	}

	static object Copy(object v, bool engine, Dictionary<object, object> map) {
		object m;
		// A null field stays null here, whereas Unity's serializer fills a null field of a
		// serializable class type with a new instance.
		if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
		if (v is Object) return map.TryGetValue(v, out m) ? m : v;
		Type t = v.GetType();
		if (t.IsArray) {
			Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), engine, map), i);
			return b;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
			IList l = (IList)Activator.CreateInstance(t);
			foreach (object o in (IList)v) l.Add(Copy(o, engine, map));
			return l;
		}
		if (engine) {
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
				return Activator.CreateInstance(t, v);
			return v;
		}
		if (t.IsValueType) {
			if (t.Namespace == "UnityEngine") return v;
			object box = RuntimeHelpers.GetObjectValue(v);
			CopyFields(v, box, map);
			return box;
		}
		// A plain object reached twice gets one copy here, so shared references stay shared,
		// unlike Unity's serializer, which gives each field its own copy.
		if (map.TryGetValue(v, out m)) return m;
		object copy = t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		map[v] = copy;
		CopyFields(v, copy, map);
		return copy;
	}
}
}
