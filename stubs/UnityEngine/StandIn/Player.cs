// Stand-in for Unity (UnityEngine): the player loop, driven by the host and the tests. Each Frame advances the
// simulated clock by a fixed step (1/Application.targetFrameRate when that is > 0, else 1/30 s; times
// Time.timeScale for scaled time): scene loads asked for finish, Start, FixedUpdate steps (Time.fixedDeltaTime),
// Update, coroutines and Invoke, animators, LateUpdate, WaitForEndOfFrame, then the deferred Destroy calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Player
	{
		static string resourcesFolder, viewsFolder;

		// Where Resources.Load reads (default: Resources/ beside the program, where Crashers.csproj copies it).
		public static string ResourcesFolder
		{
			get { return resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesFolder = value; }
		}

		// Where scenes (SceneManager.LoadScene) and "view:" prefabs are read (default: Views/ beside the program).
		public static string ViewsFolder
		{
			get { return viewsFolder ?? Path.Combine(AppContext.BaseDirectory, "Views"); }
			set { viewsFolder = value; }
		}

		// The URLs the game asked to open (Application.OpenURL), in order; whether it asked to quit.
		public static List<string> OpenedURLs { get; } = new List<string>();
		public static bool QuitRequested { get; internal set; }

		// The scenes of the build, in order: SceneManager.LoadScene(int) uses it.
		public static List<string> BuildScenes { get; } = new List<string>();

		// Destroys every object, unloads the scenes and puts every static of the stand-in back to its start
		// (Time, PlayerPrefs, Resources, Application, Screen, the folders...): tests run one after another.
		public static void Reset()
		{
			foreach (SceneData s in SceneRegistry.AllLoaded().ToList())
				foreach (GameObject root in s.roots.ToArray())
					Lifecycle.DestroyNow(root);
			foreach (ScriptableObject so in Lifecycle.scriptableObjects.ToArray()) Lifecycle.DestroyNow(so);
			SceneRegistry.Reset();
			SceneManager.Reset();
			Lifecycle.Reset();
			Coroutines.Reset();
			Invokes.Reset();
			ViewLoader.Reset();
			Phone.Reset();
			Resources.Reset();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			Screen.Reset();
			Camera.Reset();
			Animator.Reset();
			Time.Reset();
			RenderSettings.Reset();
			Random.InitState(0);
			BuildScenes.Clear();
			OpenedURLs.Clear();
			QuitRequested = false;
			resourcesFolder = viewsFolder = null;
		}

		public static void Frame()
		{
			float step = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;
			Time.frameCount++;
			Time.unscaledDeltaTime = step;
			Time.unscaledTime += step;
			Time.deltaTime = step * Time.timeScale;
			Time.time += step * Time.timeScale;

			SceneRegistry.FinishPendingLoads();
			Resources.FinishPendingLoads();
			Lifecycle.RunStarts();
			float time = Time.time;
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Lifecycle.SendToAll("FixedUpdate");
					Coroutines.Resume(Phase.AfterFixedUpdate);
				}
				finally { Time.inFixedStep = false; }
				Lifecycle.RunStarts();
			}
			Lifecycle.SendToAll("Update");
			Coroutines.Resume(Phase.AfterUpdate);
			Invokes.Run();
			Animator.TickAll();
			Lifecycle.RunStarts();
			Lifecycle.SendToAll("LateUpdate");
			Coroutines.Resume(Phase.EndOfFrame);
			Lifecycle.ProcessDestroys();
		}

		// Frames until the simulated (unscaled) clock has moved on by the given seconds.
		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - 1e-4f;
			while (Time.unscaledTime < end) Frame();
		}

		// Frames until done() holds (checked before each frame) or maxSeconds of simulated time have passed.
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			float end = Time.unscaledTime + maxSeconds - 1e-4f;
			while (!done())
			{
				if (Time.unscaledTime >= end) return false;
				Frame();
			}
			return true;
		}
	}
}
