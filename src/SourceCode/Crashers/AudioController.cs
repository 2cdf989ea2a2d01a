/*
 * Wraps the static Happy.AudioToolkit.AudioController behind an instance API. LoadAudioController
 * asynchronously loads and instantiates the toolkit prefab into AudioControllerGO, and Play,
 * PlayMusic and StopAllAudioItems throw until that object exists. Every sound overload ends up in
 * the string Play, which converts AudioItems values to their member names and wraps results with
 * AudioObject.CreateFromObject. CurrentSong lets a repeated PlayMusic request be skipped. Volume
 * is set globally or per category, with "Music" handled apart from the rest. RemoveAudioController
 * tears everything down and tells listeners through DestroyAudioListenerMsg.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Foundation;
using Happy.Feedback_;
using Happy.AudioToolkit;
using Happy.Messages;

namespace Crashers
{
    public class AudioController : IAudioController
    {
        //Constants
        const string LOG_TAG = "AudioController";
        /// <summary>
        /// Used by both the load and the unload, so the two refer to the same registration.
        /// </summary>
        const string LOADER_ID = "System://AudioController";
        /// <summary>
        /// Subtracted every 0.1 s by Co_FadeMusicVolume, so music falls by about 0.5 volume per
        /// second.
        /// </summary>
        const float MUSIC_FADE_DECREMENT_VALUE = .05f;

        //Injections
        public GameObject AudioControllerGO;
        private IAssetProvider AssetProvider;
        private IHappyMessengerHub MessengerHub;
        //InternalState
        private string CurrentSong = string.Empty;
        private List<string> AvailableAudioItemNames;
        public float MaxDistanceToSet = 50f;

        public AudioController(IAssetProvider assetProvider, IHappyMessengerHub messengerHub)
        {
            AssetProvider = assetProvider;
            MessengerHub = messengerHub;
        }

        public void SetMaxDistance(float value)
        {
            MaxDistanceToSet = value;
        }

        /// <summary>
        /// Without a position the sound is placed at AudioControllerGO's transform. Fade-in runs
        /// only when fadeIn is non-zero and the toolkit result is non-null.
        /// </summary>
        public AudioObject Play(string audioItemName, Transform posInWorld = null , float volume = 1.0f, float offset = 0.0f, float fadeIn = 0.0f)
        {
            TestIfControllerIsInstantiated();

            Transform posToSet = (posInWorld != null) ? posInWorld : AudioControllerGO.transform ;
            
            Happy.AudioToolkit.AudioObject happyAudioObject = Happy.AudioToolkit.AudioController.Play(audioItemName, posToSet, volume, offset, maxDist: 0.0f);
            if (fadeIn != 0.0f && happyAudioObject != null) happyAudioObject.FadeIn(time: fadeIn);

            AudioObject resultSound = AudioObject.CreateFromObject(happyAudioObject);
            
            return resultSound;
        }

        /// <summary>
        /// Plays the item named exactly like the enum member, e.g. AudioItems.Gravel_Hit plays
        /// "Gravel_Hit".
        /// </summary>
        public AudioObject Play(AudioItems audioItem, Transform posInWorld = null, float volume = 1.0f, float offset = 0.0f, float fadeIn = 0.0f)
        {
            return Play(audioItem.ToString(), posInWorld, volume, offset, fadeIn);
        }


        /// <summary>
        /// Returns null for an empty array; otherwise plays one uniformly chosen name with Play's
        /// default volume, offset and fade-in.
        /// </summary>
        public AudioObject PlayRandomSound(string[] audioItemNames, Transform pos)
        {
            if(audioItemNames.Length == 0)
            {
                return null;
            }
            else
            {
                // The int Random.Range excludes its upper bound: with three names, index is 0, 1
                // or 2.
                int index = UnityEngine.Random.Range(0, audioItemNames.Length);
                string soundName = audioItemNames[index];
                AudioObject audioObject = Play(soundName, pos);
                return audioObject;
            }
        }

        public AudioObject PlayRandomSound(AudioItems[] audioItems, Transform pos)
        {
            if (audioItems.Length == 0)
            {
                return null;
            }
            else
            {
                int index = UnityEngine.Random.Range(0, audioItems.Length);
                string soundName = audioItems[index].ToString();
                AudioObject audioObject = Play(soundName, pos);
                return audioObject;
            }
        }

        /// <summary>
        /// Starts all sounds at once and returns them in input order; an empty array gives an empty
        /// list. Offset defaults to 1.0 here, not to Play's 0.0.
        /// </summary>
        public List<AudioObject> PlayListOfSounds(string[] audioItemNames, Transform worldPos = null, float volume = 1.0f, float offset = 1.0f, float fadeIn = 0.0f)
        {
            List<AudioObject> audioObjectList = new List<AudioObject>();

            //Start all sounds
            foreach (string audioItemName in audioItemNames)
            {
                AudioObject resultSound = Play(audioItemName, worldPos, volume, offset, fadeIn);
                audioObjectList.Add(resultSound);
            }
            return audioObjectList;
        }

        public List<AudioObject> PlayListOfSounds(AudioItems[] audioItems, Transform worldPos = null, float volume = 1.0f, float offset = 1.0f, float fadeIn = 0.0f)
        {
            List<AudioObject> audioObjectList = new List<AudioObject>();

            //Start all sounds
            foreach (AudioItems audioItem in audioItems)
            {
                AudioObject resultSound = Play(audioItem.ToString(), worldPos, volume, offset, fadeIn);
                audioObjectList.Add(resultSound);
            }
            return audioObjectList;
        }

        /// <summary>
        /// Stops all toolkit sounds and returns true once the loaded-controller check passes.
        /// </summary>
        public bool StopAllAudioItems(string audioItemName)
        {
            TestIfControllerIsInstantiated();
            Happy.AudioToolkit.AudioController.StopAll();
            return true;
        }

        /// <summary>
        /// A request for the song already in CurrentSong returns null without restarting unless
        /// allowReset is set. CurrentSong changes only for a non-null result, so a failed start
        /// keeps the old name and the same song can be tried again.
        /// </summary>
        public AudioObject PlayMusic(string musicName, bool allowReset = false)
        {
            TestIfControllerIsInstantiated();
            //See if we are trying to set the same song
            if (CurrentSong.Equals(musicName) && !allowReset)
            {
                return null;
            }
            else
            {
                Happy.AudioToolkit.AudioObject happyAudioObject =
                    Happy.AudioToolkit.AudioController.PlayMusic(musicName);
                AudioObject resultMusic = AudioObject.CreateFromObject(happyAudioObject);
                if(resultMusic != null) CurrentSong = musicName;
                return resultMusic;
            }
        }

        /// <summary>
        /// Skips the same-song check by forcing allowReset, but still throws through PlayMusic when
        /// nothing is loaded.
        /// </summary>
        public AudioObject RestartMusic()
        {
            if(CurrentSong != null)
            {
                return PlayMusic(CurrentSong, true);
            }
            return null;
        }

        public AudioObject PlayMusic(AudioItems musicItem, bool reset = false)
        {
            return PlayMusic(musicItem.ToString(), reset);
        }

        public void StopMusic()
        {
            Happy.AudioToolkit.AudioController.StopMusic();
        }

        /// <summary>
        /// Fades the current music out over fadeOut by stopping it through its audioID; does
        /// nothing when there is no current music.
        /// </summary>
        public void FadeOutMusic(float fadeOut)
        {
            Happy.AudioToolkit.AudioObject audioObject = Happy.AudioToolkit.AudioController.GetCurrentMusic();
            if (audioObject != null)
            {
                string musicID = audioObject.audioID;
                Happy.AudioToolkit.AudioController.Stop(musicID, fadeOut);
            }
        }

        public void FadeMusicToVolume(float goalVolume)
        {
            Happy.AudioToolkit.AudioObject audioObject = Happy.AudioToolkit.AudioController.GetCurrentMusic();
            if (audioObject != null)
            {
                Task.StartCoroutineAsTask(Co_FadeMusicVolume(audioObject, goalVolume));
            }
        }

        /// <summary>
        /// Only lowers the volume: each 0.1 s step subtracts 0.05 until volume is at or below
        /// goalVolume. From 1.0 to 0.5 that is about ten steps, roughly one second; a goal at or
        /// above the current volume changes nothing.
        /// </summary>
        private IEnumerator Co_FadeMusicVolume(Happy.AudioToolkit.AudioObject musicAudioObject, float goalVolume)
        {
            while (musicAudioObject.volume > goalVolume)
            {
                musicAudioObject.volume -= MUSIC_FADE_DECREMENT_VALUE;
                yield return new WaitForSeconds(0.1f);
            }
        }

        public void Mute()
        {
            Happy.AudioToolkit.AudioController.SetGlobalVolume(0f);
        }

        public void UnMute()
        {
            Happy.AudioToolkit.AudioController.SetGlobalVolume(1f);
        }

        public void MuteMusic()
        {
            Happy.AudioToolkit.AudioController.SetCategoryVolume("Music", 0f);
        }
        public void UnmuteMusic()
        {
            Happy.AudioToolkit.AudioController.SetCategoryVolume("Music", 1f);
        }

        /// <summary>
        /// Silences every category except "Music", reading the list from the toolkit component on
        /// AudioControllerGO, which must already be loaded.
        /// </summary>
        public void MuteEffects()
        {
            Happy.AudioToolkit.AudioController audioController = AudioControllerGO.GetComponent<Happy.AudioToolkit.AudioController>();
            foreach(Happy.AudioToolkit.AudioCategory audioCategory in audioController.AudioCategories)
            {
                string catName = audioCategory.Name;
                if(catName != "Music")
                    Happy.AudioToolkit.AudioController.SetCategoryVolume(catName, 0f);
            }
        }
        public void UnmuteEffects()
        {
            Happy.AudioToolkit.AudioController audioController = AudioControllerGO.GetComponent<Happy.AudioToolkit.AudioController>();
            foreach (Happy.AudioToolkit.AudioCategory audioCategory in audioController.AudioCategories)
            {
                string catName = audioCategory.Name;
                if (catName != "Music")
                    Happy.AudioToolkit.AudioController.SetCategoryVolume(catName, 1f);
            }
        }

        /// <summary>
        /// Sets every category, Music included, to 0.001; called right after loading, before the
        /// saved music preference is applied.
        /// </summary>
        private void MuteEveryCategory()
        {
            Happy.AudioToolkit.AudioController audioController = AudioControllerGO.GetComponent<Happy.AudioToolkit.AudioController>();
            foreach (Happy.AudioToolkit.AudioCategory audioCategory in audioController.AudioCategories)
            {
                string catName = audioCategory.Name;
                Happy.AudioToolkit.AudioController.SetCategoryVolume(catName,0.001f);
            }
        }

        /// <summary>
        /// Loads only when AudioControllerGO is null. The object is assigned inside the
        /// continuation, so checked calls keep throwing until the load completes, although the
        /// success log is written as soon as the load is requested.
        /// </summary>
        public void LoadAudioController()
        {
            if (AudioControllerGO == null)
            {
                AssetProvider.LoadAssetAsync("ClockStoneAudioController", LOADER_ID, 0).ContinueWith(x =>
                {
                    AudioControllerGO = AssetProvider.Instantiate("ClockStoneAudioController", GetType());
                    // Only Music is raised back to 1, and only when "options_settings_music" is
                    // non-zero (a missing key counts as 1). Effect categories stay at 0.001 until
                    // UnmuteEffects runs.
                    MuteEveryCategory();
                    if (Convert.ToBoolean(PlayerPrefs.GetInt("options_settings_music", 1)))
                    {
                        UnmuteMusic();
                    }
                });
                Happy.Feedback_.Feedback.Log(LOG_TAG, "AudioController has been loaded!");
            }
            else
            {
                Happy.Feedback_.Feedback.Warning(LOG_TAG, "AudioController already loaded!");
            }
        }

        /// <summary>
        /// AudioListenerController answers the message by removing its AudioListener. Once Unity
        /// has destroyed the object, AudioControllerGO compares equal to null, so
        /// LoadAudioController can load again.
        /// </summary>
        public void RemoveAudioController()
        {
            AssetProvider.UnloadByLoaderId(LOADER_ID);
            UnityEngine.GameObject.Destroy(AudioControllerGO);
            DestroyAudioListenerMsg destroyAudioListenerMsg = new DestroyAudioListenerMsg(this);
            MessengerHub.Publish(destroyAudioListenerMsg);
            Happy.Feedback_.Feedback.Warning(LOG_TAG, "AudioController has been removed from scene!");
        }

        /// <summary>
        /// Returns true or throws, never false, so it serves only as a guard.
        /// </summary>
        private bool TestIfControllerIsInstantiated()
        {
            if (AudioControllerGO != null)
            {
                return true;
            }
            throw new System.InvalidOperationException("Audio Controller has not been instantiated. Maybe you forgot to load the AudioController?");
        }
    }
}
