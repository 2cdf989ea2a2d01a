/*
 * Crash state that places the car by its elapsed time rather than by integrating speed. Entering
 * stores the z distance from the model position to the crash position (the origin) and places the
 * car at once. Each update advances the timer by one fixed step and recomputes the z position.
 * Once the remaining distance reaches zero, it replaces the speed override with the speed needed
 * to carry the crash point past the target by OVERLAP_DISTANCE in one step, and sets
 * CrashPointReachedNextFrame. The strategy reads that flag to move on.
 */
using System;
using Happy.SimpleStateMachine;
using UnityEngine;

namespace Crashers
{
	public class CarControllerCrashStateWaitForContact : CarControllerCrashStateBase
	{
		private const	float				OVERLAP_DISTANCE		=	0.1f;			// especially for bolts and partially for deformation

		/// <summary>
		/// Distance along z only, measured when the state is entered.
		/// </summary>
		private float						StartDistanceToCrash	=	0.0f;
		private float						TimedTillCrash			=	0.0f;
		/// <summary>
		/// Time spent in this state, counted in fixed steps; it starts at zero so that Enter places
		/// the car at the start distance.
		/// </summary>
		private float						TimeInWaitForCrash		=	0.0f;
		
		private Vector3						CrashPosition			=	Vector3.zero;

		public CarControllerCrashStateWaitForContact( ICarModel_Writeable carModel) : base(carModel)
		{
		}

		public override CarCrashStateId Id
		{
			get { return CarCrashStateId.WaitForContact; }
		}

		public override void Enter()
		{
			SaveOriginValues();
			UpdateModelPosition();
			
			base.Enter();
		}

		private void SaveOriginValues()
		{
			CrashPosition					=	GetCrashPosition();
			StartDistanceToCrash			=	Mathf.Abs(Model.Position.z - CrashPosition.z);
			// Infinite if the total speed is zero at entry.
			TimedTillCrash					=	(StartDistanceToCrash / Model.SpeedTotal);
			TimeInWaitForCrash				=	0.0f;
		}

		public override void Update()
		{
			TimeInWaitForCrash				+=	Time.fixedDeltaTime;
			TimedTillCrash					-=	Time.fixedDeltaTime;

			UpdateModelPosition();
			
			base.Update();
		}

		public override void Leave()
		{
			base.Leave();
		}


		private Vector3 GetCarCrashPoint()
		{
			return Model.CrashPointGlobalPosition;
		}



		private float GetDistanceToCrash( Vector3 crashPosition, Vector3 carCrashPoint )
		{
			Vector3 distanceVector					=	crashPosition - carCrashPoint;
			Vector3	carDirectionNormalized			=	Model.Direction.normalized;
			
			return Vector3.Dot( distanceVector, carDirectionNormalized );
		}

		/// <summary>
		/// Example: a distance of 0.6 with fixedDeltaTime 0.02 needs a speed of 30.
		/// </summary>
		private float GetSpeedNeededToCoverGivenDistanceInOneFrame( float distance )
		{
			return GetSpeedNeededToCoverGivenDistanceInTime(distance, Time.fixedDeltaTime);
		}
		
		private float GetSpeedNeededToCoverGivenDistanceInTime( float distance, float time )
		{
			return distance / time;
		}

		private void ApplySpeedToCarModel( float speed )
		{
			// Removing first is required, because AddSpeedOverrideEffect throws when an effect is
			// already present. This runs again on every update after the distance reaches zero.
			RemoveSpeedOverrideEffect();
			
			SpeedOverrideEffect effect			=	new SpeedOverrideEffect(speed, Single.MaxValue);
			AddSpeedOverrideEffect( effect );
		}


		private	void UpdateModelPosition()
		{
			Vector3		carCrashPoint			=	GetCarCrashPoint();
			// Example: start distance 10, speed 20 and 0.1 s elapsed leave 8 to go.
			float		distanceToGo			=	StartDistanceToCrash - TimeInWaitForCrash * Model.SpeedTotal;
			float		distanceToCrashPoint, distanceToCarCenter;
			Vector3		newPosition				=	Model.Position;

						// The z gap between the car position and its crash point. Adding it puts
						// the car center that far behind the crash point.
						distanceToCarCenter		=	Mathf.Abs((carCrashPoint - Model.Position).z);
						newPosition.z			=	distanceToGo + distanceToCarCenter;
			
			if(distanceToGo <= 0.0f)
			{
				// Uses the position from the previous placement: z 2.5 with a gap of 2 leaves 0.5
				// for the crash point to reach the origin.
				distanceToCrashPoint			=	Mathf.Abs(Model.Position.z) - distanceToCarCenter;
				
				float speed						=	GetSpeedNeededToCoverGivenDistanceInOneFrame( distanceToCrashPoint + OVERLAP_DISTANCE );
				
				ApplySpeedToCarModel( speed );
				Model.CrashPointReachedNextFrame=	true;
			}	

						// Puts the car on the side its heading comes from. With Direction.z = -1,
						// z 10 stays 10; with Direction.z = 1 it becomes -10.
						newPosition.z			=	newPosition.z * -Model.Direction.z;
			Model.Position						= 	newPosition;
		}


	}
}
