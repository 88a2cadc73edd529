/*
 * Turns this object to look at a camera transform, either once at Start, every LateUpdate, or for
 * one frame when oneFrame is set.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {

	public bool onStart = true;
	public bool onUpdate;

	public Transform targetCamera;

	[HideInInspector]
	public bool oneFrame;

	Transform t;

	void Awake() {
		t = transform;
	}

	void Start() {
		if (!this.onStart) {
			return;
		}

		FaceCameraNow();
	}

	void LateUpdate () {
		if (!this.onUpdate && !this.oneFrame) {
			return;
		}

		this.oneFrame = false;

		FaceCameraNow();
	}

	void FaceCameraNow() {
		// With no camera assigned, the main camera is used and kept.
		if (this.targetCamera == null) {
			targetCamera = Camera.main.transform;
		}

		t.LookAt(targetCamera, Vector3.up);
	}
}
