// Stand-in for the ClockStone Audio Toolkit (renamed Happy.AudioToolkit by the studio): one playing audio item, on
// its own object with an AudioSource. Nothing is heard: it is playing from Play until stopped (Stop, FinishSequence,
// or the controller's Stop/StopAll/StopMusic) or paused, and each play is kept by the controller
// (AudioController.StandIn). A stopped object is removed once its fade-out time has passed.
using UnityEngine;

namespace Happy.AudioToolkit
{
	public class AudioObject : MonoBehaviour
	{
		internal AudioController controller;
		internal bool paused;
		bool stopped;

		public string audioID { get; internal set; }
		public AudioItem audioItem { get; internal set; }
		public AudioSource primaryAudioSource { get; internal set; }

		public float volume
		{
			get { return primaryAudioSource.volume; }
			set { primaryAudioSource.volume = value; }
		}

		public float pitch { get; set; } = 1f;

		// The delay is not waited for: nothing is heard either way.
		public void Play(float delay)
		{
			stopped = paused = false;
			primaryAudioSource.Play();
			if (controller) controller.played.Add(audioID);
		}

		public void Stop(float fadeOut)
		{
			if (stopped) return;
			stopped = true;
			primaryAudioSource.Stop();
			Destroy(gameObject, fadeOut);
		}

		// Volume ramps are not kept: nothing is heard.
		public void FadeIn(float time)
		{
		}

		public bool IsPlaying()
		{
			return !paused && primaryAudioSource.isPlaying;
		}

		// Ends a looped sequence: the stand-in has no end part to play, so it stops.
		public void FinishSequence()
		{
			Stop(0f);
		}
	}
}
