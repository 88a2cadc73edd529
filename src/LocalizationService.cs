using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Localized strings from Resources/lang/<Language>/strings (a JSON object key -> text), with
/// Italian as the fallback language, as Device.ParseData does.
/// </summary>
public static class LocalizationService {

	private static Dictionary<string, object> table;

	public static string GetString(string key) {
		return GetString(key, true);
	}

	// A missing key gives the key itself (feature names and values pass through)
	public static string GetString(string key, bool logMissing) {
		if(table == null)
			table = LoadData("strings") as Dictionary<string, object>;
		object text;
		if(key != null && table.TryGetValue(key, out text))
			return text as string;
		if(logMissing)
			Debug.LogWarning("Missing localized string [" + key + "]");
		return key;
	}

	// The JSON data file lang/<system language>/<file>, else the Italian one
	public static object LoadData(string file) {
		TextAsset asset = Resources.Load<TextAsset>("lang/" + Application.systemLanguage + "/" + file);
		if(asset == null)
			asset = Resources.Load<TextAsset>("lang/" + SystemLanguage.Italian + "/" + file);
		return Json.Deserialize(asset.text);
	}
}
