/*
 * Destroys this component in Awake. Update quits the application on Escape while the scene at
 * build index 1 is loaded.
 */
using UnityEngine;

public class PCDedicatedActions : MonoBehaviour {

	void Awake() {
		Destroy(this);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && Application.loadedLevel == 1) {
			Application.Quit();
		}
	}
	
}
