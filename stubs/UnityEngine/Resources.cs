// Stand-in for Unity's Resources (engine stand-in): registered factories, then files under <output>/Resources/.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
public static class Resources {
	internal static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();
	internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

	public static Object Load(string path) { return Load(path, typeof(Object)); }
	public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	public static Object Load(string path, Type type) {
		Object o;
		Func<Object> factory;
		if (factories.TryGetValue(path, out factory)) {
			if (!cache.TryGetValue(path, out o) || o == null) {
				Host.BeginBuild();
				try { o = factory(); } finally { Host.EndBuild(); }
				cache[path] = o;
			}
			if (type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}
		string key = "file:" + path + ":" + type.Name;
		if (cache.TryGetValue(key, out o) && o != null) return o;
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		string name = Path.GetFileName(path);
		// Only .json, .txt and .bytes become text assets here; Unity also reads .csv, .xml, .html,
		// .htm, .yaml and .fnt as TextAsset.
		if (type.IsAssignableFrom(typeof(TextAsset)))
			foreach (string ext in new string[] { ".json", ".txt", ".bytes" })
				if (File.Exists(file + ext)) { o = new TextAsset(File.ReadAllBytes(file + ext)) { name = name }; break; }
		if (o == null && type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png")) {
			Texture2D t = new Texture2D(2, 2) { name = name };
			t.LoadImage(File.ReadAllBytes(file + ".png"));
			o = t;
		}
		// The clip holds no sound data here, unlike Unity's.
		if (o == null && type.IsAssignableFrom(typeof(AudioClip)) && (File.Exists(file + ".wav") || File.Exists(file + ".ogg")))
			o = new AudioClip { name = name };
		if (o != null) cache[key] = o;
		return o;
	}
}
}
