// Stand-in for NGUI's UITweener: the timing shared by TweenPosition and TweenScale (UI toolkit stand-in).
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration = 1f, delay;
	float mFactor, mWait;

	protected abstract void Sample(float factor);

	// Plays while enabled (after delay), from `from` to `to` over duration, then disables itself.
	protected void OnEnable() { mWait = delay; }

	protected void Update() {
		if ((mWait -= Time.deltaTime) > 0f) return;
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
		Sample(mFactor);
		if (mFactor >= 1f) enabled = false;
	}

	public void ResetToBeginning() {
		mFactor = 0f;
		Sample(0f);
	}

	public void PlayForward() { enabled = true; }
}
