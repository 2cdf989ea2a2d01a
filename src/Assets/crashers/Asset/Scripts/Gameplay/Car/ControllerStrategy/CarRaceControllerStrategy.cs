/*
 * Drives a car during a race. Activate caches the impact force calculator, builds a mover through
 * the factory, enables the wheels and measures the track length, and for the player it subscribes
 * to interactable hits. Update moves the car every frame. For the player only, Update also ticks
 * active power-ups, adds time-based impact force, recomputes the speed impact force from track
 * progress and decays the wheel overdrive multiplier. Deactivate clears the cached calculator and
 * mover and drops the subscription, so Activate must run before Update, and again after any
 * Deactivate.
 */
using System.Xml.Schema;
using Happy.Messages;
using Zenject;
using UnityEngine;
using Crashers.PowerUps;
using Happy.Feedback_;
using Happy.Timing;
using Happy.Extensions;
using Happy.Balancing;

namespace Crashers
{
    public class CarRaceControllerStrategy : ICarControllerStrategy
    {
        private const string LOG_TAG = "CarRaceControllerStrategy";

        private ICarModel_Writeable CarModel;
        private ICarRaceMover CarMover;
        private ICarRaceMoverFactory CarRaceMoverFactory;
        private IHappyMessengerHub MessageHub;

        private ImpactForceCalculator ImpactForceCalculator;
        private float TrackLength;
        private HappyMessageSubscriptionToken InteractableHitSubscription;

        public CarRaceControllerStrategy(ICarModel_Writeable model, ICarRaceMoverFactory carRaceMoverFactory, IHappyMessengerHub messageHub)
        {

            CarModel = model;
            CarRaceMoverFactory = carRaceMoverFactory;
            MessageHub = messageHub;

        }

        public CarStrategyId Id { get { return CarStrategyId.Race; } }

        public void Activate()
        {
            ImpactForceCalculator = CarModel.Config.Stats.ImpactForceCalculator;
            CarMover = CarRaceMoverFactory.Create(CarModel);

            if (CarModel.Role == CarProvider.CarRole.Player)
            {
                // The token is kept so that Deactivate can unsubscribe with the same role check;
                // non-player cars never subscribe.
                InteractableHitSubscription = MessageHub.Subscribe<InteractableHitMessage>(TriggerPowerUp);
            }

            CarModel.WheelsEnabled = true;

            // This is the z distance from start to crash point. For example, a start at 0 and a
            // crash point at 500 gives 500. It is the upper end of the progress range in
            // IncreaseImpactForceByAcceleration.
            TrackLength = (CarModel.TrackCrashPoint - CarModel.StartPosition).z;
        }

        private void TriggerPowerUp(InteractableHitMessage msg)
        {
            // Only real power-ups are added. The EmptyPowerup type and hits timed as Missed are
            // ignored, and the enum name is used as the power-up id.
            if (msg.InteractableType.IsPowerup() && msg.InteractableType != InteractableType.EmptyPowerup && msg.HitTiming != InteractableHitTiming.Missed)
            {
                Feedback.Log(LOG_TAG, "Using PowerUp: " + Id);

                string powerupId = msg.InteractableType.ToString();
                CarModel.AddActivePowerUp(powerupId);
            }
        }

        private void RemovePowerupFromActiveList(IPowerUp powerup)
        {
            CarModel.RemoveActivePowerUp(powerup);
        }

        public void Update(float deltaTime)
        {
            CarMover.Move(deltaTime);

            if (CarModel.Role == CarProvider.CarRole.Player)
            {
                UpdateActivePowerups(deltaTime);
                UpdateAdditionalImpactForcePerSecond(deltaTime);
                IncreaseImpactForceByAcceleration(deltaTime);

                if (CarModel.CurrentWheelOverdriveMultiplicator > 0)
                {
                    // The multiplier decays by 0.2 per second and is clamped at zero. For example,
                    // 1.0 reaches 0 after five seconds of frames.
                    CarModel.CurrentWheelOverdriveMultiplicator = Mathf.Max(0, CarModel.CurrentWheelOverdriveMultiplicator - deltaTime * 0.2f);
                }
            }
        }

        private void UpdateActivePowerups(float deltaTime)
        {
            for (int i = 0; i < CarModel.ActivePowerUps.Count; i++)
            {
                IPowerUp powerUpInstance = CarModel.ActivePowerUps[i];
                powerUpInstance.Update(CarModel.Config.Stats, deltaTime);
            }
        }

        private void UpdateAdditionalImpactForcePerSecond(float deltaTime)
        {
            float calculatedForceOverTime = ImpactForceCalculator.CalculateAdditionalImpactForceOverTime(CarModel.Config.Stats, deltaTime);
            CarModel.IncreaseImpactForce(calculatedForceOverTime);
        }

        private void IncreaseImpactForceByAcceleration(float deltaTime)
        {
            var currentPosition = CarModel.Position.z;
            // The car's z is remapped from 0..TrackLength onto 0..1, and Abs keeps the value
            // positive when the track runs toward negative z. The calculator receives the
            // remaining fraction, so at the halfway point it gets 0.5.
            var progress = Mathf.Abs(currentPosition.Remap(0, TrackLength, 0, 1));
            var newImpactForceSpeed = ImpactForceCalculator.CalculateSpeedImpactForce(1 - progress);

            // The result is written into the shared config stats, so every reader of Stats sees
            // the new speed force.
            CarModel.Config.Stats.ImpactForceSpeed = newImpactForceSpeed;
        }

        public void Deactivate()
        {
            ImpactForceCalculator = null;
            CarMover = null;

            if (CarModel.Role == CarProvider.CarRole.Player)
            {
                MessageHub.Unsubscribe<InteractableHitMessage>(InteractableHitSubscription);
            }
        }

    }
}
