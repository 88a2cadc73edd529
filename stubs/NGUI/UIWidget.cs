// Stand-in for NGUI's UIWidget: a sized, coloured rectangle of the UI (UI toolkit stand-in).
using UnityEngine;

public class UIWidget : UIRect {
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public Color color = Color.white;
	[SerializeField] int mWidth = 100, mHeight = 100;
	[SerializeField] AspectRatioSource mKeep;
	[SerializeField] float mAspect = 1f;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	// While the aspect ratio is kept, setting one side sets the other from it.
	public int width {
		get { return mWidth; }
		set { mWidth = value; if (mKeep != AspectRatioSource.Free) mHeight = Mathf.RoundToInt(value / mAspect); }
	}

	public int height {
		get { return mHeight; }
		set { mHeight = value; if (mKeep != AspectRatioSource.Free) mWidth = Mathf.RoundToInt(value * mAspect); }
	}

	// Leaving Free takes the ratio of the current size.
	public AspectRatioSource keepAspectRatio {
		get { return mKeep; }
		set { mKeep = value; if (value != AspectRatioSource.Free) mAspect = (float)mWidth / mHeight; }
	}

	public override Vector2 size { get { return new Vector2(mWidth, mHeight); } }

	protected override void SetSize(float w, float h) {
		mWidth = Mathf.RoundToInt(w);
		mHeight = Mathf.RoundToInt(h);
	}
}
