// Stand-in for Unity's Random (engine stand-in; seeded from GAME_SEED, else from the clock).
namespace UnityEngine {
public static class Random {
	static int _seed;
	static System.Random rng;

	static Random() {
		int s;
		seed = int.TryParse(System.Environment.GetEnvironmentVariable("GAME_SEED"), out s) ? s : System.Environment.TickCount;
	}

	public static int seed {
		get { return _seed; }
		set { _seed = value; rng = new System.Random(value); }
	}

	public static float value { get { return (float)rng.NextDouble(); } }

	// int: max exclusive (min when the range is empty)
	public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	// float: between the two, whichever order they come in
	public static float Range(float min, float max) { return min + (max - min) * value; }

	public static Vector2 insideUnitCircle {
		get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
	}
	public static Vector3 insideUnitSphere {
		get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
	}
	public static Vector3 onUnitSphere {
		get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; }
	}
	public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
}
}
