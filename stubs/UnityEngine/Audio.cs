// Stand-in for Unity (UnityEngine, UnityEngine.Audio): nothing is heard. An AudioSource keeps its clip and volume
// and is playing from Play until Stop; clips, listeners and mixers keep the values set on them.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
	}

	public class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }
		public void Play() { playing = true; }
		public void Play(ulong delay) { playing = true; }
		public void PlayDelayed(float delay) { playing = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = true; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
		void Awake() { if (playOnAwake && clip != null) playing = true; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		internal static void Reset() { volume = 1f; pause = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public bool SetFloat(string name, float value) { return true; }
		public bool GetFloat(string name, out float value) { value = 0f; return true; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; set; }
	}
}
