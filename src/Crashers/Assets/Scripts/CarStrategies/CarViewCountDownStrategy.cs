/*
 * View behaviour for the countdown phase. Activating plays the StartLoop animation for every car.
 * For the player car only, it also starts the burnout particles with zero emission and the
 * countdown engine sound. Each update, again only for the player, drives particle emission and the
 * animator's StartLoopForce from the model's wheel overdrive multiplier and passes the engine RPM
 * to the sound. Deactivating stops the player's effects, fixes the wheel rotation for all cars,
 * and drops the model reference.
 */
using UnityEngine;
using System.Collections.Generic;
using Happy.Extensions;

namespace Crashers
{
	public class CarViewCountDownStrategy : ICarViewStrategy
	{
		/// <summary>
		/// Tags used to find the left and right burnout particle objects on the view.
		/// </summary>
		private	const	string	PFX_BURNOUT_L_TAG		=	"Burnout_L_1";
		private	const	string	PFX_BURNOUT_R_TAG		=	"Burnout_R_1";

		/// <summary>
		/// Animator parameter and state names used on View.CarPornAnimator.
		/// </summary>
		private const	string	LOOP_FORCE_FLOAT		=	"StartLoopForce";
		private const	string	START_LOOP_ANIM			= 	"StartLoop";

		// references
		private	ICarModel 				CarModel;
		private CarView					View;

		// runtime
		private	List<ParticleSystem>	BurnoutEffects;

		
		public CarViewCountDownStrategy( ICarModel carModel, CarView carView )
		{
			CarModel								=	carModel;	
			View 									= 	carView;
		}


		
		public CarStrategyId Id { get { return CarStrategyId.CountDown; } }
		
		public void Activate()
		{
			View.CarPornAnimator.Play(START_LOOP_ANIM);

			if( CarModel.Role == CarProvider.CarRole.Player )
			{
				SetupBurnoutParticles();
				View.PlayCountDownEngine();
			}	
		}

		public void Deactivate()
		{
			if( CarModel.Role == CarProvider.CarRole.Player )
			{
				DeactivateBurnoutEffects();	
				View.StopCountDownEngine();
			}
			
			View.FixWheelRotationBrokenByAnimations();
			

			// Update and Deactivate read CarModel, so neither may run again on this instance
			// afterwards.
			CarModel 					=	null;
		}


		public void CheckDistanceToEnemy( float distance )
		{
		}

		public void OnCollisionEnter(Collision collision)
		{
		}

		public void OnTriggerEnter( Collider collider )
		{
		}

		public void Update(float deltaTime)
		{
			// BurnoutEffects is only built for the player car, so this role check also keeps other
			// cars away from the unset list.
			if( CarModel.Role == CarProvider.CarRole.Player )
			{
				UpdateBurnoutEffect();
				View.AdjustCountDownEngineSounds( CarModel.EngineRPM );
			}
		}


		/// <summary>
		/// Both burnout objects are switched on and all their child particle systems are collected.
		/// The systems start playing at zero emission, so nothing shows until UpdateBurnoutEffect
		/// raises the rate.
		/// </summary>
		private void SetupBurnoutParticles()
		{
			GameObject burnoutLeft							=	View.GetParticleEffectContainingTag(PFX_BURNOUT_L_TAG);
			GameObject burnoutRight							=	View.GetParticleEffectContainingTag(PFX_BURNOUT_R_TAG);

			BurnoutEffects									=	new List<ParticleSystem>(); 
						
			burnoutLeft.SetActive(true);	AddChildParticleSystems(burnoutLeft);
			burnoutRight.SetActive(true);	AddChildParticleSystems(burnoutRight);

			foreach( ParticleSystem particle in BurnoutEffects )
			{
				particle.emissionRate = 0.0f;
				particle.Play();
			}
		}
		
		private void AddChildParticleSystems(GameObject parentBurnoutEffect)
		{
			foreach( ParticleSystem particleSystem in parentBurnoutEffect.GetComponentsInChildren<ParticleSystem>() )
				BurnoutEffects.Add(particleSystem);
		}

		private void UpdateBurnoutEffect()
		{
			for(int i = 0; i < BurnoutEffects.Count; ++i)
				BurnoutEffects[i].emissionRate			=	CarModel.CurrentWheelOverdriveMultiplicator.Remap(0.0f, 1.0f, 0.0f, 90.0f);

			View.CarPornAnimator.SetFloat(LOOP_FORCE_FLOAT, CarModel.CurrentWheelOverdriveMultiplicator);
		}

		private void DeactivateBurnoutEffects()
		{
			foreach( ParticleSystem particle in BurnoutEffects )
				particle.Stop();
		}
	}
}
