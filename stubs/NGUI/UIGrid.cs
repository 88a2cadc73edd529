// Stand-in for NGUI's UIGrid: lays its active children out in cells, in child order (UI toolkit stand-in).
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update() {
		if (repositionNow) Reposition();
	}

	// Horizontal: left to right from the origin, a new row below every maxPerLine (0: one row).
	// Vertical: downwards, a new column every maxPerLine.
	public void Reposition() {
		repositionNow = false;
		int i = 0;
		for (int c = 0; c < transform.childCount; c++) {
			Transform t = transform.GetChild(c);
			if (!t.gameObject.activeSelf) continue;
			int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
			if (arrangement == Arrangement.Vertical) { int s = a; a = b; b = s; }
			t.localPosition = new Vector3(a * cellWidth, -b * cellHeight, t.localPosition.z);
			i++;
		}
	}
}
