/*
 * Base for the crash states. Each state holds the writable car model, and entering a state stores
 * its Id as the model's current crash state. The helpers keep at most one SpeedOverrideEffect on
 * the model: remove drops the single one present, and add requires that none is present. Any other
 * count is logged with the state Id and raises InvalidOperationException.
 */
using System;
using Happy.SimpleStateMachine;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Crashers
{
	using Crashers;
	using Happy.Feedback_;

	public abstract class CarControllerCrashStateBase : ISimpleState<CarCrashStateId>
	{
		protected ICarModel_Writeable	Model;
		private readonly string LOG_TAG = "CarControllerCrashStateBase";
		public abstract CarCrashStateId Id { get; }
		
		public CarControllerCrashStateBase( ICarModel_Writeable carModel )
		{
			Model 									=	carModel;
		}

		public virtual void Enter()
		{
			Model.CurrentCrashStateId 				=	Id;
		}

		public virtual void Update()
		{
		}

		public virtual void Leave()
		{
		}

		/// <summary>
		/// The crash target is the world origin for every state that asks here.
		/// </summary>
		protected Vector3 GetCrashPosition()
		{
			return Vector3.zero;
		}

		/// <summary>
		/// Example: a distance of 1.2 becomes 1.25.
		/// </summary>
		protected float AddIntendedOverlap( float distance )
		{
			return distance + 0.05f;
		}
		/// <summary>
		/// With no effect present this does nothing.
		/// </summary>
		protected void RemoveSpeedOverrideEffect()
		{
			List<IStatusEffect>	speedOverrideEffects				=	GetCurrentSpeedOverrideEffects();

			if( speedOverrideEffects.Count > 1 )
			{
				HandleSpeedOverrideEffectCountError(1, speedOverrideEffects.Count);
			}
			else if( speedOverrideEffects.Count == 1 )
			{
				Model.RemoveEffect( speedOverrideEffects.First() );
			}
		}

		/// <summary>
		/// Throws if an effect is already present, so a caller that replaces the speed must call
		/// RemoveSpeedOverrideEffect first.
		/// </summary>
		protected void AddSpeedOverrideEffect( SpeedOverrideEffect effect )
		{			
			var currentSpeedOverrideEffects			=	GetCurrentSpeedOverrideEffects();

			if( currentSpeedOverrideEffects.Count > 0 )
			{
				HandleSpeedOverrideEffectCountError(0, currentSpeedOverrideEffects.Count);
			}

			Model.AddEffect( effect );
		}

		private List<IStatusEffect> GetCurrentSpeedOverrideEffects()
		{
			return Model.GetActiveEffects().Where(effect => effect.Type == StatusEffectType.SpeedOverrideEffect).ToList();
		}
		
		private void HandleSpeedOverrideEffectCountError( int expected, int found )
		{
			Feedback.Error( LOG_TAG, string.Format("Expected exactly {0} SpeedOverrideEffect on CarModel, but found {1} in {2}",expected, found, Id) );
			throw new InvalidOperationException();
		}	
	}
}
