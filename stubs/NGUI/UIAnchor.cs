// Stand-in for NGUI's UIAnchor: places its object at a side of the screen (UI toolkit stand-in).
using UnityEngine;

public class UIAnchor : MonoBehaviour {
	public enum Side { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Side side = Side.Center;
	public Vector2 pixelOffset;
	public bool runOnlyOnce = true;

	// Screen pixels around the centre, in the UIRoot's space (world space without a root).
	void Update() {
		int i = (int)side;
		Vector3 p = new Vector3((i % 3 - 1) * Screen.width / 2f + pixelOffset.x, (1 - i / 3) * Screen.height / 2f + pixelOffset.y, 0f);
		UIRoot root = GetComponentInParent<UIRoot>();
		if (root != null) p = root.transform.TransformPoint(p);
		transform.position = new Vector3(p.x, p.y, transform.position.z);
		if (runOnlyOnce) enabled = false;
	}
}
