/*
 * Crash state that, on entering, measures how far the car's front center is from the crash
 * position along its heading. It then counts the fixed physics steps needed to cover that distance
 * at the player car's total speed and the distance left over after one step fewer. That leftover
 * gets a small extra overlap and is spread over the remaining steps as a speed change. Finally a
 * SpeedOverrideEffect is added with the player car's total speed and Single.MaxValue, before the
 * state id is recorded.
 */
using System;
using Happy.SimpleStateMachine;
using UnityEngine;

namespace Crashers
{
	public class CarControllerCrashStateInitialize : CarControllerCrashStateBase
	{
		public CarControllerCrashStateInitialize( ICarModel_Writeable carModel) : base(carModel)
		{
		}

		public override CarCrashStateId Id
		{
			get { return CarCrashStateId.Initialize; }
		}

		public override void Enter()
		{
			Vector3 crashPosition					=	GetCrashPosition();

			SetSpeedSoFirstContactWillBeMadePerfectly( crashPosition );

			base.Enter();
		}
		
		private void SetSpeedSoFirstContactWillBeMadePerfectly( Vector3 crashPosition )
		{
			// Example with speed 20 and fixedDeltaTime 0.02 (0.4 per step): distance 10 gives 25
			// steps. The leftover is 10 - 0.4 * 24 = 0.4, or 0.45 with the overlap, and the change
			// is 0.45 / 24 / 0.02 = 0.9375.
			float currentCrashDistance				=	GetCrashDistance( crashPosition );
			var currentFixedFramesUntilCrash		=	GetFixedFramesUntilCrash( currentCrashDistance );
			
			float additionalDistanceOvershoot		=	GetAdditionalDistanceCarWillNeedToTravelToCollideOneFrameSooner( currentCrashDistance, currentFixedFramesUntilCrash );
						additionalDistanceOvershoot	=	AddIntendedOverlap( additionalDistanceOvershoot );
						
			float speedChangeToEliminateOvershoot	=	GetSpeedChangeToEliminateOvershoot( additionalDistanceOvershoot, currentFixedFramesUntilCrash );

			ApplySpeedAdjustmentToModel( speedChangeToEliminateOvershoot );
		}

		/// <summary>
		/// Projects the offset onto the unit heading, so the result is negative when the crash
		/// position lies behind the car.
		/// </summary>
		private float GetCrashDistance( Vector3 crashPosition )
		{
			Vector3 distanceVector					=	crashPosition - Model.FrontCenterGlobalPosition;
			Vector3	carDirectionNormalized			=	Model.Direction.normalized;
			
			return Vector3.Dot( distanceVector, carDirectionNormalized );
		}
		
		/// <summary>
		/// Rounds up, so a partial last step counts as a full one. A total speed of zero makes the
		/// division infinite.
		/// </summary>
		private int GetFixedFramesUntilCrash( float distance )
		{
			return (int)Math.Ceiling( distance / ( Model.PlayerCarModel.SpeedTotal * Time.fixedDeltaTime ) );
		}

		private float GetAdditionalDistanceCarWillNeedToTravelToCollideOneFrameSooner( float distance, int frames )
		{
			// Uses the model's own total speed, while the step count uses the player car model's
			// speed.
			return distance - Model.SpeedTotal * Time.fixedDeltaTime * (frames-1);
		}

		private float GetSpeedChangeToEliminateOvershoot( float overshoot, int frames )
		{
			// With only one step left, frames - 1 is zero and the result is infinite.
			float framesWithInsufficientSpeed			=	overshoot / (frames - 1);
			float speedChange							=	framesWithInsufficientSpeed / Time.fixedDeltaTime;
			
			return speedChange;
		}

		/// <summary>
		/// The effect is built from GetIntendedCrashSpeed.
		/// </summary>
		private void ApplySpeedAdjustmentToModel( float speedAdjustment )
		{
			SpeedOverrideEffect	effect					=	new SpeedOverrideEffect( GetIntendedCrashSpeed(), Single.MaxValue);
			AddSpeedOverrideEffect( effect );
		}
		
		private float GetIntendedCrashSpeed()
		{
			return Model.PlayerCarModel.SpeedTotal;
		}


	}
}
