/*
 * Starts animator transitions as Tasks that are tied to a state behaviour on the same animator.
 * CreateTransitionTask finds the StateEnteredFinishableAction whose Id names the target state and
 * gives it a fresh FinishableAction. It then passes that same action to a main-thread Task, which
 * enables the animator and fires the trigger.
 */
using UnityEngine;
using Foundation;
using Happy.Feedback_;

namespace Crashers
{
	public class AnimationStateUtils
	{
	
		Animator ControlledAnimator;

		readonly string LOG_TAG = "AnimationStateUtils";
		
	
		public AnimationStateUtils(Animator controlledAnimator)
		{
			ControlledAnimator = controlledAnimator;
		}

		
		public Task CreateTransitionTask( string transitionName, string resultStateId)
		{
			FinishableAction action = new FinishableAction();
			StateEnteredFinishableAction seFinAct = GetFinishableActionForId(resultStateId);
			// With no matching behaviour the error is logged and an empty task is returned, so no
			// trigger is set.
			if(seFinAct == null){
				Feedback.Error(LOG_TAG, string.Format("StateEnteredFinishableAction-Script with id {0} is missing on CarTransitionAnimator of CarPresentationView",resultStateId));
				return Task.EmptyTask;
			}
			seFinAct.FinishableAction = action;

			
			Task task = new Task( () => {
				
				ControlledAnimator.enabled = true;
				ControlledAnimator.SetTrigger(transitionName);
				

			}, action, TaskStrategy.MainThread);
			task.Start ();
			return task;
		}
		 

		/// <summary>
		/// Scans the animator's behaviours of this type and returns the first one with an equal Id,
		/// or null when none matches.
		/// </summary>
		public StateEnteredFinishableAction GetFinishableActionForId(string id)
		{
			StateEnteredFinishableAction FinishableAction = null;
			StateEnteredFinishableAction[] finishable = ControlledAnimator.GetBehaviours<StateEnteredFinishableAction>();
			foreach(StateEnteredFinishableAction finAct in finishable){
				if(finAct.Id == id){
					FinishableAction = finAct;
					break;
				}
			}
			return FinishableAction;
		}
	}
}
