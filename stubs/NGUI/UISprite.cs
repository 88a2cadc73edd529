// Stand-in for NGUI's UISprite: a widget showing a named sprite of an atlas (UI toolkit stand-in).
public class UISprite : UIWidget {
	public UIAtlas atlas;
	public string spriteName;
}
