using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
	public interface IAudioController 
	{
		AudioObject Play(string audioItemName, Transform posInWorld = null, float volume = 1.0f, float offset = 0.0f, float fadeIn = 0.0f);
		/// <summary>
		/// The string and AudioItems overloads share the same defaults. Keep them matched when
		/// changing either.
		/// </summary>
		AudioObject Play(AudioItems audioItem, Transform posInWorld = null, float volume = 1.0f, float offset = 0.0f, float fadeIn = 0.0f);

		AudioObject PlayMusic(string musicName, bool reset = false);
		AudioObject PlayMusic(AudioItems musicItem, bool reset = false);
		AudioObject RestartMusic();
		void StopMusic();
		void FadeOutMusic(float fadeOut);
		void FadeMusicToVolume(float value);

		//Playes a random sound from the param list
		AudioObject PlayRandomSound(string[] audioItemNames, Transform pos);
		AudioObject PlayRandomSound(AudioItems[] audioItemNames, Transform pos);

		//Plays a a list of sounds once right after another
		List<AudioObject> PlayListOfSounds(string[] audioItemNames, Transform worldPos = null, float volume = 1.0f, float offset = 1.0f, float fadeIn = 0.0f);
		List<AudioObject> PlayListOfSounds(AudioItems[] audioItemNames, Transform worldPos = null, float volume = 1.0f, float offset = 1.0f, float fadeIn = 0.0f);

		/// <summary>
		/// Mute and UnMute act on all audio, while the pairs below each cover only music or only
		/// effects.
		/// </summary>
		void Mute();
		void UnMute();

		void MuteMusic();
		void UnmuteMusic();

		void MuteEffects();
		void UnmuteEffects();

		/// <summary>
		/// Stops all audio items with the given attribute.
		/// </summary>
		bool StopAllAudioItems(string audioItemId);

		/// <summary>
		/// Loads the Audio controller into memory.
		/// </summary>
		void LoadAudioController();

		/// <summary>
		/// Unloads and Destroys the Audio controller from memory.
		/// </summary>
		void RemoveAudioController();

		/// <summary>
		/// Sets the max distance for which audio sound fading should begin.
		/// </summary>
		void SetMaxDistance(float value);
	}
}
