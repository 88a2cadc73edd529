using UnityEngine;

/// <summary>
/// The loading overlay shown while a scene loads: a child object turned on and off.
/// </summary>
public class LoadingAnim : MonoBehaviour {

	private static LoadingAnim _instance;

	// Created on first access and kept across scenes
	public static LoadingAnim instance {
		get {
			if(_instance == null) {
				GameObject go = new GameObject("[LoadingAnim]");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<LoadingAnim>();
			}
			return _instance;
		}
	}

	private GameObject overlay;

	void Awake() {
		overlay = new GameObject("Overlay");
		overlay.transform.parent = transform;
		overlay.SetActive(false);
	}

	public void Show() {
		overlay.SetActive(true);
	}

	public void Hide() {
		overlay.SetActive(false);
	}
}
