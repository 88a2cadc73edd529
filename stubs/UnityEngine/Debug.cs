// Stand-in for Unity's Debug (engine stand-in; prints through Host.Print).
namespace UnityEngine {
public static class Debug {
	static string Text(object m) { return m == null ? "Null" : m.ToString(); }
	public static void Log(object message) { Host.Print("[log] " + Text(message)); }
	/// <summary>
	/// Context is ignored here; Unity links it to the logged message.
	/// </summary>
	public static void Log(object message, Object context) { Log(message); }
	public static void LogWarning(object message) { Host.Print("[warning] " + Text(message)); }
	public static void LogWarning(object message, Object context) { LogWarning(message); }
	public static void LogError(object message) { Host.Print("[error] " + Text(message)); }
	public static void LogError(object message, Object context) { LogError(message); }
}
}
