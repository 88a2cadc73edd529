// Stand-in for NGUI's UICenterOnChild: moves its object so that one child sits at the parent's origin (UI toolkit stand-in).
using UnityEngine;

public class UICenterOnChild : MonoBehaviour {
	public System.Action<GameObject> onCenter;

	public void CenterOn(Transform target) {
		Vector3 p = target.localPosition, s = transform.localScale;
		transform.localPosition = new Vector3(-p.x * s.x, -p.y * s.y, transform.localPosition.z);
		if (onCenter != null) onCenter(target.gameObject);
	}
}
