using UnityEngine;

/// <summary>
/// Plays sound effects and the looping music (clips from Resources/Audio/) at the saved volumes.
/// </summary>
public class Audio : MonoBehaviour {

	private static Audio _manager;

	// Created on first access and kept across scenes
	public static Audio manager {
		get {
			if(_manager == null) {
				GameObject go = new GameObject("[Audio]");
				DontDestroyOnLoad(go);
				_manager = go.AddComponent<Audio>();
			}
			return _manager;
		}
	}

	private AudioSource sfxSource;
	private AudioSource musicSource;

	void Awake() {
		sfxSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
		Registry.OnMusicVolumeChanged += UpdateMusicVolume;
	}

	void OnDestroy() {
		Registry.OnMusicVolumeChanged -= UpdateMusicVolume;
	}

	public void PlaySFX(string name) {
		PlaySFX(name, 1f);
	}

	// An empty name plays nothing
	public void PlaySFX(string name, float volume) {
		if(string.IsNullOrEmpty(name))
			return;
		sfxSource.PlayOneShot(Resources.Load<AudioClip>("Audio/" + name), Registry.savedSFXVolume * volume);
	}

	public void PlayMusic(string name, bool loop) {
		PlayMusic(Resources.Load<AudioClip>("Audio/" + name), loop);
	}

	public void PlayMusic(AudioClip clip, bool loop) {
		musicSource.Stop();
		musicSource.clip = clip;
		musicSource.loop = loop;
		musicSource.volume = Registry.savedMusicVolume;
		musicSource.Play();
	}

	private void UpdateMusicVolume() {
		musicSource.volume = Registry.savedMusicVolume;
	}
}
