/*
 * Holds a power-up's identity data and the template status effects it applies to a car.
 * ActivatePowerUp adds a clone of each template to the car's stats and tracks the clones. As each
 * clone expires it is untracked, and the power-up raises OnPowerupExpired when none remain or when
 * Update finds the stats hold no effects. Disposal and finalization raise the same event.
 * Subclasses override CreateView to supply their own view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Foundation;

using Happy.Messages;
using Crashers;

namespace Crashers.PowerUps
{
    public abstract class PowerUpBase : IDisposable, IPowerUp
    {
        private const string LOG_TAG = "PowerUpBase";

        private List<PowerUpStatusEffect> ActiveEffects = new List<PowerUpStatusEffect>();

        protected IAudioController AudioController;

        /// <summary>
        /// Starts with an empty handler so that it can be raised without a null check.
        /// </summary>
        public event Action<IPowerUp> OnPowerupExpired = delegate (IPowerUp expiredPowerup) { };

        public string Id { get; private set; }
        public int Slot { get; private set; }
        public Price Cost { get; private set; }
        public List<PowerUpStatusEffect> PowerUpEffects { get; private set; }

        public PowerUpBase(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController)
        {
            Id = powerUpInfo.Id.ToString();
            Slot = powerUpInfo.Slot;
            Cost = powerUpInfo.Cost;
            PowerUpEffects = powerUpEffects;
            AudioController = audioController;
        }

        ~PowerUpBase()
        {
            Cleanup();
        }

        public virtual void Dispose()
        {
            Cleanup();
            // Dispose has already run Cleanup, so the finalizer is suppressed and does not raise
            // the event a second time.
            GC.SuppressFinalize(this);
        }

        private void Cleanup()
        {
            OnPowerupExpired(this);
        }

        public virtual void ActivatePowerUp(CarStats stats)
        {
            foreach (var effect in PowerUpEffects)
            {
                // Only the clone is subscribed and added to stats, and the templates in
                // PowerUpEffects are never handed over; calling this again adds another set of
                // clones.
                var newEffect = effect.Clone();
                newEffect.OnEffectExpired += PowerupEffectExpired;
                ActiveEffects.Add(newEffect);
                stats.AddEffect(newEffect);
            }
        }

        private void PowerupEffectExpired(PowerUpStatusEffect effect)
        {
            effect.OnEffectExpired -= PowerupEffectExpired;

            ActiveEffects.Remove(effect);
            // With three clones, the third expiry empties the list and triggers deactivation.
            if (ActiveEffects.Count == 0)
            {
                DeactivatePowerup();
            }
        }

        public void Update(CarStats stats, float deltaTime)
        {
            // This checks every effect on the stats, not just this power-up's clones, and raises
            // expiry on any call that finds none.
            if (stats.GetActiveEffects() == null || stats.GetActiveEffects().Count == 0)
            {
                DeactivatePowerup();
            }
        }

        protected virtual void DeactivatePowerup()
        {
            OnPowerupExpired(this);
        }

        public PowerUpInfo GetInfo()
        {
            var info = new PowerUpInfo();
            info.Id = Id;
            info.Slot = Slot;
            info.Cost = Cost;
            return info;
        }

        public virtual IPowerupView CreateView()
        {
            return new PowerupView(Id, AudioController, false, false, false);
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
