// Stand-in for NGUI's UIInput: a text field selected by a click and typed into (UI toolkit stand-in).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
	static UIInput selection;

	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>(), onSubmit = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	// Shown on the label; a change fires onChange.
	public string value {
		get { return mValue; }
		set {
			if (value == mValue) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick() { selection = this; }

	// While selected, takes this frame's typed characters: '\b' deletes, '\n' or '\r' submits and deselects.
	void Update() {
		if (selection != this) return;
		string s = mValue;
		foreach (char c in Input.inputString) {
			if (c == '\b') {
				if (s.Length > 0) s = s.Substring(0, s.Length - 1);
			} else if (c == '\n' || c == '\r') {
				value = s;
				selection = null;
				EventDelegate.Execute(onSubmit);
				return;
			} else s += c;
		}
		value = s;
	}
}
