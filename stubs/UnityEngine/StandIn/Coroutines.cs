// Stand-in for Unity (UnityEngine): runs coroutines and Invoke calls on the simulated clock. A coroutine runs to
// its first yield at once; then it resumes after Update (null, WaitForSeconds, a Coroutine, an AsyncOperation or
// anything else), after a FixedUpdate step (WaitForFixedUpdate) or at the end of the frame (WaitForEndOfFrame).
// A yielded IEnumerator (also a YieldInstruction that is one, or a CustomYieldInstruction) runs nested, at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
	internal enum Phase { AfterFixedUpdate, AfterUpdate, EndOfFrame }

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Reset() { running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, methodName = methodName };
			c.stack.Add(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in running.Where(c => c.owner == (object)owner && which(c)).ToList())
			{
				c.done = true;
				running.Remove(c);
			}
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack[c.stack.Count - 1];
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, c.owner);
					Finish(c);
					return;
				}
				if (c.done) return;
				if (!moved)
				{
					c.stack.RemoveAt(c.stack.Count - 1);
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.stack.Add(nested);
					continue;
				}
				c.waitingOn = current;
				c.waitFrame = Time.frameCount;
				if (current is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.waitingOn;
			if (w is WaitForFixedUpdate) return phase == Phase.AfterFixedUpdate;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.AfterUpdate) return false;
			if (w is Coroutine other) return other.done;
			if (Time.frameCount <= c.waitFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.waitUntil;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || !Ready(c, phase)) continue;
				if (c.owner.isDestroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				Step(c);
			}
		}
	}

	internal static class Invokes
	{
		class Call { public MonoBehaviour target; public string method; public float time; public float repeat; }
		static readonly List<Call> calls = new List<Call>();

		internal static void Reset() { calls.Clear(); }

		internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
		{
			calls.Add(new Call { target = target, method = method, time = Time.time + delay, repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour target, string method)
		{
			calls.RemoveAll(c => c.target == (object)target && (method == null || c.method == method));
		}

		internal static void Run()
		{
			foreach (Call c in calls.OrderBy(c => c.time).ToList())
			{
				if (c.time > Time.time || !calls.Contains(c)) continue;
				if (c.target.isDestroyed) { calls.Remove(c); continue; }
				if (c.repeat > 0f) c.time += c.repeat;
				else calls.Remove(c);
				if (Messages.Find(c.target.GetType(), c.method, false) == null)
					Debug.LogError("Trying to Invoke method: " + c.target.GetType().Name + "." + c.method + " couldn't be called.");
				else Messages.Call(c.target, c.method);
			}
		}
	}
}
