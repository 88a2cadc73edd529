// Stand-in for NGUI's UIPanel: a group of widgets with its own alpha and view size (UI toolkit stand-in).
using UnityEngine;

public class UIPanel : UIRect {
	public float alpha = 1f;
	[SerializeField] Vector2 mSize;

	// The screen until anchors give it a size.
	public override Vector2 size { get { return mSize.x > 0f ? mSize : new Vector2(Screen.width, Screen.height); } }

	protected override void SetSize(float w, float h) { mSize = new Vector2(w, h); }

	public Vector2 GetViewSize() { return size; }
}
