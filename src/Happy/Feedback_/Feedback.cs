using System;
using UnityEngine;

namespace Happy.Feedback_
{
	/// <summary>
	/// Tagged logger of the studio framework: each line reads "[Tag] message", the message formatted with the
	/// arguments, if any. Writes through UnityEngine.Debug.
	/// </summary>
	public static class Feedback
	{
		public static void Log(string tag, string message, params object[] args)
		{
			Debug.Log(Format(tag, message, args));
		}

		public static void Info(string tag, string message, params object[] args)
		{
			Debug.Log(Format(tag, message, args));
		}

		public static void Warning(string tag, string message, params object[] args)
		{
			Debug.LogWarning(Format(tag, message, args));
		}

		public static void Error(string tag, string message, params object[] args)
		{
			Debug.LogError(Format(tag, message, args));
		}

		/// <summary>
		/// Logs an error about the given object (the context), as Debug.LogError with a context does.
		/// </summary>
		public static void Error(string tag, UnityEngine.Object context, string message, params object[] args)
		{
			Debug.LogError(Format(tag, message, args), context);
		}

		/// <summary>
		/// Logs the exception; the context is a message (with its format arguments) or the object concerned.
		/// </summary>
		public static void Exception(string tag, Exception exception, params object[] context)
		{
			string message = exception.Message;
			if (context.Length > 0)
			{
				string contextMessage = context[0] as string;
				message += " (" + (contextMessage != null ? Format(null, contextMessage, context[1..]) : string.Join(", ", context)) + ")";
			}
			Debug.LogError(Format(tag, message));
			Debug.LogException(exception);
		}

		private static string Format(string tag, string message, params object[] args)
		{
			string text = args.Length > 0 ? string.Format(message, args) : message;
			return tag != null ? "[" + tag + "] " + text : text;
		}
	}
}
