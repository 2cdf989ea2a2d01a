// Stand-in for Unity (UnityEngine, UnityEngine.SocialPlatforms, UnityEngine.Profiling): the phone's platform
// services, none there. WWW reads local files only (no network: other URLs answer an error); asset bundles are
// empty; Java calls do nothing (the Java objects they answer do nothing either); the social platform's local user is
// not signed in; the profiler namespace is empty.
using System;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] data = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (!url.Contains("://") || url.StartsWith("file://"))
			{
				if (File.Exists(path)) data = File.ReadAllBytes(path);
				else error = "File not found: " + path;
			}
			else error = "Cannot connect to destination host (stand-in: no network)";
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public AssetBundle assetBundle { get { return error == null ? new AssetBundle() : null; } }
		// The image is not decoded (nothing is drawn): the texture keeps its pixels.
		public void LoadImageIntoTexture(Texture2D texture) { }
		public override bool keepWaiting { get { return false; } }
		public void Dispose() { }
	}

	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var request = new AssetBundleCreateRequest { bundle = LoadFromFile(path) };
			request.Finish();
			return request;
		}
		public Object[] LoadAllAssets(Type type) { return new Object[0]; }
		public string[] GetAllScenePaths() { return new string[0]; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;
		public AssetBundle assetBundle { get { return bundle; } }
	}

	public class AssetBundleManifest : Object
	{
		public string[] GetAllAssetBundles() { return new string[0]; }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public T Get<T>(string fieldName) { return Nothing<T>(); }
		public T GetStatic<T>(string fieldName) { return Nothing<T>(); }
		public void Dispose() { }

		// What a Java call answers: a Java object that does nothing in turn, or the type's default value.
		static T Nothing<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Social
	{
		public static ILocalUser localUser { get; } = new StandInLocalUser();

		sealed class StandInLocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public string id { get { return "0"; } }
			public string userName { get { return ""; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler { }
}
