using UnityEngine;

/// <summary>
/// Reports clicks/taps on this object's collider. Press and release are also sent to the object
/// as "MouseDown" / "MouseUp" (TextInputBox listens to those).
/// </summary>
public class ClickListener : MonoBehaviour {

	public event System.Action<ClickListener> OnElementClicked;

	void OnMouseDown() {
		SendMessage("MouseDown", SendMessageOptions.DontRequireReceiver);
	}

	void OnMouseUp() {
		SendMessage("MouseUp", SendMessageOptions.DontRequireReceiver);
	}

	void OnMouseUpAsButton() {
		if(OnElementClicked != null)
			OnElementClicked(this);
	}
}
