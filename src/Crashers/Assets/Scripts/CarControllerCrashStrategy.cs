/*
 * Runs the crash sequence as an internal state machine that starts in PreCrash. The only allowed
 * steps are PreCrash, Initialize, WaitForContact, WaitForCollision and End, in that order. Each
 * Update first checks whether to publish the crash camera message for a car that is not AI-driven;
 * this happens at most once. It then updates the current state and decides whether to advance.
 * PreCrash and Initialize each advance after a single update. WaitForContact and WaitForCollision
 * both wait for the model's CrashPointReachedNextFrame flag, which WaitForContact sets. Going to
 * End also shakes the main camera when it has a CameraShaker.
 */
using Happy.SimpleStateMachine;
using Happy.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
	public class CarControllerCrashStrategy : ICarControllerStrategy
	{
		private 				SimpleStateMachine<CarCrashStateId>	InternalStateMachine;
		private 				IHappyMessengerHub					MessengerHub;
		/// <summary>
		/// Keeps the crash camera message to a single publish per strategy instance.
		/// </summary>
		private 				bool								TriggeredCrashCam						= false;
		
		private ICarModel_Writeable Model { get; set; }


		public CarControllerCrashStrategy( ICarModel_Writeable model, IHappyMessengerHub messengerHub )
		{
			Model														=	model;
			MessengerHub												=	messengerHub;
			
			CreateInternalStateMachine();
		}
		
		public CarStrategyId Id { get { return CarStrategyId.Crash; } }
		
		private void CreateInternalStateMachine()
		{
			// Every state gets the same writable model through the factory.
			InternalStateMachine										=	new SimpleStateMachine<CarCrashStateId>( CarCrashStateId.PreCrash, new CarControllerCrashStateFactory(Model), GetValidStateTransitions() );
		}
		
		private List<SimpleStateTransition<CarCrashStateId>> GetValidStateTransitions()
		{
			List<SimpleStateTransition<CarCrashStateId>>	transitions			=	new List<SimpleStateTransition<CarCrashStateId>>();
			
				transitions.Add( new SimpleStateTransition<CarCrashStateId>(CarCrashStateId.PreCrash,			CarCrashStateId.Initialize			) );
				transitions.Add( new SimpleStateTransition<CarCrashStateId>(CarCrashStateId.Initialize,			CarCrashStateId.WaitForContact		) );
				transitions.Add( new SimpleStateTransition<CarCrashStateId>(CarCrashStateId.WaitForContact,		CarCrashStateId.WaitForCollision	) );
				transitions.Add( new SimpleStateTransition<CarCrashStateId>(CarCrashStateId.WaitForCollision,	CarCrashStateId.End					) );
				
			return transitions;
		}
		
		public void Activate()
		{
			MessengerHub.Publish( new EnterCrashStateMessage(this) );
		}
		
		public void Update(float deltaTime)
		{
			if( !TriggeredCrashCam && !Model.AIEnabled )
			{
				Vector3 crashPointVector 	= 	Model.CrashPointGlobalPosition;
				// Fires when the crash point is within one second of travel of the origin.
				// Example: a total speed of 20 triggers once the crash point's z is -20 or more.
				if(crashPointVector.z >= GetCrashPosition().z - Model.SpeedTotal * 1.0f)
				{
					TriggeredCrashCam 		= 	true;
					MessengerHub.Publish( new TriggerCrashCameraMessage(this) );
				}
			}

			// The current state updates before the transition checks, so a state entered in one
			// call runs its Update on the next call.
			InternalStateMachine.UpdateCurrentState();
			
			if( InternalStateMachine.CurrentStateId == CarCrashStateId.PreCrash )
			{
				InternalStateMachine.GoToState(CarCrashStateId.Initialize);
			}
			else if( InternalStateMachine.CurrentStateId == CarCrashStateId.Initialize )
			{
				InternalStateMachine.GoToState(CarCrashStateId.WaitForContact);
			}
			else if ( InternalStateMachine.CurrentStateId == CarCrashStateId.WaitForContact && HasPointOnCarReachedCrashPosition(Model.CrashPointGlobalPosition)	)
			{
				InternalStateMachine.GoToState(CarCrashStateId.WaitForCollision);
			}
			else if ( InternalStateMachine.CurrentStateId == CarCrashStateId.WaitForCollision && HasPointOnCarReachedCrashPosition(Model.CrashPointGlobalPosition) )
			{
				CameraShaker	cameraShake					=	Camera.main.GetComponent<CameraShaker>();
				if( cameraShake != null )
				{
					cameraShake.SetShake( 1.0f, 1.0f, 0.01f, 0.5f );
				}

				InternalStateMachine.GoToState(CarCrashStateId.End);
			}		
		}
		
		private bool HasPointOnCarReachedCrashPosition( Vector3 carPoint )
		{
			// Returns the flag WaitForContact sets once its remaining distance reaches zero.
			return Model.CrashPointReachedNextFrame;
		}

		private Vector3 GetCrashPosition()
		{
			return Vector3.zero;
		}
		
		public void Deactivate()
		{
		}
	}
}
