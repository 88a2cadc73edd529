// Stand-in for NGUI's UILabel: a text widget (UI toolkit stand-in).
public class UILabel : UIWidget {
	public string text = "";
}
