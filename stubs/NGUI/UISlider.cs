// Stand-in for NGUI's UISlider: a 0..1 value that fires onChange when it changes (UI toolkit stand-in).
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour {
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	public float value {
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}
