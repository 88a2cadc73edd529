// Stand-in for Unity's on-screen keyboard (engine stand-in; Host.Type and Host.SubmitKeyboard drive it).
namespace UnityEngine {
public class TouchScreenKeyboard {
	internal static TouchScreenKeyboard current;
	public string text;
	public bool active, done;

	public static bool visible { get { return current != null && current.active && !current.done; } }
	/// <summary>
	/// Every argument but text is ignored here; Unity hands them to the device keyboard.
	/// </summary>
	public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
		bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false) {
		current = new TouchScreenKeyboard { text = text ?? "", active = true };
		return current;
	}
}

public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
}
