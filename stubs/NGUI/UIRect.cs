// Stand-in for NGUI's UIRect: the anchored rectangle shared by widgets and panels (UI toolkit stand-in).
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	// An anchored edge sits at `relative` across its target's rectangle (0 left/bottom, 1 right/top),
	// plus `absolute` pixels. A target without a UIRect is a point.
	[System.Serializable]
	public class AnchorPoint {
		public Transform target;
		public float relative;
		public int absolute;

		public void Set(float relative, float absolute) {
			this.relative = relative;
			this.absolute = Mathf.RoundToInt(absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint { relative = 1f };
	public AnchorPoint bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint { relative = 1f };

	public abstract Vector2 size { get; }
	protected abstract void SetSize(float w, float h);

	protected void Update() {
		if (leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null)
			UpdateAnchors();
	}

	public void UpdateAnchors() {
		Vector3 s = transform.lossyScale;
		if (s.x == 0f || s.y == 0f) return;
		Vector2 x = Span(leftAnchor, rightAnchor, 0), y = Span(bottomAnchor, topAnchor, 1);
		transform.position = new Vector3((x.x + x.y) / 2f, (y.x + y.y) / 2f, transform.position.z);
		SetSize((x.y - x.x) / s.x, (y.y - y.x) / s.y);
	}

	// World-space low and high edges on one axis; an edge without target keeps the size.
	Vector2 Span(AnchorPoint lo, AnchorPoint hi, int axis) {
		float s = transform.lossyScale[axis], e = size[axis] * s, c = transform.position[axis];
		float a = lo.target != null ? Edge(lo, s, axis) : c - e / 2f;
		float b = hi.target != null ? Edge(hi, s, axis) : c + e / 2f;
		if (lo.target == null) a = b - e;
		else if (hi.target == null) b = a + e;
		return new Vector2(a, b);
	}

	static float Edge(AnchorPoint p, float scale, int axis) {
		UIRect r = p.target.GetComponent<UIRect>();
		float h = r != null ? r.size[axis] * p.target.lossyScale[axis] / 2f : 0f;
		return p.target.position[axis] - h + 2f * h * p.relative + p.absolute * scale;
	}
}
