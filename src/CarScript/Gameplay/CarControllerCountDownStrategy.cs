/*
 * Controller strategy for the countdown phase. Activation removes a speed override effect from the
 * model and enables the wheels; Update and Deactivate do nothing.
 */
using System.Linq;
using Happy.Feedback_;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System;
namespace Crashers
{
    public class CarControllerCountDownStrategy : ICarControllerStrategy
    {
        string LOG_TAG = "CarControllerCountDownStrategy";

        ICarModel_Writeable Model;

        public CarControllerCountDownStrategy(ICarModel_Writeable carModel)
        {
            Model = carModel;
        }

        public CarStrategyId Id
        {
            get { return CarStrategyId.CountDown; }
        }

        public void Activate()
        {
            RemoveSpeedOverrideEffect();
            Model.WheelsEnabled = true;
        }

        /// <summary>
        /// With zero matching effects, nothing is removed; with one, it is removed. With more than
        /// one, an error is logged and InvalidOperationException is thrown before any removal, so
        /// Activate stops before enabling the wheels.
        /// </summary>
        protected void RemoveSpeedOverrideEffect()
        {
            List<IStatusEffect> speedOverrideEffects = GetCurrentSpeedOverrideEffects();

            if (speedOverrideEffects.Count > 1)
            {
                HandleSpeedOverrideEffectCountError(1, speedOverrideEffects.Count);
            }
            else if (speedOverrideEffects.Count == 1)
            {
                Model.RemoveEffect(speedOverrideEffects[0]);
            }
        }

        /// <summary>
        /// Filters the model's active effects by type into a new list.
        /// </summary>
        List<IStatusEffect> GetCurrentSpeedOverrideEffects()
        {
            return Model.GetActiveEffects().Where(effect => effect.Type == StatusEffectType.SpeedOverrideEffect).ToList();
        }

        private void HandleSpeedOverrideEffectCountError(int expected, int found)
        {
            Feedback.Error(LOG_TAG, string.Format("Expected exactly {0} SpeedOverrideEffect on CarModel, but found {1} in {2}", expected, found, Id));
            throw new InvalidOperationException();
        }


        public void Update(float deltaTime)
        {
        }

        public void Deactivate()
        {
        }
    }
}
