// Stand-in for Unity's Input, Touch and TouchPhase (engine stand-in; the host feeds each frame's state).
using System.Collections.Generic;

namespace UnityEngine {
public static class Input {
	static Touch[] _touches = new Touch[0];
	static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
	static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
	static Vector2 lastTouch;
	internal static string inputStringField = "";

	public static bool multiTouchEnabled = true;
	public static Vector3 mousePosition { get; private set; }
	public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
	public static int touchCount { get { return _touches.Length; } }
	public static Touch GetTouch(int index) { return _touches[index]; }
	public static bool GetMouseButton(int button) { return held[button]; }
	public static bool GetMouseButtonDown(int button) { return down[button]; }
	public static bool GetMouseButtonUp(int button) { return up[button]; }
	public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
	public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	public static string inputString { get { return inputStringField; } }

	internal static void Clear() {
		BeginFrame();
		for (int i = 0; i < 3; i++) held[i] = false;
		keysHeld.Clear();
	}
	// frame step 3: what happened last frame is over
	internal static void BeginFrame() {
		// Touches last one staged frame only; after it touchCount is 0 though the button stays
		// held, whereas Unity keeps a held finger as a Stationary touch.
		_touches = new Touch[0];
		for (int i = 0; i < 3; i++) down[i] = up[i] = false;
		keysDown.Clear(); keysUp.Clear();
		inputStringField = "";
	}
	static void SetTouch(Vector2 p, TouchPhase phase) {
		Touch t = new Touch { position = p, phase = phase,
			deltaPosition = phase == TouchPhase.Began ? Vector2.zero : p - lastTouch };
		lastTouch = p;
		_touches = new Touch[] { t };
	}
	internal static void MouseDown(Vector2 p, int button) { mousePosition = p; held[button] = down[button] = true; }
	internal static void MouseUp(Vector2 p, int button) { mousePosition = p; held[button] = false; up[button] = true; }
	internal static void Press(Vector2 p, int button) { SetTouch(p, TouchPhase.Began); MouseDown(p, button); }
	internal static void Move(Vector2 p) { SetTouch(p, TouchPhase.Moved); mousePosition = p; }
	internal static void Release(Vector2 p, int button) { SetTouch(p, TouchPhase.Ended); MouseUp(p, button); }
	internal static void KeyDown(KeyCode k) { keysHeld.Add(k); keysDown.Add(k); }
	internal static void KeyUp(KeyCode k) { keysHeld.Remove(k); keysUp.Add(k); }
}

/// <summary>
/// Only position, deltaPosition and phase exist here; Unity's Touch also carries fingerId, tapCount
/// and other fields.
/// </summary>
public struct Touch {
	public Vector2 position { get; set; }
	public Vector2 deltaPosition { get; set; }
	public TouchPhase phase { get; set; }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
