using UnityEngine;

/// <summary>
/// Utility class - Provides text input that works across all
/// possible devices, both touch or non-touch
/// </summary>
public static class TextInputManager {
    private static TouchScreenKeyboard _keyboard = null;
    public static TouchScreenKeyboard keyboard {
        get { return _keyboard; }
    }
    public static void GetInput(TextInputBox box) {
        // The keyboard starts with the box's current text. It is stored statically, so a second
        // call replaces the keyboard the first caller was tracking.
        _keyboard = TouchScreenKeyboard.Open(
            box.text,
            TouchScreenKeyboardType.Default,
            false, false, false, false
        );
        // The box's coroutine reads keyboard while it runs, so the field must be set before the
        // coroutine starts.
        box.StartCoroutine(box.UpdateText());
    }
}
