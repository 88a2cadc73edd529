// Stand-in for Unity's TextMesh (engine stand-in): text whose box widens with the text; drawn by its MeshRenderer.
using System;

namespace UnityEngine {
[RequireComponent(typeof(MeshRenderer))]
public class TextMesh : Component {
	public string text = "";
	public Color color = Color.white;
	public int fontSize;
	public float characterSize = 1f;
	public TextAnchor anchor = TextAnchor.UpperLeft;

	// each character is 0.1 x 0.15 units at characterSize 1 and the default font size (13)
	internal Bounds LocalBounds() {
		string[] lines = (text ?? "").Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = Math.Max(longest, l.Length);
		float f = characterSize * (fontSize > 0 ? fontSize / 13f : 1f);
		Vector3 size = new Vector3(longest * 0.1f * f, lines.Length * 0.15f * f, 0f);
		int a = (int)anchor;
		Vector3 c = new Vector3((1 - a % 3) * size.x * 0.5f, (a / 3 - 1) * size.y * 0.5f, 0f);
		return new Bounds(c, size);
	}
}
}
