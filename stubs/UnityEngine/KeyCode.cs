// Stand-in for Unity's KeyCode (engine stand-in; the keys the game and its UI read).
namespace UnityEngine {
public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
	UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, KeypadEnter = 271,
	Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
}
}
