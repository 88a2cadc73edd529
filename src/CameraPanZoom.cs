using UnityEngine;

/// <summary>
/// The store camera: a one-finger drag pans it sideways between minX and maxX.
/// </summary>
public class CameraPanZoom : MonoBehaviour {

	// Dialogues and popups turn the pan off while they are up
	public static bool allow = true;

	public float minX = -5f;
	public float maxX = 5f;
	// World units per dragged pixel
	public float speed = 0.01f;

	void Awake() {
		allow = true;
	}

	void Update() {
		Touch[] touches = Input.touches;
		if(!allow || touches.Length != 1 || touches[0].phase != TouchPhase.Moved)
			return;

		// The scene follows the finger, so the camera moves the other way
		Vector3 position = transform.position;
		position.x = Mathf.Clamp(position.x - touches[0].deltaPosition.x * speed, minX, maxX);
		transform.position = position;
	}
}
