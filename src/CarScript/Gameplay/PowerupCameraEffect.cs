/*
 * Pulses two values of a CombinedImageEffects component whenever a positive
 * ImpactForceBonusMessage arrives. Init subscribes and records the current maxVelocity and
 * velocityScale as the baseline. Each hit cancels any running pulse and starts a coroutine. The
 * coroutine moves both values from the baseline toward their targets along EffectCurve over
 * EffectTime, then restores the baseline.
 */
using System;
using System.Collections;
using Happy.Messages;
using UnityEngine;
using Zenject;
using Happy.Extensions;

namespace Crashers
{
    public class PowerupCameraEffect : MonoBehaviour
    {
        [Inject] IHappyMessengerHub MessengerHub;
        [Inject] ITimeProvider TimeProvider;

        public CombinedImageEffects ImageEFfects;

        public float MaxVelocityTarget;
        public float EffectTime;
        public AnimationCurve EffectCurve;
        public float VelocityScaleTarget;

        HappyMessageSubscriptionToken PowerupHitToken;

        /// <summary>
        /// Baseline captured once at Init; every cleanup restores these.
        /// </summary>
        float MaxVelocityStart;
        float VelocityScaleStart;

        [PostInject]
        public void Init()
        {
            PowerupHitToken = MessengerHub.Subscribe<ImpactForceBonusMessage>(PlayPowerupCameraEffect);

            SaveImageEffectsValues();
        }

        /// <summary>
        /// Zero or negative bonuses are ignored. Coroutines are stopped first so back-to-back hits
        /// restart the pulse instead of running two.
        /// </summary>
        void PlayPowerupCameraEffect(ImpactForceBonusMessage message)
        {
            if (message.Amount > 0)
            {
                StopAllCoroutines();
                StartCoroutine(Co_PlayPowerupEffect());
            }
        }

        void SaveImageEffectsValues()
        {
            MaxVelocityStart = ImageEFfects.maxVelocity;
            VelocityScaleStart = ImageEFfects.velocityScale;
        }

        IEnumerator Co_PlayPowerupEffect()
        {
            // Restores the baseline before starting, which undoes a pulse that was cut off midway.
            CleanupEffect();

            float effectRunningTime = 0;

            // Time advances by TimeProvider.DeltaTime each frame, and the loop ends on the first
            // frame past EffectTime.
            while (effectRunningTime <= EffectTime)
            {
                effectRunningTime += TimeProvider.DeltaTime;
                UpdateImageEffectValues(effectRunningTime);

                yield return new WaitForEndOfFrame();
            }

            CleanupEffect();
        }

        void CleanupEffect()
        {
            ImageEFfects.maxVelocity = MaxVelocityStart;
            ImageEFfects.velocityScale = VelocityScaleStart;
        }

        void UpdateImageEffectValues(float time)
        {
            // Maps running time into 0..1 over EffectTime; for example, 0.25 s of 0.5 s gives 0.5,
            // whose curve value drives both fields.
            var effectT = time.Remap(0, EffectTime, 0, 1);
            var curveValue = EffectCurve.Evaluate(effectT);
            UpdateMaxVelocity(curveValue);
            UpdateScale(curveValue);
        }

        void UpdateScale(float curveValue)
        {
            // Linear blend by the curve value: start 10, target 30 and a curve value of 0.5 give
            // 20. Curve values above 1 overshoot the target.
            float velocityScaleDelta = VelocityScaleTarget - VelocityScaleStart;
            float updatedScale = VelocityScaleStart + velocityScaleDelta * curveValue;
            ImageEFfects.velocityScale = updatedScale;
        }

        void UpdateMaxVelocity(float curveValue)
        {
            var maxVelocityDelta = MaxVelocityTarget - MaxVelocityStart;
            float updatedMaxVelocity = MaxVelocityStart + maxVelocityDelta * curveValue;
            ImageEFfects.maxVelocity = updatedMaxVelocity;
        }

        /// <summary>
        /// Unsubscribes so the hub no longer calls into a destroyed component.
        /// </summary>
        public void OnDestroy()
        {
            MessengerHub.Unsubscribe<ImpactForceBonusMessage>(PowerupHitToken);
            StopAllCoroutines();
        }
    }
}
