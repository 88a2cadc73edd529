/*
 * Destroys its GameObject once the attached particle system is no longer alive.
 */
using UnityEngine;

public class ParticleBehaviour : MonoBehaviour {

	ParticleSystem ps;

	void Awake() {
		this.ps = GetComponent<ParticleSystem>();
	}

	void Update () {
		if (this.ps != null) {
			if (!this.ps.IsAlive()) {
				Destroy(this.gameObject);
			}
		}
	}

}
