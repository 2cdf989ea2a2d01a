// Replacement for Foundation (the studio's fork of the Foundation task library): runs routines as coroutines on a
// hidden MonoBehaviour that lives through scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Foundation
{
	public class TaskManager : MonoBehaviour
	{
		private static TaskManager _Instance;
		private static readonly List<Happy.Coroutines.Coroutine> Running = new List<Happy.Coroutines.Coroutine>();

		// OnApplicationPause for those that are not MonoBehaviours
		public static event Action<bool> OnApplicationPause_NoMonoBehaviour;

		public static TaskManager Instance
		{
			get
			{
				if (_Instance == null)
				{
					// the routines of an earlier instance ended with it
					Running.Clear();
					GameObject host = new GameObject("TaskManager");
					DontDestroyOnLoad(host);
					_Instance = host.AddComponent<TaskManager>();
				}
				return _Instance;
			}
		}

		public static Happy.Coroutines.Coroutine StartRoutine(IEnumerator routine)
		{
			return StartRoutine(routine, null, null);
		}

		// the name only labels the routine
		public static Happy.Coroutines.Coroutine StartRoutine(IEnumerator routine, string name)
		{
			return StartRoutine(routine, name, null);
		}

		internal static Happy.Coroutines.Coroutine StartRoutine(IEnumerator routine, string name, Action onEnd)
		{
			Happy.Coroutines.Coroutine coroutine = null;
			coroutine = new Happy.Coroutines.Coroutine(routine, () =>
			{
				Running.Remove(coroutine);
				if (onEnd != null)
				{
					onEnd();
				}
			});
			Running.Add(coroutine);
			coroutine.Handle = Instance.StartCoroutine(coroutine.Run());
			return coroutine;
		}

		// Stops a routine given by itself or by the Coroutine that StartRoutine returned for it.
		public static void StopRoutine(IEnumerator routine)
		{
			Happy.Coroutines.Coroutine coroutine = routine as Happy.Coroutines.Coroutine ?? Running.Find(c => c.Routine == routine);
			if (coroutine == null || coroutine.IsDone)
			{
				return;
			}
			Running.Remove(coroutine);
			coroutine.Stopped();
			if (coroutine.Handle != null)
			{
				Instance.StopCoroutine(coroutine.Handle);
			}
		}

		// Stops every routine (the game restarts).
		public static void Reset()
		{
			foreach (Happy.Coroutines.Coroutine coroutine in Running)
			{
				coroutine.Stopped();
			}
			Running.Clear();
			if (_Instance != null)
			{
				_Instance.StopAllCoroutines();
			}
		}

		private void OnApplicationPause(bool paused)
		{
			if (OnApplicationPause_NoMonoBehaviour != null)
			{
				OnApplicationPause_NoMonoBehaviour(paused);
			}
		}
	}
}
