// Stand-in for NGUI's UIButton: runs its onClick delegates when clicked and tints its widget by state (UI toolkit stand-in).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color hover = new Color(0.88f, 0.78f, 0.59f), pressed = new Color(0.72f, 0.64f, 0.48f), disabledColor = Color.grey;
	[SerializeField] Color mDefault;
	[SerializeField] bool mInited;
	bool mPressed;

	// The widget's own colour until set.
	public Color defaultColor {
		get {
			if (!mInited) {
				mInited = true;
				UIWidget w = GetComponent<UIWidget>();
				mDefault = w != null ? w.color : Color.white;
			}
			return mDefault;
		}
		set { mInited = true; mDefault = value; Show(); }
	}

	// Off disables the collider too, so clicks don't reach it.
	public bool isEnabled {
		get { Collider c = GetComponent<Collider>(); return enabled && (c == null || c.enabled); }
		set {
			enabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			Show();
		}
	}

	void Show() {
		Color d = defaultColor;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = !isEnabled ? disabledColor : mPressed ? pressed : d;
	}

	void OnPress(bool down) {
		if (!isEnabled) return;
		mPressed = down;
		Show();
	}

	void OnClick() {
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
