// Stand-in for Unity (UnityEngine): animation is not played. An Animator keeps its parameters; after a parameter
// changes value, a trigger or Play, it enters its state on the next frame (OnStateEnter of its StateMachineBehaviours,
// the state reported as played through: normalizedTime 1) and leaves it on the frame after (OnStateExit). Its
// behaviours are declared in the view (Animator "behaviours": ["StateEnteredFinishableAction"]), one copy per Animator.
// Of its controller the view may give the default state ("defaultState": "Init", the state before anything plays) and
// the states that move on by themselves once played through ("exitTransitions": ["Out>Init"]), the bool whose
// clips show the object ("shownBy": "In": its CanvasGroup is shown and takes touches while the bool is on, hidden while off),
// the states whose clips show or hide it once entered ("shownIn": ["In"], "hiddenIn": ["Out"]), and the length of a
// state's clip in seconds of game time ("clipLengths": ["Intro:3"]: the state is left that long after it was entered).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string stateName;
		public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public class Animator : Behaviour
	{
		static readonly List<Animator> all = new List<Animator>();

		[SerializeField] List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		[SerializeField] string defaultState;
		[SerializeField] List<string> exitTransitions = new List<string>();
		[SerializeField] string shownBy;
		[SerializeField] List<string> shownIn = new List<string>(), hiddenIn = new List<string>(), clipLengths = new List<string>();
		[NonSerialized] List<StateMachineBehaviour> instances;
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
		[NonSerialized] AnimatorStateInfo state;
		[NonSerialized] string nextState;
		[NonSerialized] bool changed, entered;
		[NonSerialized] float leaveAt;

		public float speed { get; set; } = 1f;

		internal static void Reset() { all.Clear(); }

		void OnEnable() { if (!all.Contains(this)) all.Add(this); if (!string.IsNullOrEmpty(shownBy)) Show(GetBool(shownBy)); }
		void OnDestroy() { all.Remove(this); }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		// A new value leads to a state; setting the value it already has does not.
		void Set(string name, object value)
		{
			if (parameters.TryGetValue(name, out object old) && old.Equals(value)) return;
			parameters[name] = value;
			changed = true;
		}

		public void SetBool(string name, bool value) { Set(name, value); if (name == shownBy) Show(value); }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { Set(name, value); }
		public void SetInteger(string name, int value) { Set(name, value); }
		// A trigger holds until the state it leads to is entered (or ResetTrigger).
		public void SetTrigger(string name) { triggers.Add(name); parameters[name] = true; changed = true; }
		public void ResetTrigger(string name) { triggers.Remove(name); parameters.Remove(name); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { nextState = stateName; changed = true; }
		public void StopPlayback() { }

		void Show(bool shown)
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group == null) return;
			group.alpha = shown ? 1f : 0f;
			group.blocksRaycasts = shown;
		}

		float ClipLength(string stateName)
		{
			string clip = clipLengths.FirstOrDefault(c => c.StartsWith(stateName + ":"));
			return clip == null ? 0f : float.Parse(clip.Substring(clip.IndexOf(':') + 1), System.Globalization.CultureInfo.InvariantCulture);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return state.stateName != null ? state : new AnimatorStateInfo { stateName = defaultState, normalizedTime = 1f };
		}

		List<StateMachineBehaviour> Behaviours()
		{
			if (instances == null) instances = behaviours.Where(b => b).Select(b => Instantiate(b)).ToList();
			return instances;
		}
		public T GetBehaviour<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().FirstOrDefault(); }
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().ToArray(); }

		// Once a frame, after Update: leave the state entered the frame before (or its clip's length before), enter the new one.
		internal static void TickAll()
		{
			foreach (Animator a in all.ToArray())
				if (!a.isDestroyed && a.isActiveAndEnabled) a.Tick();
		}

		void Tick()
		{
			if (entered && (changed || Time.time >= leaveAt))
			{
				entered = false;
				foreach (StateMachineBehaviour b in Behaviours().ToArray()) Call(() => b.OnStateExit(this, state, 0));
				string exit = exitTransitions.FirstOrDefault(t => t.StartsWith(state.stateName + ">"));
				if (exit != null && !changed) { nextState = exit.Substring(exit.IndexOf('>') + 1); changed = true; }
			}
			if (!changed) return;
			changed = false;
			foreach (string trigger in triggers) parameters.Remove(trigger);
			triggers.Clear();
			state = new AnimatorStateInfo { stateName = nextState ?? state.stateName ?? defaultState, normalizedTime = 1f };
			nextState = null;
			entered = true;
			leaveAt = Time.time + ClipLength(state.stateName);
			if (shownIn.Contains(state.stateName) || hiddenIn.Contains(state.stateName)) Show(shownIn.Contains(state.stateName));
			foreach (StateMachineBehaviour b in Behaviours().ToArray()) Call(() => b.OnStateEnter(this, state, 0));
		}

		static void Call(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	// The legacy Animation component (only held in lists by the game).
	public class Animation : Behaviour { }
}
