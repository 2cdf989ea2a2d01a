// Stand-in for Unity (UnityEngine.SceneManagement): SceneManager and Scene over the stand-in's scenes
// (StandIn/Scenes.cs): a scene is the plain view Views/<name>.json.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data?.name; } }
		public string path { get { return data != null ? "Views/" + data.name + ".json" : null; } }
		public bool isLoaded { get { return data != null && data.isLoaded; } }
		public bool IsValid() { return data != null; }
		/// <summary>
		/// An invalid scene gives an empty array here, and an unloaded one gives its current roots.
		/// Unity throws an ArgumentException in both cases.
		/// </summary>
		public GameObject[] GetRootGameObjects() { return data != null ? data.roots.ToArray() : new GameObject[0]; }

		public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
		public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
		public override bool Equals(object other) { return other is Scene s && s.data == data; }
		public override int GetHashCode() { return data != null ? data.handle : 0; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void Reset() { sceneLoaded = null; }
		internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { Raise(sceneLoaded, h => ((UnityAction<Scene, LoadSceneMode>)h)(s, mode)); }

		// Each handler on its own; an exception is logged, as Unity does.
		static void Raise(Delegate handlers, Action<Delegate> call)
		{
			if (handlers == null) return;
			foreach (Delegate h in handlers.GetInvocationList())
			{
				try { call(h); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		public static Scene GetSceneByName(string name) { return new Scene(SceneRegistry.scenes.FirstOrDefault(s => s.isLoaded && s.name == name)); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { SceneRegistry.Load(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(BuildSceneName(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return SceneRegistry.Load(sceneName, mode); }

		static string BuildSceneName(int index)
		{
			return index >= 0 && index < Player.BuildScenes.Count ? Player.BuildScenes[index] : "#" + index;
		}

		public static bool UnloadScene(string sceneName) { return SceneRegistry.Unload(GetSceneByName(sceneName).data); }
		public static bool UnloadScene(Scene scene) { return SceneRegistry.Unload(scene.data); }
	}
}
