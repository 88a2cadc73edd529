// Stand-in for Unity's Screen (engine stand-in; size from GAME_SCREEN, default 1280x720).
using System;

namespace UnityEngine {
public static class Screen {
	static int w, h;
	public static int sleepTimeout;

	static Screen() { Reload(); }
	internal static void Reload() {
		w = 1280; h = 720;
		string[] s = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "").Split('x');
		int a, b;
		if (s.Length == 2 && int.TryParse(s[0], out a) && int.TryParse(s[1], out b)) { w = a; h = b; }
	}
	public static int width { get { return w; } }
	public static int height { get { return h; } }
}
}
