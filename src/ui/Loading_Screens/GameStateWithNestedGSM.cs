using System;
using Foundation;
using Crashers.GSM;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{


	/// <summary>
	/// An outer state that owns an inner machine. Pausing, resuming, leaving and exiting the outer
	/// state are passed on to the inner machine's states.
	/// </summary>
	public abstract class GameStateWithNestedGSM<OuterStateId, InnerStateId> : IGameState<OuterStateId> where OuterStateId : IConvertible
		where InnerStateId : IConvertible
	{
		private InnerStateId InitialStateId;
		protected IGameStateMachine<InnerStateId> GSM;
		

		public abstract Task Load();
		public abstract Task Enter(OuterStateId oldStateId);

		public GameStateWithNestedGSM(OuterStateId stateId, string loaderId, IGameStateMachine<InnerStateId> gsm)
		{
			this.LoaderId 				= loaderId;
			this.Id 				= stateId;
			this.GSM 					= gsm;
		}

		#region IGameState implementation
		public OuterStateId Id { get; private set; }
		public string LoaderId { get; private set; }
		public string ForcedScreenOrderId { get; private set; }

		public virtual void Pause()
		{
			// Sets the inner machine's pause flag, so it rejects GoToState, PushState and PopState
			// until Resume.
			GSM.PauseCurrentState();
		}
		
		public virtual void Resume()
		{
			GSM.ResumeCurrentState();
		}

		public virtual Task Leave()
		{
			return GSM.LeaveAllStates();
		}

		public virtual void Exit()
		{
			// Leaves the inner machine in a newly created initial state.
			GSM.ExitAllStates();
		}

		/// <summary>
		/// Goes down the hierarchy passing the msg regarding the state change request to the innermost GSM
		/// </summary>
		/// <param name="msg">Msg.</param>
        public Task HandleChangeSubStateRequest<TargetState>(Stack<GameStateHierarchy> path, GotoGSMState<TargetState> msg) where TargetState : IConvertible
		{
            // Found by name through reflection in GameStateMachine. Renaming it stops requests
            // being forwarded to the inner machine.
            return GSM.HandleChangeSubStateRequestAsync<TargetState>(path, msg);
		}

        //if the GSM has completed the state arrival, e.g. if the state pushes some other state, this must be overriden in all states to make sure the parent will be able to know that it has pushed in composed states
		public virtual void EnterComplete()
        {
			
		}
		#endregion
	}
}
