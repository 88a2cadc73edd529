// Stand-in for Unity's Gizmos (engine stand-in; editor drawing, does nothing).
namespace UnityEngine {
public static class Gizmos {
	public static Color color;
	public static void DrawWireCube(Vector3 center, Vector3 size) {}
}
}
