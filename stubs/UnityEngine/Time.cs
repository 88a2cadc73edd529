// Stand-in for Unity's Time (engine stand-in; advanced by Host.Frame at a fixed step).
namespace UnityEngine {
public static class Time {
	static float _timeScale = 1f;
	public static float time { get; internal set; }
	public static float deltaTime { get; internal set; }
	internal static float unscaledTime { get; set; }
	public static float unscaledDeltaTime { get; internal set; }
	/// <summary>
	/// Follows the simulated unscaled time; Unity's counts real seconds, advancing even within a
	/// frame.
	/// </summary>
	public static float realtimeSinceStartup { get { return unscaledTime; } }
	public static int frameCount { get; internal set; }
	public static float fixedDeltaTime = 0.02f;
	public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }

	internal static void Reset() {
		time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
		frameCount = 0;
		_timeScale = 1f;
	}
}
}
