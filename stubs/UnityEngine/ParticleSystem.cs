// Stand-in for Unity (UnityEngine): ParticleSystem, nothing drawn and no particles. From Play (or its wake with
// playOnAwake) it plays for startDelay + duration (a looping one until Stop) and is alive startLifetime longer,
// on the simulated clock; its settings keep the values set on them.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		[NonSerialized] float playedAt;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public int particleCount { get { return 0; } }
		public bool isPlaying { get { return playing && (loop || Time.time < playedAt + startDelay + duration); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		float shapeLength = 5f;

		public struct ShapeModule
		{
			readonly ParticleSystem system;
			internal ShapeModule(ParticleSystem system) { this.system = system; }
			public float length { get { return system.shapeLength; } set { system.shapeLength = value; } }
		}

		void Awake() { if (playOnAwake) Begin(); }
		void Begin() { playing = true; playedAt = Time.time; }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { Begin(); if (withChildren) ForChildren(p => p.Begin()); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; if (withChildren) ForChildren(p => p.playing = false); }
		public void Clear() { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return playing && (loop || Time.time < playedAt + startDelay + duration + startLifetime); }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }

		void ForChildren(Action<ParticleSystem> action)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
		}
	}
}
