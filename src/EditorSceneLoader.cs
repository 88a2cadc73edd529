/*
 * Destroys its whole GameObject at once when it wakes.
 */
using UnityEngine;

public class EditorSceneLoader : MonoBehaviour {

	void Awake() {
		DestroyImmediate(this.gameObject);
	}

}
