/*
 * Slides door transforms along their local z axis between their starting spots and an open spot.
 * They open while any collider on the watched layers is within 2.35 units. FixedUpdate picks the
 * target each physics step and Update eases every door toward it.
 */
using UnityEngine;

/*
 * This class controls automatic doors, based on collision detection for much more steady operation
 */

public class DoorOMatic : MonoBehaviour {

	private enum DoorPosition {
		Open,
		Closed
	}

	private const float OPEN_DOORS_POSITION = 1.55f;
	private const float DOOR_SPEED = 0.25f;

	public LayerMask watchFor;
	public Transform[] doors;
	
	private Collider[] colliders;

	private float[] initialPositions;
	private float[] finalPositions;
	private DoorPosition targetPosition;

	Transform t;

	Vector3 cacheV3 = new Vector3();

	void Awake() {
		if (doors.Length == 0) {
			Destroy(this);
			return;
		}

		t = transform;
	}

	void Start() {
		initialPositions = new float[doors.Length];
		finalPositions = new float[doors.Length];

		for (int i = 0; i < initialPositions.Length; i++) {
			// The open spot is 2.35 on the side the door starts on: a door starting at z -0.8
			// opens to -2.35.
			finalPositions[i] = Mathf.Sign(initialPositions[i] = this.doors[i].localPosition.z) * 2.35f;
		}

		targetPosition = DoorPosition.Closed;
	}

	void Update() {
		UpdateDoorPosition();
	}
	
	void FixedUpdate () {
		colliders = Physics.OverlapSphere(t.position, 2.35f, watchFor);
		targetPosition = colliders.Length > 0 ? DoorPosition.Open : DoorPosition.Closed;
	}

	void UpdateDoorPosition() {
		for (int i = 0; i < initialPositions.Length; i++) {
			cacheV3 = doors[i].localPosition;
			// Moving a quarter of the remaining gap per frame gives an ease-out whose speed
			// depends on the frame rate.
			cacheV3.z = Mathf.Lerp(cacheV3.z, targetPosition == DoorPosition.Open ? finalPositions[i] : initialPositions[i], DOOR_SPEED);
			doors[i].localPosition = cacheV3;
		}
	}

}
