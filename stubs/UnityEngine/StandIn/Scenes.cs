// Stand-in for Unity (UnityEngine): the loaded scenes and their root objects. A scene is built from the plain
// view Views/<name>.json (StandIn/ViewLoader.cs); loading completes at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	internal sealed class SceneData
	{
		static int nextHandle;
		internal readonly int handle = ++nextHandle;
		internal string name;
		internal bool isLoaded;
		internal readonly List<GameObject> roots = new List<GameObject>();
	}

	internal static class SceneRegistry
	{
		internal static readonly List<SceneData> scenes = new List<SceneData>();
		static SceneData active, dontDestroyOnLoad;
		static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

		internal static void Reset()
		{
			scenes.Clear();
			pending.Clear();
			active = null;
			dontDestroyOnLoad = null;
		}

		internal static SceneData Active
		{
			get
			{
				if (active == null || !active.isLoaded)
				{
					active = scenes.FirstOrDefault(s => s.isLoaded);
					if (active == null) { active = new SceneData { name = "Untitled", isLoaded = true }; scenes.Add(active); }
				}
				return active;
			}
			set { active = value; }
		}

		internal static IEnumerable<SceneData> AllLoaded()
		{
			foreach (SceneData s in scenes.ToArray()) if (s.isLoaded) yield return s;
			if (dontDestroyOnLoad != null) yield return dontDestroyOnLoad;
		}

		internal static void AddRoot(GameObject go) { AddRoot(go, Active); }
		// A root of no scene is a prefab asset's (loaded from Resources or a view): it stays out of the scenes.
		internal static void AddRoot(GameObject go, SceneData scene)
		{
			go.sceneData = scene;
			scene?.roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) { go.sceneData?.roots.Remove(go); }

		internal static void SetRootIndex(GameObject go, int index)
		{
			if (go.sceneData == null) return;
			List<GameObject> roots = go.sceneData.roots;
			roots.Remove(go);
			roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (dontDestroyOnLoad == null) dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
			if (root.sceneData == dontDestroyOnLoad || root.sceneData == null) return;
			root.sceneData.roots.Remove(root);
			root.sceneData = dontDestroyOnLoad;
			dontDestroyOnLoad.roots.Add(root);
		}

		// GameObject.Find: an active object by name, or by path "A/B" ("/A/B": from a root).
		internal static GameObject Find(string path)
		{
			string[] parts = path.TrimStart('/').Split('/');
			foreach (SceneData s in AllLoaded())
				foreach (GameObject root in s.roots.ToArray())
					foreach (GameObject g in Lifecycle.Subtree(root, true))
					{
						if (g.name != parts[parts.Length - 1]) continue;
						Transform t = g.transform;
						bool match = true;
						for (int i = parts.Length - 2; i >= 0 && match; i--)
						{
							t = t.parent;
							match = t != null && t.name == parts[i];
						}
						if (match && (!path.StartsWith("/") || t.parent == null)) return g;
					}
			return null;
		}

		internal static AsyncOperation Load(string name, LoadSceneMode mode)
		{
			string file = Path.Combine(Player.ViewsFolder, name + ".json");
			if (!File.Exists(file))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: there is no view " + file);
				return null;
			}
			var op = new AsyncOperation();
			op.onFinish = () => LoadNow(name, file, mode);
			pending.Add(op);
			return op;
		}

		// At the start of a frame: the loads asked for before it.
		internal static void FinishPendingLoads()
		{
			foreach (AsyncOperation op in pending.ToArray())
			{
				pending.Remove(op);
				op.Finish();
			}
		}

		static void LoadNow(string name, string file, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in scenes.ToArray()) Unload(s);
			var scene = new SceneData { name = name };
			scenes.Add(scene);
			List<GameObject> roots = ViewLoader.LoadScene(file);
			foreach (GameObject root in roots) AddRoot(root, scene);
			if (mode == LoadSceneMode.Single) active = scene;
			scene.isLoaded = true;
			Lifecycle.Wake(roots, true);
			SceneManager.RaiseLoaded(new Scene(scene), mode);
		}

		internal static bool Unload(SceneData s)
		{
			// Unlike Unity, which refuses to unload the last loaded scene, this stub unloads any
			// loaded scene except the DontDestroyOnLoad one. Once none is left, Active falls back
			// to a new empty scene named "Untitled".
			if (s == null || !s.isLoaded || s == dontDestroyOnLoad) return false;
			foreach (GameObject root in s.roots.ToArray()) Lifecycle.DestroyNow(root);
			s.isLoaded = false;
			scenes.Remove(s);
			if (active == s) active = null;
			return true;
		}
	}
}
