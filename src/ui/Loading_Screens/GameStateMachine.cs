using UnityEngine;
using System;
using System.Collections.Generic;
using Foundation;
using Happy.Feedback_;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Crashers
{
	public class GameStateMachine<StateId> : IGameStateMachine<StateId> where StateId : IConvertible
	{
		/// <summary>
		/// For a StateId type named Foo this reads "GameStateMachine&lt;Foo&gt;".
		/// </summary>
		private readonly string LOG_TAG = "GameStateMachine<"+typeof(StateId).Name+">";

		private IGameStateFactory<StateId> StateFactory;
		private List<IGameStateTransition<StateId>> Transitions;
		
		protected ILoadingScreenFactory LoadingScreenFactory;
		private IUISystem UISystem;
		
		StateId InitialStateId = default(StateId);

		protected IGameState<StateId> CurrentState;

		private Task CurrentTask;

		//	When we need to display modal popups like a map or a list of player's units 
		//	we do it by pushing a new state onto the stack. All states on the stack will be paused.
		//	This way when we pop our popup the state below will not recreate itself and its UI 
		//	but just continue from when it was paused.
		private Stack<IGameState<StateId>> PausedStates = new Stack<IGameState<StateId>>();

		private bool IsPaused;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Crashers.GameStateMachine`1"/> class.
		/// </summary>
		/// <param name="stateFactory">Creates instances of states associated with StateId</param>
		/// <param name="transitions">Available transitions between States</param>
		/// <param name="UISystem">Screen manager</param>
		public GameStateMachine(	IGameStateFactory<StateId> stateFactory, 
									List<IGameStateTransition<StateId>> transitions, 
									ILoadingScreenFactory loadingScreenFactory,
									IUISystem UISystem)
		{
			this.StateFactory = stateFactory;
			this.Transitions = transitions;

			this.LoadingScreenFactory = loadingScreenFactory;
			
        	InitialStateId = default(StateId);
			
			// The machine starts in the state created for default(StateId). ExitAllStates returns
			// it to that same state.
			CurrentState = this.StateFactory.Create(InitialStateId);
			IsPaused = false;

			this.UISystem = UISystem;
		}

		/// <summary>
		/// The bottom-of-stack state never counts as pushed. With no paused states that is
		/// CurrentState, so this returns false for it.
		/// </summary>
		private bool HasStatePushed(IGameState<StateId> state)
		{
			if (GetCurrentStateAfterPoppingAllStates() == state)
				return false;

			if (CurrentState == state)
				return true;

			foreach (IGameState<StateId> pushedState in PausedStates)
			{
				if (pushedState == state)
					return true;
			}
			
			return false;
		}

		private bool CanForwardState(Type stateType, System.Object state)
		{
			//	 when the new state loading we can not call go to state here as it will trigger an infinite loading!
			//	 but seems legit when state call GoToState on completion of the loading
			return false;
		}

		private void PopState (IGameState<StateId> state, string popupName = "")
		{
			// Only a pushed state can be popped. Asking to pop the bottom state logs an error and
			// does nothing.
			if (PausedStates.Count == 0 && !HasStatePushed(state))
			{
				Debug.LogError("Can not pop state '" + state.ToString() +"' as the state has not been pushed. " +
								"Current state " + CurrentState + " PopupName " + popupName);
				return;
			}

			//	When a state asks to be popped we can not immidiately call GSM PopState because GSM is already 
			//	in bussy doing something else. Call arrives here we call GSM::PopState() not directly but 
			//	via a coroutine that waits for the current GSM task to complete and then calls PopState if 
			//	the required state is not popped or beforeHand. 
			//	Important! In this case the the caller might not be aware whether the PopState will happen 
			//	sooner or later. At this moment the only place where we do waiting is PopUpListener and it is ok.

			TaskManager.StartRoutine(Co_PopState(state));
		}

		/// <summary>
		/// Pops repeatedly until the requested state itself has been popped, so any states pushed
		/// above it are popped first. Each round waits out the running transition because
		/// PopState() ignores requests while one is active.
		/// </summary>
		private IEnumerator Co_PopState (IGameState<StateId> state)
		{
			IGameState<StateId> poppedState = null;
			while (poppedState != state)
			{
				while (IsInTransition)
					yield return null;
				// Read before the pop, since afterwards CurrentState is already the resumed state
				// below.
				poppedState = CurrentState;
				yield return PopState().WaitInCoroutine();
			}
		}
		
		public StateId CurrentStateId
		{
			get
			{
				return CurrentState.Id;
			}
		}
		
		public bool IsInTransition
		{
			get
			{
				// False before the first transition, while CurrentTask is still null.
				return CurrentTask != null && !CurrentTask.IsCompleted;
			}
		}

		//	Return state at the bottom of the stack basically first paused state. State from which we sould arrive 
		//	after all states popped out.
		//	If we there are no paused states return current state.
		private IGameState<StateId> GetCurrentStateAfterPoppingAllStates ()
		{
			// Stack<T> enumerates from top to bottom, so Last() is the first state pushed. E.g.
			// with A current, pushing B then C leaves PausedStates enumerating B, A, and Last() is
			// A.
			if (PausedStates.Count == 0)
			{
				return CurrentState;
			}
			else
			{
				return PausedStates.Last();
			}
		}

		private StateId GetCurrentStateIdAfterPoppingAllStates ()
		{
			if (PausedStates.Count == 0)
			{
				return CurrentState.Id;
			}
			else
			{
				return PausedStates.Last().Id;
			}
		}
		
		//
		//	Start	GameStateMachine methods
		//
		public Task GoToState(StateId targetStateId)
		{
            if (IsPaused)
            {
                throw new System.InvalidOperationException("Cannot GoToState on paused GSM " + typeof(StateId).Name);
            }
			
			if (targetStateId.Equals(CurrentState.Id))
			{
				Feedback.Warning(LOG_TAG, "Ignoring request to transition from " + CurrentStateId.ToString() + " to " + targetStateId.ToString() );
				return Task.EmptyTask;
			}
			
			// Requests during a transition are dropped, not queued. Callers that must not lose one
			// wait on IsInTransition first.
			if (this.IsInTransition)
			{
				Feedback.Warning(LOG_TAG, "Transition is already active, ignoring request to go to state " + targetStateId.ToString() );
				return Task.EmptyTask;
			}
				
			//	IF the target state was pushed on top of pushed states list then GoToState should pop all pushed states
			//	for ex. we go to GAME while MAP active on top then the target is GAME and the current state is MAP with isPushed = true
			if ( !TransitionExists(GetCurrentStateIdAfterPoppingAllStates(), targetStateId) )
			{
				string activeScreens = string.Empty;
				var screens = UnityEngine.Object.FindObjectsOfType<UIScreen>();
				for (int i=0; i<screens.Length; i++)
				{
					activeScreens += " "+screens[i].name;
				}

				throw new InvalidOperationException("Transition from " + CurrentState.Id + " to " + targetStateId + " is not allowed! "+activeScreens);
			}
			
			return Task.StartCoroutineAsTask(Co_GoToState(targetStateId), "Co_GoToState");
		}
			
		private IEnumerator Co_GoToState(StateId targetStateId)
		{
			yield return TaskManager.StartRoutine(Co_PopAllStates(), "Co_PopAllStates");

			// After all pops CurrentState is the former bottom state, the same id TransitionExists
			// was checked against.
			IGameStateTransition<StateId> transition = GetTransition(CurrentState.Id, targetStateId);
			
			LoadingScreenId loadingScreenId;
			
			switch (transition.TransitionType)
			{
				case GameStateTransitionType.Simple:
					CurrentTask = new Foundation.Task(Co_GoToState_Simple(targetStateId));
					break;
				case GameStateTransitionType.Preloading:
					CurrentTask = new Foundation.Task(Co_GoToState_Preloading(targetStateId));
					break;
				case GameStateTransitionType.Interleaved:
					CurrentTask = new Foundation.Task(Co_GoToState_Interleaved(targetStateId));
					break;
				case GameStateTransitionType.LoadingScreen:
					// The transition object must be the matching LoadingScreen transition class
					// for this StateId, otherwise the cast throws InvalidCastException. The same
					// holds for the interactive case.
					loadingScreenId = ((Crashers.GSM.Transitions.LoadingScreenTransition<StateId>)transition).LoadingScreen;
					CurrentTask = new Foundation.Task(Co_GoToState_LoadingScreen(targetStateId, loadingScreenId));
					break;
				case GameStateTransitionType.InteractiveLoadingScreen:
					loadingScreenId = ((Crashers.GSM.Transitions.InteractiveLoadingScreenTransition<StateId>)transition).LoadingScreen;
					CurrentTask = new Foundation.Task(Co_GoToState_InteractiveLoadingScreen(targetStateId, loadingScreenId));
					break;
				default:
					throw new NotImplementedException("Unknown GameStateTransitionType: "+ transition.TransitionType);
			}
			
			Feedback.Log(LOG_TAG, "Going from {0} to state {1} ({2} transition)", CurrentStateId, targetStateId, transition.TransitionType) ;
			
	        CurrentTask.Start();
	        yield return CurrentTask.WaitInCoroutine();
			
			// Called on whichever state is current once the whole transition, intro included, has
			// finished.
			CurrentState.EnterComplete();
		}
		
		private IEnumerator Co_GoToState_Simple(StateId stateId)
		{
			Feedback.Log(LOG_TAG, "Going to " + stateId + " started.");
			
			IGameState<StateId> oldState 	= CurrentState;
			IGameState<StateId> newState 	= StateFactory.Create(stateId);
			
			Feedback.Log(LOG_TAG, "Leaving old state (" + oldState.Id + ")");
			// The old state finishes its outro, hides its UI and exits before the new state starts
			// loading.
			yield return LeaveState(oldState).WaitInCoroutine();
			
			Feedback.Log(LOG_TAG, "Exiting old state (" + oldState.Id + ")");
			oldState.Exit();
			
			CurrentState 	= newState;
			
			Feedback.Log(LOG_TAG, "Loading new state (" + newState.Id + ")");
			yield return newState.Load().WaitInCoroutine();

			Feedback.Log(LOG_TAG, "Entering new state (" + newState.Id + ")");
			yield return EnterState(newState, oldState).WaitInCoroutine();
			
			Feedback.Log(LOG_TAG, "Entered new state (" + newState.Id + ")");
		}
		
		private IEnumerator Co_GoToState_Preloading(StateId stateId)
		{
			IGameState<StateId> oldState 	= CurrentState;
			IGameState<StateId> newState 	= StateFactory.Create(stateId);

			// Unlike the Simple transition, the new state loads while the old one is still active.
			// The old one leaves only afterwards.
			yield return newState.Load().WaitInCoroutine();
			
			yield return LeaveState(oldState).WaitInCoroutine();
			oldState.Exit();
			
			CurrentState 	= newState;
			
			yield return EnterState(newState, oldState).WaitInCoroutine();
		}
		
		private IEnumerator Co_GoToState_Interleaved(StateId stateId)
		{
			IGameState<StateId> 	oldState 	= CurrentState;
			IGameState<StateId> 	newState 	= StateFactory.Create(stateId);
			
	        yield return newState.Load().WaitInCoroutine();
			
			CurrentState = newState;
			
			// The intro and the outro run concurrently. CurrentState already points at the new
			// state, and the old state exits only after both have finished.
			Task enterNewStateTask 	= EnterState(newState, oldState);
			Task leaveOldStateTask 	= LeaveState(oldState);
			
			yield return enterNewStateTask.WaitInCoroutine();
			yield return leaveOldStateTask.WaitInCoroutine();
			
			oldState.Exit();
		}
		
		private IEnumerator Co_GoToState_LoadingScreen(StateId stateId, LoadingScreenId loadingScreenId)
		{
			IGameState<StateId> 	oldState 		= CurrentState;
			IGameState<StateId> 	newState 		= StateFactory.Create(stateId);
			ILoadingScreen 			loadingScreen 	= LoadingScreenFactory.Create(loadingScreenId);
			
			//	Load loading screen assets
			yield return loadingScreen.Load().WaitInCoroutine();
			// The old state leaves only after the loading screen assets are loaded, so the screen
			// can be shown right after the outro.
			yield return LeaveState(oldState).WaitInCoroutine();
			
			//	Show loading screen
			yield return loadingScreen.Show().WaitInCoroutine();
			// The old state exits only once the loading screen is showing.
			oldState.Exit();
			
			//	Load new state assets
			yield return newState.Load().WaitInCoroutine();
			
			CurrentState = newState;
			
			// Hide and the new state's intro run together. Unload waits for both to finish.
			Task enterNewStateTask 	= EnterState(newState, oldState);
			Task loadingScreenHideTask 	= loadingScreen.Hide();

			//	hide loading screen
			yield return loadingScreenHideTask.WaitInCoroutine();
			
			//	intro
			yield return enterNewStateTask.WaitInCoroutine();
			
			//	prepare for unload
			loadingScreen.Unload();
		}
		
		private IEnumerator Co_GoToState_InteractiveLoadingScreen(StateId stateId, LoadingScreenId loadingScreenId)
		{
			// Set at the start and cleared only after the whole sequence, Hide included, has
			// completed.
			UI_Ingame.InteractiveLoadingScreenVisible = true;

			IGameState<StateId> 	oldState 		= CurrentState;
			IGameState<StateId> 	newState 		= StateFactory.Create(stateId);
			ILoadingScreen 			loadingScreen 	= LoadingScreenFactory.Create(loadingScreenId);
			
			//	Load loading screen assets
			yield return loadingScreen.Load().WaitInCoroutine();
			yield return LeaveState(oldState).WaitInCoroutine();
			
			//	Show loading screen
			yield return loadingScreen.Show().WaitInCoroutine();
			oldState.Exit();
			
			//	Load new state assets
			yield return newState.Load().WaitInCoroutine();
			
			CurrentState = newState;
			
			//	prepare for hide
			Task loadingScreenPrepareHideTask 	= loadingScreen.PrepareHide();

			//	Wait until loading screen is ready for being hidden
			yield return loadingScreenPrepareHideTask.WaitInCoroutine();
			
			//	Enter the new state and wait
			Task enterNewStateTask 	= EnterState(newState, oldState);
			yield return enterNewStateTask.WaitInCoroutine();

			// Unlike the plain loading-screen transition, Hide starts only after the new state has
			// fully entered.
			Task loadingScreenHideTask 	= loadingScreen.Hide();

			//	hide loading screen
			yield return loadingScreenHideTask.WaitInCoroutine();
			
			//	prepare for unload
			loadingScreen.Unload();

			UI_Ingame.InteractiveLoadingScreenVisible = false;
		}

		public Task PushState(StateId stateId)
		{
            if (IsPaused)
            {
                throw new System.InvalidOperationException("Cannot PushState on paused GSM " + typeof(StateId).Name);
            }
			
			if (this.IsInTransition)
			{
				Feedback.Warning(LOG_TAG, "Transition is already active, ignoring request to go to state " + stateId.ToString());
				return Task.EmptyTask;
			}

			CurrentTask = new Task(Co_PushState(stateId), null, "Co_PushState("+stateId+")");
	        CurrentTask.Start();
			// Runs on whichever state is current when the push task completes.
			CurrentTask.ContinueWith( (t) => { CurrentState.EnterComplete(); });
	        
			return CurrentTask;
		}
		
		private IEnumerator Co_PushState(IGameState<StateId> newState)
		{
			// PauseState does not set IsPaused, so the machine keeps accepting GoToState,
			// PushState and PopState while states sit on the stack. Only PauseCurrentState blocks
			// them.
			IGameState<StateId> 	oldState 	= CurrentState;

			//	Pause the current state
			PauseState(oldState);
			//	then push it in the pause stack 
			PausedStates.Push(oldState);

			//	And finally make up new state as current
			CurrentState 	= newState;
			
			// CurrentState switches before Load, so the pushed state is already current while it
			// loads.
			yield return newState.Load().WaitInCoroutine();
			
			yield return EnterState(newState, oldState).WaitInCoroutine();			
		}
		
		private IEnumerator Co_PushState(StateId stateId)
		{
			IGameState<StateId> 	newState 	= StateFactory.Create(stateId);

			yield return TaskManager.StartRoutine(Co_PushState(newState));
		}

		public Task PopState()
		{
            if (IsPaused)
            {
                throw new System.InvalidOperationException("Cannot PopState on paused GSM " + typeof(StateId).Name);
            }
			
			// An empty stack is a caller error and throws, whereas a busy machine only warns and
			// returns an empty task.
			if (PausedStates.Count == 0)
			{
				throw new System.InvalidOperationException("Cannot pop state because stack is empty");
			}
			
			if (this.IsInTransition)
			{
				Feedback.Warning(LOG_TAG, "Transition is already active, ignoring request to pop state " + PausedStates.Peek().Id.ToString());
				return Task.EmptyTask;
			}

			CurrentTask = new Task(Co_PopState(), null, "Co_PopState");
	        CurrentTask.Start();
	        
			return CurrentTask;
		}

		private IEnumerator Co_PopState()
		{
			IGameState<StateId> state		= CurrentState;
			// The stack entry is removed at once, before the outro runs, so PausedStates already
			// excludes it while the state is leaving.
			IGameState<StateId> prevState	= PausedStates.Pop();
			Task leaveTask					= LeaveState(state);
			
			Feedback.Log(LOG_TAG, "BeforePopStateWaitRoutine");
			yield return leaveTask.WaitInCoroutine();
			Feedback.Log(LOG_TAG, "AfterPopStateWaitRoutine");
			
			state.Exit();
			
			CurrentState = prevState;
			
			// The resumed state is only unpaused, not loaded or entered again, because it was
			// paused rather than exited.
			ResumeState(prevState);
			
			Feedback.Log(LOG_TAG, "EndOfPopState");
		}

		public Task LeaveAllStates()
		{
            Task task = new Task(Co_LeaveAllStates());
            task.Start();
            return task;
        }

        /// <summary>
        /// Leaves the remaining base state but does not exit it. ExitAllStates does that.
        /// </summary>
        private IEnumerator Co_LeaveAllStates()
        {
            yield return TaskManager.StartRoutine(Co_PopAllStates());

            //  Wait for the last pop
            if (CurrentTask != null)
            {
                yield return CurrentTask.WaitInCoroutine();
            }

            //  Leave current state
            yield return LeaveState(CurrentState).WaitInCoroutine();
        }

		public void ExitAllStates()
		{
			// Exits every state, top first, without leaving them. It then recreates the initial
			// state so CurrentState is never null afterwards.
			CurrentState.Exit();
			while (PausedStates.Count > 0)
			{
				IGameState<StateId> state = PausedStates.Pop();
				state.Exit();
			}
			CurrentState = StateFactory.Create(InitialStateId);
		}

		//	It is normal to have base state pushed on top with all substates pushed on top of base state
		//	Before we push any other base state we need to pop them all.
		//	E.g when exiting level after 3 level retries the stack looks like:
		//
		//		MAP_BASE	CURRENT / RESUMED
		//		GAME		PASUSED
		//		GAME		PASUSED
		//		GAME		PASUSED
		//		MAP			PASUSED
		//		MAP			PASUSED
		//		MAP			PASUSED
		//
		//	This function just keeps popping! After last pop we get: 
		//
		//		MAP			CURRENT / RESUMED

		private IEnumerator Co_PopAllStates()
        {
			while (PausedStates.Count > 0)
			{
				yield return PopState().WaitInCoroutine();
			}
			
			Feedback.Log(LOG_TAG, "New paused States count: " + PausedStates.Count);
		}
		
		//
		//	End	GameStateMachine methods
		//
		
		//
		//			General public methods
		//
		public void PauseCurrentState()
		{
			if (IsPaused)
			{
				Feedback.Warning(LOG_TAG, CurrentStateId.ToString() + " is already paused");
				return;
			}
			
			PauseState(CurrentState);
			
			IsPaused = true;
		}

		public void ResumeCurrentState()
		{
			if (!IsPaused)
			{
				Feedback.Warning(LOG_TAG, CurrentStateId.ToString() + " cannot be resumed because it's already running");
				return;
			}
				
			ResumeState(CurrentState);
			
			IsPaused = false;
		}

		//
		//			Private methods
		//

		private Task EnterState(IGameState<StateId> state, IGameState<StateId> oldState)
		{
			return Task.StartCoroutineAsTask(Co_EnterState(state, oldState), "Co_EnterState("+state+")");
		}

		/// <summary>
		/// UI preparation and the state intro start together. Both must finish before the enter
		/// counts as done.
		/// </summary>
		private IEnumerator Co_EnterState( IGameState<StateId> state, IGameState<StateId> oldState)
		{
			// UI can start loading right away and run in parallel with state intro
			Task uiTask 			= UISystem.ShowAndPrepareUIForState(state.LoaderId, state.ForcedScreenOrderId);
			Task enterStateTask 	= state.Enter(oldState.Id);
			
			yield return uiTask.WaitInCoroutine();
			yield return enterStateTask.WaitInCoroutine();
		}

		private Task LeaveState(IGameState<StateId> state)
		{
			return Task.StartCoroutineAsTask(Co_LeaveState(state), "Co_LeaveState("+state+")");
		}

		/// <summary>
		/// The UI is hidden only after the state's outro has completed.
		/// </summary>
		private IEnumerator Co_LeaveState( IGameState<StateId> state)
		{
			Task leaveTask 			= state.Leave();
			
			// Wait for the outro to finish
            yield return leaveTask.WaitInCoroutine();

			// If leaving state the UI would stay we then have to hide the UI which may take some time
			Task uiTask = UISystem.HideUIForState(state.LoaderId, true);
            yield return uiTask.WaitInCoroutine();
		}


		/// <summary>
		/// The UI is paused before the state, and in ResumeState it is resumed before the state.
		/// </summary>
		private void PauseState(IGameState<StateId> state)
		{
			//	Pause UI first
			if (UISystem.HasActiveUIForState(state.LoaderId))
			{
				UISystem.GetActiveUIForState(state.LoaderId).Pause();
			}
			
			//	Then pause transition
			state.Pause();
		}
		
		private void ResumeState(IGameState<StateId> state)
		{
			//	Resume UI first
			if (UISystem.HasActiveUIForState(state.LoaderId))
			{
				UISystem.GetActiveUIForState(state.LoaderId).Unpause();
			}
			
			//	Then resume transition
			state.Resume();
		}
		
		private bool TransitionExists (StateId fromState, StateId toState)
		{
			// GetTransition returns null when no entry matches, which is why GoToState checks
			// TransitionExists first. With duplicate entries the first in the list is used.
			return Transitions.Any( (t) => t.FromState.Equals(fromState) && t.ToState.Equals(toState) );
		}

		private IGameStateTransition<StateId> GetTransition (StateId fromState, StateId toState)
		{
			return Transitions.Find( (t) => t.FromState.Equals(fromState) && t.ToState.Equals(toState) );
		}

		/// <summary>
		/// Forwards a state change message down to the inner most GSM, which goes to the requested state and pushes a popup state if one is requested
		/// </summary>
		/// <param name="msg">Msg.</param>
        public Task HandleChangeSubStateRequestAsync<TargetState>(Stack<GameStateHierarchy> path, GotoGSMState<TargetState> msg) where TargetState : IConvertible
        {
            return Task.StartCoroutineAsTask(this.Co_HandleChangeSubStateRequest<TargetState>(path, msg), string.Empty);
        }

        private IEnumerator Co_HandleChangeSubStateRequest<TargetState>(Stack<GameStateHierarchy> path, GotoGSMState<TargetState> msg) where TargetState : IConvertible
        {
            // a popup still closing (its state popping) is done before the request goes on
            while (IsInTransition)
                yield return null;

            // This machine is not the innermost one. It takes the next path node, switches to the
            // state that node names, then hands the rest of the path to that state.
            if (typeof(StateId) != typeof(TargetState) && path.Count > 0)
            {
                GameStateHierarchy nextNode = path.Pop();

                // A popup request without ForceStateChangeForPopup keeps the current state and
                // shows the popup over it.
                if (msg.PopupRequest == null
                    || msg.ForceStateChangeForPopup)
                {
                    // Enum.Parse requires StateId to be an enum with a member named exactly as
                    // StateIdInParent, otherwise it throws.
                    yield return GoToState((StateId)System.Enum.Parse(typeof(StateId), nextNode.StateIdInParent)).WaitInCoroutine();
                }

                // Forwarding looks the method up by name through reflection. A current state
                // without a public HandleChangeSubStateRequest ends the request here.
                if (CurrentState != null && CurrentState.GetType().GetMethod("HandleChangeSubStateRequest") != null)
                {
                    MethodInfo method = CurrentState.GetType().GetMethod("HandleChangeSubStateRequest").MakeGenericMethod(typeof(TargetState));
                    Task subTask = (Task)method.Invoke(CurrentState, new object[] { path, msg });
                    yield return subTask.WaitInCoroutine();
                }
            }
            else
            {
                if (typeof(StateId) != typeof(TargetState) && path.Count == 0)
                {
                    Feedback.Error("domain", "Strange error to check it out better: " + typeof(StateId).ToString() + " " + typeof(TargetState).ToString());
                }
                
                if (msg.PopupRequest == null
                     || msg.ForceStateChangeForPopup)
                {
                    yield return GoToState((StateId)System.Enum.Parse(typeof(StateId), msg.TargetState.ToString())).WaitInCoroutine();
                }

                // A popup is pushed only if its target is the current state once any state change
                // is done. Otherwise the popup is not shown.
                if (msg.PopupRequest != null)
                {
                    //	we are showing a pop up with the current state? if yes, add a generic popup state to the current stack
                    if (msg.TargetState.Equals(CurrentStateId))
                    {
                        string popupName = msg.PopupRequest.PopupInfo.Id;
                        // The popup closes itself through the coroutine-based PopState, which
                        // waits for any running transition and pops everything above it.
                        IGameState<StateId> popupState = StateFactory.CreateGenericPopupState(msg.PopupRequest.PopupInfo,
                            state => PopState(state, popupName),
                            msg.PopupRequest.OnPopupReady,
                            msg.PopupRequest.OnPopupHidden
                        );

                        yield return TaskManager.StartRoutine(Co_PushState(popupState));
                    }
                }
            }
        }
	}
}
