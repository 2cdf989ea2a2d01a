/*
 * State machine over state ids: go to, push or pop states, pause or resume the current one, leave
 * or exit all, report whether a transition runs, and route a sub-state request along a hierarchy
 * path.
 */
using System;
using System.Collections.Generic;

using Foundation;

namespace Crashers
{
	public interface IGameStateMachine<StateId> where StateId : IConvertible
	{
		StateId CurrentStateId { get; }

		bool IsInTransition { get; }
		
		Task GoToState(StateId stateId);

		Task PushState(StateId stateId);

		Task PopState();

		Task LeaveAllStates();

		void ExitAllStates();

		void PauseCurrentState();

		void ResumeCurrentState();

		Task HandleChangeSubStateRequestAsync<TargetState>(Stack<GameStateHierarchy> path, GotoGSMState<TargetState> msg) where TargetState : IConvertible;
	}
}
