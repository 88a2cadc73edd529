/*
 * Turns the object about its vertical axis when the first touch starts on the right half of the
 * screen and is then dragged sideways. The rotation stops when that touch ends.
 */
using UnityEngine;

public class AvatarRotation : MonoBehaviour 
{
	private const float rotAnglePerSec = 360f;
	private const float rotAnglePerW = 360f;
	private bool swipingOnAvatar = false;
	private bool mouseClicked = false;

	private float deltaXTouch = 0f;
	private float lastMouseXPos = 0f;
	private Vector2 lastTouchPos = Vector3.zero;

	private Touch touch;

	void Update() 
	{
		if(Input.touchCount > 0)
		{
			touch = Input.touches[0];

			Vector2 curTouchPos = touch.position; //not deltaPosition!

			if (touch.phase == TouchPhase.Began) 
			{
				if(touch.position.x >= Screen.width/2)
				{
					swipingOnAvatar = true;
					lastTouchPos = curTouchPos;
				}
			}
			else if(swipingOnAvatar && Input.touches[0].phase == TouchPhase.Moved) 
			{
				// The drag is measured as a fraction of the screen width. Dragging across half the
				// width gives 0.5 × 360 × 2 = 360 degrees. A drag to the right gives a negative
				// angle.
				deltaXTouch = (curTouchPos.x - lastTouchPos.x) / (Screen.width);

				transform.Rotate(Vector3.up, -deltaXTouch * rotAnglePerW * 2f);
			}

			// This runs on every touch frame, so each Moved step measures only the movement since
			// the frame before.
			lastTouchPos = curTouchPos;
			
			if (touch.phase == TouchPhase.Ended) 
			{
				swipingOnAvatar = false;
			}
		}
	}
}
