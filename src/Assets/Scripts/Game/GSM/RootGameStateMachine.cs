/*
 * Runs top-level game state changes driven by messages on the hub. At construction it reads the
 * state hierarchy from the GSM text resource. It then subscribes one handler per enum type in that
 * hierarchy to GotoGSMState<T>, plus one handler to GotoLastGSMState. Each goto request updates a
 * back stack of visited states and then starts a coroutine that changes sub-states, showing a
 * loading screen when the request asks for one and the enum type changes. Only one change runs at
 * a time: a goto arriving mid-change is queued, and the OnStateChanged handler replays it once the
 * current change finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using Foundation;
using Happy.Feedback_;
using Happy.Utils;
using Happy.Messages;

namespace Crashers
{
	public class RootGameStateMachine<StateId> : GameStateMachine<StateId>, IDisposable where StateId:IConvertible
	{
		private const string LOG_TAG = "RootGameStateMachine";

		private IHappyMessengerHub MessageHub;
		private HappyMessageSubscriptionToken GotoLastStateSubscription;

		private GameStateHierarchy GSMHierarchy;
		private Dictionary<Type, HappyMessageSubscriptionToken> ChangeStateSubscription = new Dictionary<Type, HappyMessageSubscriptionToken>();
		/// <summary>
		/// Back stack of boxed state values of any enum type in the hierarchy. The top entry is the
		/// state tracked last, normally the current one.
		/// </summary>
		private Stack<object> TrackedStates = new Stack<object>();

		/// <summary>
		/// At most one change waits here, and a newer request replaces it.
		/// </summary>
		private object QueuedGoToGSMMessage;
		/// <summary>
		/// Holds the queued message's target state value. Its runtime enum type picks the generic
		/// argument when the message is replayed.
		/// </summary>
		private object QueuedMessageType;
		/// <summary>
		/// Set when a change starts and cleared by the OnStateChanged handler. While it is set,
		/// goto requests are queued and back requests are refused.
		/// </summary>
		private bool StateChangeInProgress;

		public event Action<object> OnStateChanged = delegate {};
		public event Action<object> OnStateChanging = delegate {};

		public object ActiveState { get; private set; }

		public bool HasBackStates {
			get {
				// The top entry is the current state, so going back needs at least one more entry
				// below it.
				return TrackedStates.Count > 1;
			}
		}

		public RootGameStateMachine(IGameStateFactory<StateId> stateFactory,
			List<IGameStateTransition<StateId>> transitions,
			ILoadingScreenFactory loadingScreenFactory,
			IUISystem UISystem,
			IHappyMessengerHub messageHub) : base(stateFactory, transitions, loadingScreenFactory, UISystem)
		{
			this.MessageHub = messageHub;
			RootGSMInitialization ();
		}

		private void RootGSMInitialization()
		{
			// Important to initialize the first value here since all the sub gsm subscribe to OnStateChanged
			// and they need to know the relevant info
			ActiveState = Enum.ToObject(typeof(StateId),0);

			// The hierarchy is parsed with ToObject and rooted at StateId. Every enum type it
			// contains gets its own goto subscription below.
			TextAsset gsmHierarchyFile = Resources.Load<TextAsset>("GSM");
			GameStateHierarchyData data = gsmHierarchyFile.text.ToObject<GameStateHierarchyData>();
			
			GSMHierarchy = new GameStateHierarchy(typeof(StateId), null, data);
			List<Type> availableTypes = GSMHierarchy.GetAllEnumTypes ();

			ChangeStateSubscription =  RegisterTemplateMessages(typeof(GotoGSMState<>), availableTypes, "HandleChangeStateRequest");
			GotoLastStateSubscription = MessageHub.Subscribe<GotoLastGSMState>(GotoLastState);
			// This handler is attached in the constructor, so it runs before handlers added later.
			// A queued change has therefore already started, with OnStateChanging fired, by the
			// time those later handlers see the finished state.
			OnStateChanged += (object newState) => {
				StateChangeInProgress = false;
				if(QueuedGoToGSMMessage != null)
				{
					var msg = QueuedGoToGSMMessage;
					var msgType = QueuedMessageType;
					
					QueuedGoToGSMMessage = null;
					
					// The queued message's generic type isn't known statically, so
					// StartChangeStateTask is closed over the target state's runtime enum type.
					MethodInfo interleavedStateChangeMethodInfo = this.GetType().GetMethod("StartChangeStateTask", BindingFlags.NonPublic | BindingFlags.Instance);
					Type typeofStateEnum = msgType.GetType();

					interleavedStateChangeMethodInfo.MakeGenericMethod(typeofStateEnum).Invoke(this, new object[]{msg});
				}
			};

		}

		/// <summary>
		/// For each enum type, closes the message type and the hub's Subscribe over it, then binds
		/// the named generic callback to this instance for that type. Returns the tokens keyed by
		/// the closed message type.
		/// </summary>
		private Dictionary<Type, HappyMessageSubscriptionToken> RegisterTemplateMessages(Type messageType, List<Type> availableTypes, string callBackMethod)
		{
			Dictionary<Type, HappyMessageSubscriptionToken> subscriptionTokens = new Dictionary<Type, HappyMessageSubscriptionToken>();
			foreach(var enumType in availableTypes)
			{
				Type specificType = messageType.MakeGenericType (enumType);

				// Takes the hub's first public method named Subscribe that has one parameter, and
				// closes it over GotoGSMState of this enum type.
				MethodInfo subscribeMethod = MessageHub
					.GetType ().GetMethods ()
					.Where ((m) => {return m.Name == "Subscribe" && m.GetParameters().Length == 1;}).First()
					.MakeGenericMethod(specificType);

				var t = typeof(RootGameStateMachine<StateId>).GetMethod(callBackMethod, BindingFlags.NonPublic | BindingFlags.Instance);
				var t2 = t.MakeGenericMethod(enumType);

				var actualDelegateType = typeof (Action<>).MakeGenericType (specificType);
				// Builds an Action of the closed message type bound to this instance. The
				// callback's signature must match exactly, or CreateDelegate throws.
				Delegate callback = Delegate.CreateDelegate(actualDelegateType, this, t2);
				var subscriptionToken = (HappyMessageSubscriptionToken)subscribeMethod.Invoke(MessageHub, new object[]{callback});

				// The closed message type is the key so UnregisterTemplateMessages can close
				// Unsubscribe over the same type.
				subscriptionTokens.Add( specificType, subscriptionToken );
			}
			return subscriptionTokens;
		}

		private void HandleChangeStateRequest<TargetStateId>(GotoGSMState<TargetStateId> msg) where TargetStateId:IConvertible
		{
			// An untracked change to a state on the back stack goes back to it: the states above it leave the stack
			if(!msg.IsTracked && msg.PopupRequest == null && TrackedStates.Contains(msg.TargetState))
			{
				while(!TrackedStates.Peek().Equals(msg.TargetState))
					TrackedStates.Pop();
			}

			// The target is skipped when it is already on top, so repeated tracked requests for
			// one state leave a single entry. Example: stack A, then a tracked request for B gives
			// A, B; GotoLastState then pops B and returns to A.
			if(msg.IsTracked && !IsDuplicate(msg.TargetState))
			{
				TrackedStates.Push( msg.TargetState );
			}

			// This runs after the push, so the new target is cleared as well, and the stack stays
			// empty unless OverrideStack refills it.
			if(msg.ResetBackTracker)
			{
				TrackedStates.Clear();
			}

			// The stack edits above take effect even when this change ends up queued.
			StartChangeStateTask(msg);

			// Sometimes instead of simple Goto() you have to push or 
			// override the whole tracked states meaning that if you call 
			// GotoLastState() you go to the previous stack instead
			if(msg.OverrideStack != null)
			{
				// Entries are pushed in list order, so the last one ends up on top. Example: an
				// OverrideStack of A, B leaves B on top, and GotoLastState pops B and goes to A.
				for(int i=0;i<msg.OverrideStack.Count;i++)
					TrackedStates.Push(msg.OverrideStack[i]);
			}
		}

		private bool IsDuplicate(object state)
		{
			// An empty stack never counts as a duplicate. Equals on boxed enums matches only when
			// both the type and the value are equal.
			return TrackedStates.Count > 0 && TrackedStates.Peek().Equals(state);
		}

		void StartChangeStateTask<TargetStateId>(GotoGSMState<TargetStateId> msg) where TargetStateId:IConvertible
		{
			if(!StateChangeInProgress)
			{
				StateChangeInProgress = true;
				// Fires with the state being left, because ActiveState changes only when the
				// coroutine finishes.
				OnStateChanging(ActiveState);
				
				// The Stack constructor pushes the path in list order, so the Pop drops the list's
				// last node and the remaining nodes come off in reverse list order.
				List<GameStateHierarchy> transitionPath = GSMHierarchy.GetPath(msg.TargetState.GetType());
				var completePaths = new Stack<GameStateHierarchy>(transitionPath);
				completePaths.Pop();

				// A change within the same enum type never shows a loading screen, even when the
				// message names one.
				if(msg.LoadingScreenId == LoadingScreenId.None || ActiveState.GetType() == msg.TargetState.GetType())
				{
					TaskManager.StartRoutine(Co_ChangeState(completePaths, msg), string.Empty);
				}
				else
				{
					TaskManager.StartRoutine(Co_ChangeStateWithLoadingScreen(completePaths, msg), string.Empty);
				}
			}
			else
			{
				// Only the latest request is kept. Example: while A runs, B is queued; if C
				// arrives next it replaces B, so after A the machine goes straight to C.
				if(QueuedGoToGSMMessage != null)
				{
					Feedback.Log(LOG_TAG, "Canceled: " + QueuedMessageType + " State - Queued State Overwritten by :" + msg.TargetState + " State");
				}
				QueuedGoToGSMMessage = msg;
				QueuedMessageType = msg.TargetState;
				Feedback.Log(LOG_TAG, "Queued State: " + QueuedMessageType);
			}
		}

		private void GotoLastState(GotoLastGSMState msg)
		{
			if(TrackedStates == null || TrackedStates.Count <= 1)
			{
				Feedback.Log(LOG_TAG,  "Could not go back. No states tracked!");
				return;
			}

			// Unlike goto requests, a back request during a change is dropped rather than queued,
			// and the stack is left untouched.
			if(StateChangeInProgress)
			{
				Feedback.Log(LOG_TAG,  "State change already in progress!");
				return;
			}

			// The current state is popped. The previous one stays on the stack as the new top, so
			// it is current again once the change completes.
			TrackedStates.Pop();
			var lastState = TrackedStates.Peek();

			MethodInfo gtGSMInfo = this.GetType().GetMethod("StartChangeStateTask", BindingFlags.NonPublic | BindingFlags.Instance);
			Type typeofStateEnum = lastState.GetType();
			var t = gtGSMInfo.MakeGenericMethod(typeofStateEnum);
			
			var lastStateMsgType = typeof(GotoGSMState<>).MakeGenericType(typeofStateEnum);
			// The message is built by reflection because the state's enum type is known only at
			// run time. Its arguments are this machine, the previous state, the request's loading
			// screen id and two false flags.
			var lastStateMsg = Activator.CreateInstance(lastStateMsgType, new object[]{this, lastState, msg.LoadinScreenId, false, false});
			
			// Calling StartChangeStateTask directly bypasses HandleChangeStateRequest, so the pop
			// above is the only change to the stack.
			t.Invoke(this, new object[]{lastStateMsg});

		}

		IEnumerator Co_ChangeState<TargetStateId>(Stack<GameStateHierarchy> stack, GotoGSMState<TargetStateId> msg) where TargetStateId:IConvertible
		{
			yield return HandleChangeSubStateRequestAsync(stack, msg).WaitInCoroutine();

			// ActiveState is set and Done is called only after the sub-state change completes, and
			// before OnStateChanged. Handlers and a replayed queued request therefore see the new
			// state.
			ActiveState = msg.TargetState;
			msg.Done ();
			OnStateChanged (ActiveState);
		}

		IEnumerator Co_ChangeStateWithLoadingScreen<TargetStateId>(Stack<GameStateHierarchy> stack, GotoGSMState<TargetStateId> msg) where TargetStateId:IConvertible
		{
			var loadingScreen = LoadingScreenFactory.Create(msg.LoadingScreenId);
			yield return loadingScreen.Load().WaitInCoroutine();
			// The screen is fully shown before the sub-state change begins, and it is hidden only
			// after that change completes.
			yield return loadingScreen.Show().WaitInCoroutine();

			yield return HandleChangeSubStateRequestAsync(stack, msg).WaitInCoroutine();
			
			yield return loadingScreen.Hide().WaitInCoroutine();
			// The screen's assets are released right after hiding, so each change gets a fresh
			// screen from the factory.
			loadingScreen.Unload();
			ActiveState = msg.TargetState;
			msg.Done ();
			OnStateChanged (ActiveState);
		}

		public void Dispose()
		{
			if(MessageHub != null)
			{
				MessageHub.Unsubscribe<GotoLastGSMState>(GotoLastStateSubscription);
				UnregisterTemplateMessages(ChangeStateSubscription);
			}
			
			// Once the stack is nulled, GotoLastState's null check reports that no states are
			// tracked.
			TrackedStates.Clear();
			TrackedStates = null;
		}

		private void UnregisterTemplateMessages(Dictionary<Type, HappyMessageSubscriptionToken> subscriptionTokens)
		{
			foreach(var token in subscriptionTokens)
			{
				// Each key is a closed GotoGSMState type, which closes the generic Unsubscribe to
				// match its own subscription.
				MethodInfo unsubscribeMethod = MessageHub.GetType ().GetMethod ("Unsubscribe").MakeGenericMethod (token.Key);
				unsubscribeMethod.Invoke (MessageHub, new object[]{token.Value});
			}
		}
	}
}
