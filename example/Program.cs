// The start: boots level 0, runs the frame loop in real time and plays typed commands between frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program {
	/// <summary>
	/// Used by State for each level of the type chain: DeclaredOnly returns just the fields
	/// declared on that exact type, so State climbs BaseType itself and can stop before Component,
	/// Behaviour and MonoBehaviour.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	/// <summary>
	/// Set only by the quit command; both input loops check it before taking the next line, so the
	/// rest of the input is ignored.
	/// </summary>
	static bool done;

	/// <summary>
	/// Registers the scenes before booting so level 0 can load, then feeds each input line to Run
	/// until quit, end of input or a quit request from the game.
	/// </summary>
	static void Main(string[] args) {
		Console.OutputEncoding = Encoding.UTF8;
		GameScenes.Register();
		Host.realtime = true;
		Host.Boot();
		// commands from a file or a pipe run one after another
		if (args.Length > 0 || Console.IsInputRedirected) {
			// A file argument takes precedence over piped input; in this mode the loop calls no
			// Host.Frame itself, so game time moves only through the commands, such as wait.
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while (!done && !Host.quitRequested && (line = input.ReadLine()) != null) Run(line);
		} else {
			// at a terminal the game goes on while a command is typed
			BlockingCollection<string> lines = new BlockingCollection<string>();
			// A background thread, so a blocked ReadLine never keeps the process alive;
			// CompleteAdding at end of input lets IsCompleted turn true once the queue is drained.
			new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
			while (!done && !Host.quitRequested && !lines.IsCompleted) {
				string line;
				// TryTake does not block, so each pass either runs one waiting command or advances
				// one frame, and the game keeps running while nothing is typed.
				if (lines.TryTake(out line)) Run(line); else Host.Frame();
			}
		}
		// quit and the end of the input close the game, which writes PlayerPrefs
		if (!Host.quitRequested) Application.Quit();
	}

	static void Run(string line) {
		// Missing arguments make a[n] throw ArgumentOutOfRangeException, which the catch below
		// prints, so a short command reports an error instead of ending the program.
		List<string> a = Split(line);
		// Blank lines and lines whose first word starts with # are skipped, which allows comments
		// in command files.
		if (a.Count == 0 || a[0].StartsWith("#")) return;
		try {
			switch (a[0]) {
			case "click": Host.Click(Obj(a[1])); break;
			case "mouse": Host.MouseClick(int.Parse(a[1])); break;
			case "key": Host.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
			case "swipe": Host.Swipe(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4]))); break;
			case "drag": Host.Drag(Obj(a[1]), new Vector2(F(a[2]), F(a[3]))); break;
			// Reads the raw line rather than the split words, so inner spacing survives: '  type
			// "hi  there"' trims to 'type "hi  there"', drops the first four characters, trims to
			// '"hi  there"' and strips the quotes to 'hi  there'.
			case "type": Host.Type(line.TrimStart().Substring(4).Trim().Trim('"')); break;
			case "enter": if (TouchScreenKeyboard.visible) Host.SubmitKeyboard(); else Host.Type("\n"); break;
			case "wait": Host.RunSeconds(F(a[1])); break;
			case "show": if (a[1] == "-") ShowStatic(a); else Show(Obj(a[1])); break;
			case "list": foreach (GameObject g in a.Count > 1 ? new GameObject[] { Obj(a[1]) } : Host.Roots()) List(g.transform, ""); break;
			case "send":
				// A fourth word is passed as one argument typed by Arg; a missing receiver is not
				// an error.
				if (a.Count > 3) Obj(a[1]).SendMessage(a[2], Arg(a[3]), SendMessageOptions.DontRequireReceiver);
				else Obj(a[1]).SendMessage(a[2], SendMessageOptions.DontRequireReceiver);
				break;
			case "call": Call(a); break;
			case "set": Set(a); break;
			case "quit": done = true; break;
			default: Out("unknown command " + a[0] + " (click, mouse, key, swipe, type, enter, wait, show, list, send, call, set, quit)"); break;
			}
		} catch (Exception e) {
			// Reflection wraps exceptions thrown by an invoked method in
			// TargetInvocationException, so the inner message is the one that is useful.
			Out("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
		}
	}

	// words separated by spaces; "quoted words" stay together
	static List<string> Split(string line) {
		// Quote characters are dropped, not kept: 'call A "x y" 3' gives call, A, x y and 3.
		List<string> r = new List<string>();
		StringBuilder cur = null;
		bool quoted = false;
		foreach (char ch in line) {
			// Starting a token on a quote makes "" yield an empty word instead of nothing.
			if (ch == '"') { quoted = !quoted; cur = cur ?? new StringBuilder(); }
			else if (char.IsWhiteSpace(ch) && !quoted) { if (cur != null) r.Add(cur.ToString()); cur = null; }
			else (cur = cur ?? new StringBuilder()).Append(ch);
		}
		// Flushes the last word, which has no trailing space to end it.
		if (cur != null) r.Add(cur.ToString());
		return r;
	}

	static void Out(string s) { Console.Out.WriteLine(s); }
	/// <summary>
	/// Invariant culture, so "1.5" parses the same on every system locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	/// <summary>
	/// Throws with the path so Run prints which lookup failed.
	/// </summary>
	static GameObject Obj(string path) { GameObject g = Host.Find(path); if (g == null) throw new Exception("no object " + path); return g; }
	/// <summary>
	/// Builds the full path from the root, e.g. "Root/Panel/Button".
	/// </summary>
	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	/// <summary>
	/// Tries int, then float, then bool, then falls back to the text: "3" is int 3, "3.5" is float
	/// 3.5, "true" is bool and "abc" stays a string.
	/// </summary>
	static object Arg(string s) {
		int i; float f; bool b;
		if (int.TryParse(s, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		if (bool.TryParse(s, out b)) return b;
		return s;
	}

	// ---- inspection
	static void List(Transform t, string indent) {
		GameObject g = t.gameObject;
		// Indentation grows by two spaces per depth; inactive marks only the object's own flag,
		// and Transform is left out of the component list since every object has one.
		Out(indent + g.name + (g.activeSelf ? "" : " (inactive)") + " {" + string.Join(", ", g.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "}");
		foreach (Transform c in t) List(c, indent + "  ");
	}

	static void Show(GameObject g) {
		Transform t = g.transform;
		// Three cases: active in the hierarchy; set active but hidden by an inactive parent; or
		// switched off itself.
		Out(Path(t) + (g.activeInHierarchy ? " active" : g.activeSelf ? " inactive (parent)" : " inactive") + ", layer " + g.layer + ", tag " + g.tag);
		Out("  position " + t.position.ToString("F2") + " local " + t.localPosition.ToString("F2") + " rotation " + t.eulerAngles.ToString("F1") + " scale " + t.localScale.ToString("F3"));
		foreach (Component c in g.GetComponents<Component>())
			if (!(c is Transform)) Out("  " + c.GetType().Name + (c is Behaviour && !((Behaviour)c).enabled ? " (disabled)" : "") + ":" + State(c));
		if (t.childCount > 0) Out("  children: " + string.Join(", ", t.Cast<Transform>().Select(x => x.name)));
	}

	// "show - Type [member]": public static state; a member holding components shows each of them
	static void ShowStatic(List<string> a) {
		Type type;
		Target("-", a[2], out type);
		foreach (MemberInfo m in type.GetMembers(BindingFlags.Static | BindingFlags.Public)) {
			// && binds tighter than ||, so a member is skipped when a member name was given and
			// does not match, or when it is neither a field nor a property without index
			// parameters.
			if (a.Count > 3 && m.Name != a[3] || !(m is FieldInfo || m is PropertyInfo && ((PropertyInfo)m).GetIndexParameters().Length == 0)) continue;
			object v = m is FieldInfo ? ((FieldInfo)m).GetValue(null) : ((PropertyInfo)m).GetValue(null);
			Out(type.Name + "." + m.Name + " = " + Fmt(v));
			if (a.Count > 3 && v is IList)
				foreach (object o in (IList)v) Out("  " + (o is Component ? ((Component)o).name + ":" + State(o) : Fmt(o)));
		}
	}

	// public (and serialized) fields and public properties of scripts; all fields of engine parts
	static string State(object c) {
		StringBuilder sb = new StringBuilder();
		HashSet<string> seen = new HashSet<string>();
		bool engine = c.GetType().Namespace == "UnityEngine";
		// The loop stops at the engine base classes, so only members of the script's own classes,
		// or of engine classes below Component, are printed.
		for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
			// Names containing '<' are skipped; seen keeps a name from printing twice when a
			// derived type redeclares it.
			foreach (FieldInfo f in t.GetFields(All))
				if (!f.Name.Contains("<") && (engine || f.IsPublic) && Simple(f.FieldType) && seen.Add(f.Name))
					sb.Append(" " + f.Name + "=" + Fmt(f.GetValue(c)));
			// Engine components show fields only, private ones included; for scripts any property
			// getter that throws is silently left out.
			if (!engine)
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (p.CanRead && p.GetIndexParameters().Length == 0 && Simple(p.PropertyType) && seen.Add(p.Name))
						try { sb.Append(" " + p.Name + "=" + Fmt(p.GetValue(c))); } catch { }
		}
		return sb.ToString();
	}

	static bool Simple(Type t) {
		// Arrays and List<T> count as simple when their element type does, so a List<Vector3>
		// field is printed.
		if (t.IsArray) return Simple(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Simple(t.GetGenericArguments()[0]);
		// Also accepts top-level [Serializable] classes without a namespace from the game's own
		// assembly; Fmt then prints their public fields.
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Namespace == "UnityEngine" || typeof(Object).IsAssignableFrom(t)
			|| t.IsClass && !t.IsNested && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(GameScenes).Assembly && t.Namespace == null;
	}

	static string Fmt(object o) {
		if (o == null) return "null";
		if (o is string) return "\"" + ((string)o).Replace("\n", "\\n") + "\"";
		if (o is float) return ((float)o).ToString("0.###", CultureInfo.InvariantCulture);
		if (o is Mesh) return "mesh(" + ((Mesh)o).vertices.Length + " vertices, " + ((Mesh)o).triangles.Length + " indices)";
		if (o is Material) {
			Material m = (Material)o;
			return m.shader.name + "(tex " + Fmt(m.mainTexture) + ", offset " + m.mainTextureOffset + ", tint " + m.GetColor("_TintColor") + ")";
		}
		// The cast selects Unity's == operator, so a destroyed object prints null instead of a
		// stale name.
		if (o is Object) return (Object)o == null ? "null" : ((Object)o).name;
		if (o is IList) {
			IList l = (IList)o;
			// Shows at most 12 items, then the full count: a 20-item list ends with ", ... 20]".
			return "[" + string.Join(", ", l.Cast<object>().Take(12).Select(Fmt)) + (l.Count > 12 ? ", ... " + l.Count : "") + "]";
		}
		Type t = o.GetType();
		if (t.IsClass && t.Assembly == typeof(GameScenes).Assembly)
			return "{" + string.Join(", ", t.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Fmt(f.GetValue(o)))) + "}";
		return o.ToString();
	}

	// ---- calls: "-" as path calls static members
	static object Target(string path, string comp, out Type type) {
		// Matches the simple type name in the game assembly, and the first match wins.
		type = typeof(GameScenes).Assembly.GetTypes().FirstOrDefault(t => t.Name == comp);
		if (type == null) throw new Exception("no type " + comp);
		// A null target tells Call and Set to use static members.
		if (path == "-") return null;
		GameObject g = Host.Find(path);
		Component c = g == null ? null : g.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == comp);
		if (c != null) return c;
		// a singleton made on first use (UserDataSync.syncAgent, SalePopupMgr.instance, ...)
		Type ty = type;
		// When no such component exists, or the path is missing, a public static property
		// returning the type itself stands in as the instance.
		PropertyInfo p = ty.GetProperties(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(x => x.PropertyType == ty);
		object o = p != null ? p.GetValue(null) : null;
		if (o == null) throw new Exception("no " + comp + " on " + path);
		return o;
	}

	static void Call(List<string> a) {
		Type type;
		object target = Target(a[1], a[2], out type);
		string[] args = a.Skip(4).ToArray();
		// Among overloads the first public method with the name and a fitting argument count is
		// taken.
		MethodInfo m = type.GetMethods((target == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public)
			.FirstOrDefault(x => x.Name == a[3] && Fits(x, args.Length));
		if (m == null) throw new Exception("no public method " + a[3] + " taking " + args.Length + " arguments");
		int i = 0;
		// Delegate parameters get printing callbacks; the others take the words in order, and
		// those left over take their default values. ToArray runs the select once, in parameter
		// order, so i advances correctly.
		object[] values = m.GetParameters().Select(p => IsCallback(p.ParameterType) ? Callback(p.ParameterType)
			: i < args.Length ? Conv(args[i++], p.ParameterType) : p.DefaultValue).ToArray();
		object r = m.Invoke(target, values);
		// An IEnumerator from a component method is started as a coroutine so it runs over the
		// following frames; otherwise any non-void result is printed.
		if (r is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
		else if (m.ReturnType != typeof(void)) Out(type.Name + "." + m.Name + " returned " + Fmt(r));
	}

	// the arguments fill the parameters that are not callbacks
	static bool Fits(MethodInfo m, int n) {
		ParameterInfo[] ps = m.GetParameters().Where(p => !IsCallback(p.ParameterType)).ToArray();
		// For Foo(int a, int b = 2, Action done) the callback is set aside, so one or two
		// arguments fit.
		return n <= ps.Length && n >= ps.Count(p => !p.IsOptional);
	}

	static void Set(List<string> a) {
		Type type;
		object target = Target(a[1], a[2], out type);
		BindingFlags f = (target == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public;
		// A writable property wins over a field of the same name.
		PropertyInfo p = type.GetProperties(f).FirstOrDefault(x => x.Name == a[3] && x.CanWrite);
		FieldInfo fi = type.GetField(a[3], f);
		if (p != null) p.SetValue(target, Conv(a[4], p.PropertyType));
		else if (fi != null) fi.SetValue(target, Conv(a[4], fi.FieldType));
		else throw new Exception("no member " + a[3] + " on " + type.Name);
	}

	static object Conv(string s, Type t) {
		if (t == typeof(string) || t == typeof(object)) return s;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color)) {
			// Parentheses are optional and a Color without a fourth part gets alpha 1: "(1,0,0)"
			// gives opaque red.
			float[] v = s.Trim('(', ')').Split(',').Select(F).ToArray();
			return t == typeof(Vector2) ? new Vector2(v[0], v[1]) : t == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
		}
		if (t == typeof(GameObject)) return Obj(s);
		// Looks up the object by path and takes its component of the parameter type.
		if (typeof(Component).IsAssignableFrom(t)) return Obj(s).GetComponent(t);
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// Action parameters get a callback that prints what it is given
	static bool IsCallback(Type t) { return typeof(Delegate).IsAssignableFrom(t); }
	static Delegate Callback(Type t) {
		Type[] g = t.IsGenericType ? t.GetGenericArguments() : Type.EmptyTypes;
		MethodInfo m = typeof(Program).GetMethod("Callback" + g.Length, BindingFlags.Static | BindingFlags.NonPublic);
		// Picks Callback0, 1 or 2 by the delegate's number of generic arguments and closes the
		// generic helper over them, so Action<int> gets Callback1<int>.
		return (Delegate)(g.Length > 0 ? m.MakeGenericMethod(g) : m).Invoke(null, null);
	}
	static Action Callback0() { return () => Out("[callback]"); }
	static Action<A> Callback1<A>() { return x => Out("[callback] " + Fmt(x)); }
	static Action<A, B> Callback2<A, B>() { return (x, y) => Out("[callback] " + Fmt(x) + ", " + Fmt(y)); }
}
