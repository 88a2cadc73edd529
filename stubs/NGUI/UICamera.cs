// Stand-in for NGUI's UICamera: its switches decide whether the host delivers UI clicks (UI toolkit stand-in).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour {
	static List<UICamera> list = new List<UICamera>();

	public bool useMouse = true, useTouch = true, useKeyboard = true;

	// UI clicks are accepted only while some enabled, active UICamera takes mouse or touch.
	void Awake() {
		list.Add(this);
		Host.uiInputAllowed = () => list.Exists(c => c != null && c.enabled && c.gameObject.activeInHierarchy && (c.useMouse || c.useTouch));
	}

	void OnDestroy() { list.Remove(this); }
}
