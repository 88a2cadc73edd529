// Stand-in for NGUI's TweenScale: scales its object's local scale over time (UI toolkit stand-in).
using UnityEngine;

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}
