// Stand-in for NGUI's UIToggle: an on/off switch, one of a group when group is not 0 (UI toolkit stand-in).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	static List<UIToggle> active = new List<UIToggle>();

	public int group;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	// A change fires onChange; turning on turns the enabled toggles of the same group off first.
	public bool value {
		get { return mValue; }
		set {
			if (value == mValue) return;
			if (value && group != 0)
				foreach (UIToggle t in active.ToArray())
					if (t != this && t != null && t.group == group) t.value = false;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnEnable() { active.Add(this); }
	void OnDisable() { active.Remove(this); }

	// A checkbox (group 0) always flips; a group option turns off only when optionCanBeNone.
	void OnClick() {
		if (enabled && (!mValue || optionCanBeNone || group == 0)) value = !mValue;
	}
}
