// Stand-in for Unity (UnityEngine): Time on the simulated clock (StandIn/Player.cs advances it by a fixed step
// each frame; nothing sleeps) and Debug, which writes to the console.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static bool inFixedStep;
		static float scaledDelta;

		public static float time { get; internal set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } internal set { scaledDelta = value; } }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Here this is the simulated unscaledTime, not the real time elapsed since startup as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Reset()
		{
			time = unscaledTime = unscaledDeltaTime = fixedTime = scaledDelta = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
			inFixedStep = false;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		static void Write(LogType type, object message)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.WriteLine(prefix + message);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
		/// <summary>
		/// Does nothing, where Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
