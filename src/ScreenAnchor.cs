/*
 * Snaps or tweens this object to the nearest horizontal and/or vertical screen edge, inset by
 * distanceFromBorder, at the object's depth from the camera. The anchor point comes from the
 * starting position in Awake and is only recomputed when Anchor is called with forceRefresh.
 */
using UnityEngine;

public class ScreenAnchor : MonoBehaviour {

	public Camera targetCamera;

	public bool anchorX = true;
	public bool anchorY;
	
	public Vector2 distanceFromBorder;

	public bool anchorOnStart = true;
	public bool smoothAnchor;

	private Vector3 anchorPosition = Vector3.zero;

    private Rect screen;
    
    public Vector3 anchor {
        get {
            return anchorPosition;
        }
    }

	void Awake() {
		UpdateAnchorPoint();
	}

	void Start() {
		if (this.anchorOnStart) {
            Anchor();
		}
	}

	public void Anchor(bool forceRefresh = false) {
		if (forceRefresh) {
			 UpdateAnchorPoint();
		}

		if (smoothAnchor) {
			iTween.MoveTo(this.gameObject, iTween.Hash(
				"time", .5f,
				"position", anchorPosition,
				"easetype", iTween.EaseType.easeOutSine
			));
		}else{
			this.transform.position = anchorPosition;
		}
	}


    private void UpdateAnchorPoint() {
        Vector3 position = this.transform.position;

        // The camera-to-object distance is the screen depth, so the corner points lie at the
        // object's depth; an unset camera falls back to the main camera and keeps it.
        float dist = Vector3.Distance(position, (targetCamera ?? (targetCamera = Camera.main)).transform.position);
        Vector3 tV3 = targetCamera.ScreenToWorldPoint(new Vector3(0f, 0f, dist));
        screen.x = tV3.x;
        screen.y = tV3.y;


        tV3 = targetCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, dist));
        // screen.width and screen.height hold the top-right corner's world coordinates, not a
        // size, so the centre below is the midpoint of the two corners.
        screen.width = tV3.x;
        screen.height = tV3.y;
  


        anchorPosition = this.transform.position;
		
		Vector2 screenCenter = Vector2.zero;
		screenCenter.x = screen.x + ((screen.width - screen.x) * .5f);
		screenCenter.y = screen.y + ((screen.height - screen.y) * .5f);
		
		if (anchorX) {
			// The half the object is on picks the edge: with corners at x -5 and 5 and an inset of
			// 1, an object at x 2 anchors to 4 and one at -2 anchors to -4.
			anchorPosition.x = anchorPosition.x >= screenCenter.x ? screen.width - distanceFromBorder.x : screen.x + distanceFromBorder.x;
		}
		
		if (anchorY) {
			anchorPosition.y = anchorPosition.y >= screenCenter.y ? screen.height - distanceFromBorder.y : screen.y + distanceFromBorder.y;
		}
		
	}
}
