// Stand-in for NGUI's UICenterOnChild: moves its object so that one child sits at the parent's origin (UI toolkit stand-in).
using UnityEngine;

public class UICenterOnChild : MonoBehaviour {
	public System.Action<GameObject> onCenter;

	public void CenterOn(Transform target) {
		Vector3 p = target.localPosition, s = transform.localScale;
		transform.localPosition = new Vector3(-p.x * s.x, -p.y * s.y, transform.localPosition.z);
		if (onCenter != null) onCenter(target.gameObject);
	}

	// A drag moves the children sideways; on release the child nearest the origin is centred
	void OnDrag(Vector2 delta) { transform.localPosition += new Vector3(delta.x, 0f, 0f); }

	void OnPress(bool pressed) {
		if (pressed) return;
		Transform nearest = null;
		foreach (Transform child in transform)
			if (nearest == null || Mathf.Abs(Offset(child)) < Mathf.Abs(Offset(nearest))) nearest = child;
		if (nearest != null) CenterOn(nearest);
	}

	float Offset(Transform child) { return transform.localPosition.x + child.localPosition.x * transform.localScale.x; }
}
