// Stand-in for Unity (UnityEngine): the player's environment with plain values: Application (an Android phone,
// not the editor; persistentDataPath a temp folder of the process; OpenURL logged and kept), Screen, Display, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum SystemLanguage { Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18 }

	public static class Application
	{
		// A folder of this process, emptied by Player.Reset.
		static readonly string dataFolder = Path.Combine(Path.GetTempPath(), "crashers-standin-" + Environment.ProcessId);

		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static string version { get; internal set; } = "1.0";
		public static string identifier { get { return "com.crashers.game"; } }
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		public static string persistentDataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			StandIn.Player.OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			// Unity closes the player; this only logs the call and sets
			// StandIn.Player.QuitRequested, and the process goes on running.
			StandIn.Player.QuitRequested = true;
		}

		internal static void Reset()
		{
			if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
			targetFrameRate = -1;
			platform = RuntimePlatform.Android;
			version = "1.0";
			systemLanguage = SystemLanguage.English;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		/// <summary>
		/// A fixed 320 whatever the screen size, where Unity reports the device's own density.
		/// </summary>
		public static float dpi { get { return 320f; } }
		/// <summary>
		/// The fullscreen argument is ignored here, while Unity also sets the fullscreen mode from
		/// it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
		internal static void Reset() { width = 1920; height = 1080; }
	}

	public class Display
	{
		public static Display[] displays { get; } = { new Display() };
		public int systemWidth { get { return Screen.width; } }
		public int systemHeight { get { return Screen.height; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in phone"; } }
		public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
		public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
		public static int processorCount { get { return 2; } }
	}
}
