/*
 * Splits the container's width evenly among its child buttons and sets each button's width to that
 * share minus the padding. Unless the parent's name contains "tab", the width is clamped to 0–175.
 * For example, width 800 with 4 buttons and padding 10 gives 190, which is clamped to 175.
 */
using UnityEngine;

public class UIAvatarColorGrid : MonoBehaviour 
{
	public int cellPadding = 0;
	float containerWidth = 0f;

	// Use this for initialization
	void Start () 
	{
		containerWidth = GetComponent<UIWidget>().width;

		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		float buttonWidth = containerWidth / buttons.Length;
		
		UIGrid grid = GetComponent<UIGrid>();
		grid.cellWidth = buttonWidth;

		int cellWidth = Mathf.FloorToInt(buttonWidth) - cellPadding;

		cellWidth = !transform.parent.name.ToLower().Contains("tab") ? Mathf.Clamp(cellWidth, 0, 175) : cellWidth;

		foreach(UIButton b in buttons)
		{
			b.GetComponent<UIWidget>().width = cellWidth;

		}

		// The flag is set and Reposition is called right away, so the grid lays out with the new
		// widths.
		grid.repositionNow = true;
		grid.Reposition();
	}
}
