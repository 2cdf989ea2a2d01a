// Stand-in for Unity (UnityEngine): nothing is heard. An AudioSource keeps its settings and is playing from Play
// until Stop.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;
		public float volume { get; set; } = 1f;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class AudioListener : Behaviour { }
}
