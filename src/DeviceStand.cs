/*
 * Shows one device from Registry.devices on a stand. It spawns a random or named entry under a
 * child "Device Locator" and grows it in with an elastic tween; RemoveDevice shrinks it to zero
 * and CompleteRemoval then destroys it. Clicking an empty stand spawns a random device with a
 * sound, unless the stand is marked stolen or a store dialogue is running. The shadow renderer is
 * on while a device stands there, and the pulsing, wobbling missing-device sprite appears after a
 * removal.
 */
using UnityEngine;
using System.Collections;

public class DeviceStand : MonoBehaviour {

	public Renderer shadow;
	public ClickListener clickListener;

	public bool spawnOnStart;
	public ParticleSystem spawnParticle;
	public SpriteRenderer missingDevice;

	[HideInInspector]
	public bool thiefStolen;

	private Transform deviceLocator;

	private Device exposedDevice;
	public bool devicePresent {
		get {
			return exposedDevice != null;
		}
	}

	private bool removing;
	private bool alreadySpawnedOnce;

	void Awake() {
		// With no registered devices there is nothing to show, so the component removes itself.
		if (Registry.devices == null || Registry.devices.Length == 0) {
			Destroy(this);
			return;
		}

		try {
			if (this.shadow == null) {
				// Falls back to a child named Shadow; the empty catch leaves shadow null when that
				// child is missing.
				this.shadow = transform.FindChild("Shadow").renderer;
			}
		}catch {}

		if (this.clickListener == null) {
			this.clickListener = GetComponentInChildren<ClickListener>();
		}
		
	}

	void Start() {
		if (this.clickListener != null) {
			this.clickListener.OnElementClicked += HandleDeviceClicked;
		}
		
		if (shadow != null) {
			shadow.enabled = false;
		}

		if (missingDevice != null) {
			missingDevice.renderer.enabled = false;
		}

		if (spawnOnStart) {
			SetDevice();
		}

		if (missingDevice != null) {
			iTween.ScaleBy(missingDevice.gameObject, iTween.Hash(
				"time", 0.25f,
				"easetype", iTween.EaseType.easeInOutSine,
				"looptype", iTween.LoopType.pingPong,
				"amount", Vector3.one * 1.5f
			));
			iTween.RotateBy(missingDevice.gameObject, iTween.Hash(
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInOutSine,
				"looptype", iTween.LoopType.pingPong,
				"z", 0.05f
			));
		}
	}

	void OnDestroy() {
		if (this.clickListener != null) {
			this.clickListener.OnElementClicked -= HandleDeviceClicked;
		}
	}

	public void SetDevice() {
		// The integer Random.Range excludes its maximum, so the id is a valid index whenever the
		// registry is non-empty.
		SetDevice(Random.Range(0, Registry.devices.Length));
	}

	public void SetDevice(int id) {
		if (id < 0 || id >= Registry.devices.Length) {
			return;
		}
		
		// The locator child is looked up once and cached; a stand without one removes this
		// component.
		if ((deviceLocator ?? (deviceLocator = transform.FindChild("Device Locator"))) == null) {
			Destroy(this);
			return;
		}

		StartCoroutine(_SetDevice(id));
	}

	public void SetDeviceSound() {
		Audio.manager.PlaySFX("sfx_baloon_enthusiastic");
		SetDevice ();
	}

	public void SetDevice(string name) {
		for (int i = 0; i < Registry.devices.Length; i++) {
			// Compares the prefab's object name, not modelName, ignoring case; the first match
			// wins and an unknown name does nothing.
			if (Registry.devices[i].name.ToLower() == name.ToLower()) {
				SetDevice(i);
				break;
			}
		}
	}

	public Device GetDevice() {
		return exposedDevice;
	}

	public void RemoveDevice() {
		if (exposedDevice == null) {
			return;
		}
		
		removing = true;
		
		iTween.ScaleTo(exposedDevice.gameObject, iTween.Hash(
			"time", 1f,
			"scale", Vector3.zero,
			"easetype", iTween.EaseType.easeInElastic,
			"oncompletetarget", this.gameObject,
			"oncomplete", "CompleteRemoval"
		));

	}

	private void HandleDeviceClicked(ClickListener sender) {
		// A stand marked stolen ignores clicks until a new spawn clears the mark.
		if (thiefStolen) {
			return;
		}
		
		if (StoreManager.instance != null && StoreManager.instance.dialogueSystem != null && StoreManager.instance.dialogueSystem.IsDialogueOnGoing) {
			return;
		}
		
		if (!devicePresent) {
			this.SetDeviceSound();
		}
		
	}

	private IEnumerator _SetDevice(int id) {
		// An occupied stand ignores the request.
		if (exposedDevice != null) {
			yield break;
		}

		thiefStolen = false;
		
		// The spawn particle is skipped on the very first spawn, so only later refills get the
		// burst.
		if (alreadySpawnedOnce) {
			Instantiate(spawnParticle,transform.position, Quaternion.identity);
		}else{
			alreadySpawnedOnce = true;
		}

		// A removal tween that is still running holds the spawn until CompleteRemoval clears
		// removing.
		while (removing) {
			yield return new WaitForEndOfFrame();
		}

		exposedDevice = Instantiate(Registry.devices[id], deviceLocator.position, deviceLocator.rotation) as Device;
		exposedDevice.transform.parent = deviceLocator;
		exposedDevice.transform.name = exposedDevice.modelName;

		// The prefab's own scale is kept as the tween target before the device is collapsed to
		// zero.
		Vector3 targetScale = exposedDevice.transform.localScale;
		exposedDevice.transform.localScale = Vector3.zero;

		iTween.ScaleTo(exposedDevice.gameObject, iTween.Hash(
			"time", 1f,
			"scale", targetScale,
			"easetype", iTween.EaseType.easeOutElastic
		));

		if (shadow != null) {
			shadow.enabled = true;
		}

		if (missingDevice != null) {
			missingDevice.renderer.enabled = false;
		}

	}

	/// <summary>
	/// Called by iTween by name when the shrink tween from RemoveDevice finishes.
	/// </summary>
	private void CompleteRemoval() {
		if (exposedDevice != null) {
			Destroy(exposedDevice.gameObject);
		}
		
		removing = false;

		if (shadow != null) {
			shadow.enabled = false;
		}

		if (missingDevice != null) {
			missingDevice.renderer.enabled = true;
		}
		
	}

}
