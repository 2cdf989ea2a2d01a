// Replacement for Foundation (the studio's fork of the Foundation task library): Happy.Coroutines.Coroutine, the handle
// that TaskManager.StartRoutine returns. It is a YieldInstruction and an IEnumerator that runs while its routine runs,
// so a coroutine can yield it (or hold it as a YieldInstruction) to wait for the routine's end.
using System;
using System.Collections;
using UnityEngine;

namespace Happy.Coroutines
{
	public class Coroutine : YieldInstruction, IEnumerator
	{
		internal readonly IEnumerator Routine;
		internal UnityEngine.Coroutine Handle;
		private readonly Action OnEnd;

		internal Coroutine(IEnumerator routine, Action onEnd)
		{
			Routine = routine;
			OnEnd = onEnd;
		}

		public bool IsDone { get; private set; }

		// Steps the routine; an exception ends it (logged) like the routine's own end.
		internal IEnumerator Run()
		{
			while (true)
			{
				try
				{
					if (!Routine.MoveNext())
					{
						break;
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				yield return Routine.Current;
			}
			IsDone = true;
			if (OnEnd != null)
			{
				OnEnd();
			}
		}

		// Stopped from outside: over for those who wait on it, without the end callback.
		internal void Stopped()
		{
			IsDone = true;
		}

		bool IEnumerator.MoveNext()
		{
			return !IsDone;
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}
}
