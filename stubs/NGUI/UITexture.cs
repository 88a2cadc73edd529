// Stand-in for NGUI's UITexture: a widget showing a texture (UI toolkit stand-in).
using UnityEngine;

public class UITexture : UIWidget {
	public Texture mainTexture;

	// Sizes the widget to the texture's own pixels.
	public void MakePixelPerfect() {
		if (mainTexture != null) SetSize(mainTexture.width, mainTexture.height);
	}
}
