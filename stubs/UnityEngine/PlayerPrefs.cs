// Stand-in for Unity's PlayerPrefs (engine stand-in; kept in <persistentDataPath>/playerprefs.json).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
public static class PlayerPrefs {
	// values are stored as "i:<int>", "f:<float>" or "s:<string>"
	static Dictionary<string, string> prefs;
	static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

	static Dictionary<string, string> Prefs {
		get {
			if (prefs == null)
				prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
			return prefs;
		}
	}
	internal static void Unload() { prefs = null; }
	static string Get(string key, char kind) { string v; return Prefs.TryGetValue(key, out v) && v[0] == kind ? v.Substring(2) : null; }

	public static void SetInt(string key, int value) { Prefs[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
	public static void SetFloat(string key, float value) { Prefs[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
	public static void SetString(string key, string value) { Prefs[key] = "s:" + value; }
	public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
	public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
	public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
	public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
	public static void DeleteKey(string key) { Prefs.Remove(key); }
	public static void DeleteAll() { Prefs.Clear(); }
	public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Prefs)); }
}
}
