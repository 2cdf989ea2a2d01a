// Stand-in for the ClockStone Audio Toolkit (renamed Happy.AudioToolkit by the studio): the audio controller, a
// component in the scene (the game's "ClockStoneAudioController" prefab) with the static API the game calls. Nothing
// is heard: Play puts an AudioObject on a new object under the parent given; music is one such object at a time;
// volumes are kept. With no controller in the scene, calls log a warning and play nothing, as ClockStone's do. What
// was played can be read through AudioController.StandIn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Happy.AudioToolkit
{
	public class AudioController : MonoBehaviour
	{
		public AudioCategory[] AudioCategories = new AudioCategory[0];

		static AudioController instance;

		internal readonly List<string> played = new List<string>();
		readonly List<AudioObject> objects = new List<AudioObject>();
		readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
		float globalVolume = 1f;
		AudioObject music;

		void Awake()
		{
			if (!instance) instance = this;
		}

		void OnDestroy()
		{
			if (instance == this) instance = null;
		}

		static AudioController Instance
		{
			get
			{
				if (!instance) Debug.LogWarning("No AudioController found in the scene");
				return instance;
			}
		}

		public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay, float maxDist)
		{
			AudioController controller = Instance;
			return controller ? controller.PlayObject(audioID, parentObj, volume, delay) : null;
		}

		public static AudioObject PlayMusic(string audioID)
		{
			AudioController controller = Instance;
			if (!controller) return null;
			StopMusic();
			controller.music = controller.PlayObject(audioID, controller.transform, 1f, 0f);
			return controller.music;
		}

		public static void StopMusic()
		{
			AudioObject current = GetCurrentMusic();
			if (current) current.Stop(0f);
		}

		public static void PauseMusic(float fadeOut)
		{
			AudioObject current = GetCurrentMusic();
			if (current) current.paused = true;
		}

		public static void UnpauseMusic(float fadeIn)
		{
			AudioObject current = GetCurrentMusic();
			if (current) current.paused = false;
		}

		public static AudioObject GetCurrentMusic()
		{
			AudioController controller = Instance;
			return controller && controller.music ? controller.music : null;
		}

		public static void Stop(string audioID, float fadeOut)
		{
			AudioController controller = Instance;
			if (!controller) return;
			foreach (AudioObject o in controller.Alive().Where(o => o.audioID == audioID))
				o.Stop(fadeOut);
		}

		public static void StopAll()
		{
			AudioController controller = Instance;
			if (!controller) return;
			foreach (AudioObject o in controller.Alive())
				o.Stop(0f);
		}

		public static void SetCategoryVolume(string name, float volume)
		{
			AudioController controller = Instance;
			if (controller) controller.categoryVolumes[name] = volume;
		}

		public static void SetGlobalVolume(float volume)
		{
			AudioController controller = Instance;
			if (controller) controller.globalVolume = volume;
		}

		AudioObject PlayObject(string audioID, Transform parent, float volume, float delay)
		{
			AudioItem item = AudioCategories.Where(c => c.AudioItems != null).SelectMany(c => c.AudioItems).FirstOrDefault(i => i.Name == audioID)
				?? new AudioItem { Name = audioID };
			var go = new GameObject("AudioObject:" + audioID);
			go.transform.SetParent(parent ? parent : transform, false);
			AudioObject audioObject = go.AddComponent<AudioObject>();
			audioObject.controller = this;
			audioObject.audioID = audioID;
			audioObject.audioItem = item;
			audioObject.primaryAudioSource = go.AddComponent<AudioSource>();
			audioObject.volume = volume;
			objects.Add(audioObject);
			audioObject.Play(delay);
			return audioObject;
		}

		List<AudioObject> Alive()
		{
			objects.RemoveAll(o => !o);
			return objects.ToList();
		}

		// The test hook of this stand-in: what the scene's controller was asked to play. Empty with no controller.
		public static class StandIn
		{
			// Audio ids in the order they were played, music included.
			public static IList<string> Played { get { return instance ? instance.played.AsReadOnly() : new List<string>().AsReadOnly(); } }
			public static float CategoryVolume(string name)
			{
				float volume;
				return instance && instance.categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
			}
		}
	}
}
