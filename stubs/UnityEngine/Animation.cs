// Stand-in for Unity (UnityEngine): animation is not played. An Animator keeps its parameters; after a parameter
// change or Play it enters its state on the next frame (OnStateEnter of its StateMachineBehaviours, the state
// reported as played through: normalizedTime 1), and leaves it on the frame after (OnStateExit). Its behaviours
// are declared in the view (Animator "behaviours": ["StateEnteredFinishableAction"]), one copy per Animator.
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
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + stateName); } }
		public int nameHash { get { return fullPathHash; } }
		public float normalizedTime { get; internal set; }
		public float length { get { return 1f; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
		public bool IsTag(string tag) { return false; }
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

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public bool legacy { get; set; }
	}

	public class Avatar : Object { }

	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public class Animator : Behaviour
	{
		static readonly List<Animator> all = new List<Animator>();

		[SerializeField] RuntimeAnimatorController controller;
		[SerializeField] List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		[NonSerialized] List<StateMachineBehaviour> instances;
		[NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		[NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();
		[NonSerialized] AnimatorStateInfo state;
		[NonSerialized] string nextState;
		[NonSerialized] bool changed, entered;

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public Avatar avatar { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool isInitialized { get { return isActiveAndEnabled; } }
		public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; } }

		internal static void Reset() { all.Clear(); }

		void OnEnable() { if (!all.Contains(this)) all.Add(this); }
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

		void Changed() { changed = true; }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { parameters[id] = value; Changed(); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return parameters.TryGetValue(id, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public void SetFloat(int id, float value) { parameters[id] = value; Changed(); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return parameters.TryGetValue(id, out object v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { parameters[id] = value; Changed(); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return parameters.TryGetValue(id, out object v) && v is int i ? i : 0; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { triggers.Add(id); Changed(); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { triggers.Remove(id); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { nextState = stateName; Changed(); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { nextState = "#" + stateNameHash; Changed(); }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
		public void StopPlayback() { }
		public void StartPlayback() { }
		public void Rebind() { }
		public void Update(float deltaTime) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default; }
		public bool IsInTransition(int layerIndex) { return false; }

		List<StateMachineBehaviour> Behaviours()
		{
			if (instances == null) instances = behaviours.Where(b => b).Select(b => Instantiate(b)).ToList();
			return instances;
		}
		public T GetBehaviour<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().FirstOrDefault(); }
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().ToArray(); }

		// Once a frame, after Update: leave the state entered the frame before, enter the new one.
		internal static void TickAll()
		{
			foreach (Animator a in all.ToArray())
				if (!a.isDestroyed && a.isActiveAndEnabled) a.Tick();
		}

		void Tick()
		{
			if (entered)
			{
				entered = false;
				foreach (StateMachineBehaviour b in Behaviours().ToArray()) Call(() => b.OnStateExit(this, state, 0));
			}
			if (!changed) return;
			changed = false;
			triggers.Clear();
			state = new AnimatorStateInfo { stateName = nextState ?? state.stateName, normalizedTime = 1f };
			nextState = null;
			entered = true;
			foreach (StateMachineBehaviour b in Behaviours().ToArray()) Call(() => b.OnStateEnter(this, state, 0));
		}

		static void Call(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	// The legacy Animation component: keeps what is played; clips end at once.
	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public bool isPlaying { get { return false; } }
		public bool Play() { return true; }
		public bool Play(string animation) { return true; }
		public bool Play(PlayMode mode) { return true; }
		public void Stop() { }
		public void Stop(string name) { }
		public bool IsPlaying(string name) { return false; }
		public System.Collections.IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
	}
}
