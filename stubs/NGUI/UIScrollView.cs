// Stand-in for NGUI's UIScrollView: content that can be put back at its start position (UI toolkit stand-in).
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	Vector3 mStart;

	void Awake() { mStart = transform.localPosition; }

	public void ResetPosition() { transform.localPosition = mStart; }
}
