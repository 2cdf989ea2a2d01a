// Stand-in for Unity (UnityEngine): ParticleSystem, nothing simulated. It is playing from Play (or on wake with
// playOnAwake) until Stop; it has no particles; its settings keep the values set on them.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public float playbackSpeed { get; set; } = 1f;
		public float time { get; set; }
		public int particleCount { get { return 0; } }
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public bool isPaused { get { return false; } }

		void Awake() { if (playOnAwake) playing = true; }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; if (withChildren) ForChildren(p => p.playing = true); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; if (withChildren) ForChildren(p => p.playing = false); }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return playing && loop; }
		public void Emit(int count) { }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }
		public void Simulate(float t) { }

		void ForChildren(Action<ParticleSystem> action)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
		}
	}
}
