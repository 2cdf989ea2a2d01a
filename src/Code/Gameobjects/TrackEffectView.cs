/*
 * Drives speed-line particle effects on the follow camera from a car's active strategy, checked on
 * every Update. Each frame it compares the car model's strategy with the last one seen. On a
 * change it tears down the old strategy's effects, then sets up the new one. The CountDown
 * strategy fetches the three effects from the effect provider and attaches them to the follow
 * camera. Race starts the general speed lines and subscribes to gear-shift and impact-force bonus
 * messages, which fire the boost and power-up bursts. Leaving Race unsubscribes and returns all
 * three effects to the provider.
 */
using System;
using UnityEngine;
using Zenject;
using Happy.EffectSystem;
using Happy.Messages;
using Happy.Feedback_;

namespace Crashers
{
    public class TrackEffectView : ITrackEffectView
    {
		private ICarModel CarModel;
		private IEffectProvider EffectProvider;
		private ICameraManager CameraManager;

		private EffectSpeedLines EffectGeneralSpeed;
		private EffectSpeedLines EffectBoost;
		private EffectSpeedLines EffectPowerUp;

		private IHappyMessengerHub MessengerHub;
		private HappyMessageSubscriptionToken ActionMomentTimingSubscriptionToken;
		private HappyMessageSubscriptionToken PowerupHitToken;
		private CarStrategyId LastActiveStrategy;

		/// <summary>
		/// Builds views through the container, so the car model is passed in explicitly while the
		/// remaining constructor arguments are resolved from container bindings.
		/// </summary>
		public class Factory : IFactory<ICarModel, ITrackEffectView>
		{
			DiContainer Container;

			public Factory(DiContainer container)
			{
				this.Container = container;
			}

			public ITrackEffectView Create(ICarModel carModel)
			{
				return Container.Instantiate<TrackEffectView>(new object[] { carModel });
			}
		}

		public TrackEffectView(ICarModel carModel, IEffectProvider effectProvider, ICameraManager cameraManager, IHappyMessengerHub messengerHub)
		{
			CarModel = carModel;
			EffectProvider = effectProvider;
			CameraManager = cameraManager;
			this.MessengerHub = messengerHub;
		}

		/// <summary>
		/// A strategy switch is detected and set up first, so the switch takes effect before this
		/// frame's per-strategy update runs.
		/// </summary>
		public void Update(float deltaTime)
		{
			CheckForStrategyChange();
			UpdateActiveStrategy(deltaTime);
		}

		/// <summary>
		/// Clearing the recorded strategy to None makes the next Update treat the car's current
		/// strategy as new and activate it again, unless that strategy is None too.
		/// </summary>
		public void Reset()
		{
			DeactivateOldStrategy();
			LastActiveStrategy = CarStrategyId.None;
		}

		private void LoadRaceEffects()
		{
			Camera cam = CameraManager.GetCameraOfRole(CameraRole.FollowCamera);

			// Each effect is fetched only if it is missing. A second load keeps the existing
			// instance and logs a warning.
			if (EffectGeneralSpeed == null)
			{
				EffectGeneralSpeed = (EffectSpeedLines)EffectProvider.GetEffect(EffectId.PFXSpeedlines_GeneralSpeed);
				EffectGeneralSpeed.AttachToTargets(cam);
			}
			else
			{
				Feedback.Warning("TrackEffectView", "EffectGeneralSpeed already loaded");
			}

			if (EffectBoost == null)
			{
				EffectBoost = (EffectSpeedLines)EffectProvider.GetEffect(EffectId.PFXSpeedlines_Boost);
				EffectBoost.AttachToTargets(cam);
			}
			else
			{
				Feedback.Warning("TrackEffectView", "EffectBoost already loaded");
			}

			if (EffectPowerUp == null)
			{
				EffectPowerUp = (EffectSpeedLines)EffectProvider.GetEffect(EffectId.PFXSpeedlines_PowerUp);
				EffectPowerUp.AttachToTargets(cam);
			}
			else
			{
				Feedback.Warning("TrackEffectView", "EffectPowerUp already loaded");
			}
		}

		/// <summary>
		/// Relies on the CountDown strategy having loaded the effects already. MaxIntensity takes
		/// the car's static maximum impact force, while UpdateRaceEffects writes the current total
		/// into Intensity each frame.
		/// </summary>
		private void ActivateRaceEffects()
		{
			EffectGeneralSpeed.Play();
			EffectGeneralSpeed.MaxIntensity = CarModel.ImpactForceMaxStatic;
		}

		private void CheckForStrategyChange()
		{
			if (LastActiveStrategy != CarModel.ActiveStrategyId)
			{
				ChangeStrategyTo(CarModel.ActiveStrategyId);
			}
		}

		private void UpdateActiveStrategy(float deltaTime)
		{
			switch (CarModel.ActiveStrategyId)
			{
				case CarStrategyId.Race:
					UpdateRaceEffects(deltaTime);
					break;
			}
		}

		private void ChangeStrategyTo(CarStrategyId carStrategyId)
		{
			// Teardown runs before setup, and the new id is recorded last, so
			// DeactivateOldStrategy still sees the previous strategy.
			DeactivateOldStrategy();
			ActivateNewStrategy(carStrategyId);
			LastActiveStrategy = carStrategyId;
		}

		private void ActivateNewStrategy(CarStrategyId carStrategyId)
		{
			switch (carStrategyId)
			{
				case CarStrategyId.Race:
					ActivateRaceEffects();
					// The tokens are kept so that DeactivateRaceEffects can unsubscribe exactly
					// these handlers when Race ends.
					ActionMomentTimingSubscriptionToken = MessengerHub.Subscribe<GearShiftMessageChangedGear>(TriggerBoostEffects);
					PowerupHitToken = MessengerHub.Subscribe<ImpactForceBonusMessage>(TriggerPowerUpEffect);
					break;
				case CarStrategyId.CountDown:
					LoadRaceEffects();
					break;
			}
		}

		/// <summary>
		/// Only Race has teardown here. Leaving CountDown or any other strategy releases nothing.
		/// </summary>
		private void DeactivateOldStrategy()
		{
			switch (LastActiveStrategy)
			{
				case CarStrategyId.Race:
					DeactivateRaceEffects();
					break;
			}
		}

		private void UpdateRaceEffects(float deltaTime)
		{
			EffectGeneralSpeed.Intensity = CarModel.ImpactForceTotal;
		}

		private void DeactivateRaceEffects()
		{
			MessengerHub.Unsubscribe<GearShiftMessageChangedGear>(ActionMomentTimingSubscriptionToken);
			MessengerHub.Unsubscribe<ImpactForceBonusMessage>(PowerupHitToken);

			EffectProvider.ReleaseEffect(EffectGeneralSpeed);
			EffectGeneralSpeed = null;

			EffectProvider.ReleaseEffect(EffectBoost);
			EffectBoost = null;

			EffectProvider.ReleaseEffect(EffectPowerUp);
			EffectPowerUp = null;
		}

		private void TriggerBoostEffects(GearShiftMessageChangedGear timingMessage)
		{
			// The boost plays only for the player's car, and only for shift timings other than
			// Early and Late.
			if (timingMessage.Timing != GearShiftTiming.Early && timingMessage.Timing != GearShiftTiming.Late && CarModel.Role == CarProvider.CarRole.Player)
			{
				EffectBoost.Play();
			}
		}

		private void TriggerPowerUpEffect(ImpactForceBonusMessage powerUpMessage)
		{
			// Impact-force bonuses from any source other than Powerup are ignored.
			if (powerUpMessage.Source == ImpactForceSource.Powerup)
			{
				EffectPowerUp.Play();
			}
		}
	}
}
