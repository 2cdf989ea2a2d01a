// Stand-in for Unity (UnityEngine): Resources from the folder Resources/ (StandIn.Player.ResourcesFolder):
// a TextAsset from <path>.json/.txt/.bytes/.csv; a prefab or an asset from the plain view <path>.json
// (StandIn/ViewLoader.cs); missing art (a Sprite, Texture, Material...) is a blank placeholder.
// PlayerPrefs in memory; TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[SerializeField] string content = "";
		byte[] data;

		public TextAsset() { }
		public TextAsset(string text) { content = text ?? ""; }
		internal TextAsset(byte[] bytes) { data = bytes; content = Encoding.UTF8.GetString(bytes); }

		public string text { get { return content; } }
		public byte[] bytes { get { return data ?? Encoding.UTF8.GetBytes(content); } }
		public override string ToString() { return content; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".csv" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly List<ResourceRequest> pending = new List<ResourceRequest>();

		internal static void Reset() { cache.Clear(); pending.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string basePath = Path.Combine(Player.ResourcesFolder, path);
			string json = basePath + ".json";
			if (type == typeof(TextAsset) || (type == typeof(Object) && !File.Exists(json)))
			{
				string file = textExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
				if (file == null) return null;
				return Cached(path + "|text", () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) });
			}
			if (File.Exists(json))
			{
				Object main = Cached(path + "|" + (typeof(ScriptableObject).IsAssignableFrom(type) || ViewLoader.IsArt(type) ? type.FullName : "prefab"),
					() => ViewLoader.LoadResource(json, typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type));
				if (main != null && main.name == "" ) main.name = Path.GetFileName(path);
				if (main is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				return type.IsInstanceOfType(main) ? main : null;
			}
			// Unity returns null when nothing is at the path; here a missing art type still gets a
			// blank placeholder, cached like a loaded asset.
			if (ViewLoader.IsArt(type)) return Cached(path + "|" + type.FullName, () => ViewLoader.Placeholder(type, Path.GetFileName(path)));
			return null;
		}

		static Object Cached(string key, Func<Object> load)
		{
			if (!cache.TryGetValue(key, out Object o) || !o) cache[key] = o = load();
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = Path.Combine(Player.ResourcesFolder, path);
			if (!Directory.Exists(folder)) return new Object[0];
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(Player.ResourcesFolder, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))).Replace('\\', '/'))
				.Distinct().OrderBy(p => p)
				.Select(p => Load(p, systemTypeInstance)).Where(o => o != null).ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest();
			request.onFinish = () => request.loaded = Load(path, type);
			pending.Add(request);
			return request;
		}

		internal static void FinishPendingLoads()
		{
			foreach (ResourceRequest r in pending.ToArray()) { pending.Remove(r); r.Finish(); }
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Lifecycle.FindObjects(type, true).Concat(cache.Values.Where(o => o && type.IsInstanceOfType(o))).Distinct().ToArray();
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }

		/// <summary>
		/// Does nothing, while Unity frees the asset so its next use reloads it; here it stays
		/// cached with its state.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// Frees nothing, where Unity unloads assets nothing refers to: the request just comes back
		/// finished.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void DeleteAll() { values.Clear(); }
		/// <summary>
		/// Writes nothing, while Unity stores the preferences on the device: here they last only as
		/// long as the process.
		/// </summary>
		public static void Save() { }
	}
}
