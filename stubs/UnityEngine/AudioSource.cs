// Stand-in for Unity's AudioSource and AudioClip (engine stand-in; no sound, it logs what plays).
using System.Globalization;

namespace UnityEngine {
public class AudioClip : Object {}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1f;
	public bool loop, playOnAwake = true;

	public void Play() {
		if (clip == null) return;
		Print(clip, volume);
	}
	public void Stop() {}
	public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) Print(clip, volume * volumeScale); }
	static void Print(AudioClip clip, float v) { Host.Print("[audio] " + clip.name + " volume " + v.ToString("0.##", CultureInfo.InvariantCulture)); }

	internal override void EngineAwake() { if (playOnAwake && _enabled) Play(); }
}
}
