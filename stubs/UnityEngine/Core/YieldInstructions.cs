// Stand-in for Unity (UnityEngine): the yield instructions a coroutine can wait on, and AsyncOperation.
// StandIn/Coroutines.cs runs them on the simulated clock.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
		public YieldInstruction() { }
	}

	// A running coroutine, as StartCoroutine returns it; yielding it waits until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly System.Collections.Generic.List<IEnumerator> stack = new System.Collections.Generic.List<IEnumerator>();
		internal object waitingOn;
		internal int waitFrame;
		internal float waitUntil;
		internal bool done;

		internal Coroutine() { }
		internal bool IsRunning(IEnumerator routine) { return stack.Count > 0 && ReferenceEquals(stack[0], routine); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < until) return true;
				until = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	// A load in progress: done on a following frame (scenes, Resources.LoadAsync).
	public class AsyncOperation : YieldInstruction
	{
		internal bool finished;
		internal Action onFinish;
		public bool isDone { get { return finished; } }
		/// <summary>
		/// Only 0 before Finish and 1 after, while Unity's progress can also report values in
		/// between while the load runs.
		/// </summary>
		public float progress { get { return finished ? 1f : 0f; } }
		/// <summary>
		/// A handler added after Finish is never called here, while Unity calls a handler added to
		/// an already finished operation at once.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal void Finish()
		{
			if (finished) return;
			onFinish?.Invoke();
			finished = true;
			completed?.Invoke(this);
		}
	}
}
