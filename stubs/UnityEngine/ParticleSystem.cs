// Stand-in for Unity's ParticleSystem (engine stand-in; no particles: it plays for its duration).
namespace UnityEngine {
public class ParticleSystem : Component {
	public float duration = 5f;
	public bool loop = true, playOnAwake = true;
	internal bool playing;
	internal float elapsed;

	ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this }; }
	public void Play(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) if (!p.playing) { p.playing = true; p.elapsed = 0f; } }
	public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) p.playing = false; }
	/// <summary>
	/// This reports only whether a system is still playing, while Unity also counts a system as
	/// alive after Stop as long as emitted particles remain.
	/// </summary>
	public bool IsAlive(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) if (p.playing) return true; return false; }

	internal override void EngineAwake() { if (playOnAwake) Play(false); }
	internal override void Tick() {
		if (!playing) return;
		elapsed += Time.deltaTime;
		if (!loop && elapsed >= duration) playing = false;
	}
}
}
