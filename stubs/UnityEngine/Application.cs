// Stand-in for Unity's Application (engine stand-in): levels by build order, settings from the environment.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
public static class Application {
	internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
	static int _loadedLevel = -1;

	public static int loadedLevel { get { return _loadedLevel; } internal set { _loadedLevel = value; } }
	public static string loadedLevelName { get { return Host.LevelName(_loadedLevel) ?? ""; } }
	public static bool isLoadingLevel { get { return loads.Count > 0; } }

	public static string persistentDataPath {
		get {
			// The folder comes from GAME_DATA_PATH or the local application data folder and is
			// created on each read, unlike Unity's fixed per-platform path.
			string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "shop-assistant");
			Directory.CreateDirectory(p);
			return p;
		}
	}
	public static SystemLanguage systemLanguage {
		get {
			SystemLanguage l;
			// This is read from GAME_LANGUAGE, with English when unset or unknown, while Unity
			// reads the device's language.
			return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), true, out l) ? l : SystemLanguage.English;
		}
	}

	public static AsyncOperation LoadLevelAsync(int index) {
		if (Host.LevelName(index) == null) { Debug.LogError("Level " + index + " couldn't be loaded because it is not in the build order"); return null; }
		AsyncOperation op = new AsyncOperation { level = index };
		loads.Add(op);
		return op;
	}
	public static AsyncOperation LoadLevelAsync(string name) {
		int i = Host.LevelIndex(name);
		if (i < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the build order"); return null; }
		return LoadLevelAsync(i);
	}

	// frame step 2: the first load, once at 0.9 and allowed, replaces the scene
	internal static void ActivatePending() {
		if (loads.Count == 0) return;
		AsyncOperation op = loads[0];
		if (op.progress < 0.9f || !op.allowSceneActivation) return;
		loads.RemoveAt(0);
		Host.LoadLevelNow(op.level);
		op.progress = 1f;
		op.isDone = true;
		foreach (MonoBehaviour b in Host.behaviours.ToArray())
			if (b.awoken && !b.destroyed && !b.go.isPrefab && b.go.activeInHierarchy) Messages.Call(b, "OnLevelWasLoaded", op.level);
	}
	// frame step 13: the first load reaches 0.9 and waits there
	internal static void Progress() {
		if (loads.Count > 0 && loads[0].progress < 0.9f) loads[0].progress = 0.9f;
	}

	public static void Quit() {
		Host.Print("[app] quit");
		PlayerPrefs.Save();
		Host.quitRequested = true;
	}
}

public class AsyncOperation : YieldInstruction {
	internal int level;
	public bool isDone { get; internal set; }
	public float progress { get; internal set; }
	public bool allowSceneActivation { get; set; } = true;
	public int priority { get; set; }
}
}
