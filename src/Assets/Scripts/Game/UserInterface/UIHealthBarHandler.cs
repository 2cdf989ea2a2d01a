/*
 * Drives a health bar display. Current health is sorted into Damaged, Normal or Overdrive by two
 * integer thresholds, and each state picks one of three bar elements and an animator trigger.
 * Setup must run first, because it sets the limits and thresholds that every later call reads.
 * UpdateHealthBar applies a value at once, while StartFillAnimation and ShowDamage run coroutines
 * wrapped as tasks that step health one unit per wait and call OnAnimationFinished when done. Each
 * displayed step calls SetCurrentHealth before the label and fill, so the active element already
 * matches the new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Extensions;
using Happy.UI;
using UnityEngine;

namespace Crashers
{
    public class UIHealthBarHandler : MonoBehaviour
    {
        // Health bar size in UI that is 100%
        // This value also can be seen in HealthBar UI
        private const int BAR_LENGTH = 160;
        private const float HEALTH_COUNT_OFFSET = 1;

        public TriggerableSound LoseHealthSound;
        public TriggerableSound GainHealthStartSound;
        public TriggerableSound GainHealthEndSound;
        
        public HappyText TxtHealthLabel;
        public List<HealthBarElement> HealthBars;

        public Animator HealthBarAnimator;
        public ParticleSystem DamageParticle;

        private float DamageEffectStartHP;
        private float DamageEffectEndHP;
        private float DamageEffectCurrentHP;

        /// <summary>
        ///     How much health user has at the point.
        /// </summary>
        private float CurrentHealth;

        /// <summary>
        ///     Health limit that is bar is currently representing
        /// </summary>
        private float PresentedFullHealth;

        /// <summary>
        ///     Health at which the overcharged bar is full.
        /// </summary>
        private float OverdiveHealth;

        /// <summary>
        /// End value the running count coroutine steps toward, one unit per step.
        /// </summary>
        private float TargetHealth;

        /// <summary>
        /// Health strictly below this is Damaged. Setup truncates it from a float, so 24.9 becomes
        /// 24.
        /// </summary>
        private int StateThresholdDamaged;
        /// <summary>
        /// Health strictly above this is Overdrive. Setup copies it from full health, so health
        /// exactly at full stays Normal.
        /// </summary>
        private int StateThresholdOverdrive;

        /// <summary>
        /// Starts as a no-op delegate, so the task continuations can invoke it without a null
        /// check.
        /// </summary>
        public System.Action OnAnimationFinished = () => { return; };

        public float WaitTimeBetweenCounts = 0.5f;
        public int WaitTimeBeforeDamageEffect = 5;
        /// <summary>
        /// Scales only the fill animation's delay. The damage animation uses WaitTimeBetweenCounts
        /// unscaled.
        /// </summary>
        private float WaitTimeBetweenCountsModifier = 1;

        /// <summary>
        /// Defaults to Normal, the enum's first value. The first SetCurrentHealth therefore fires a
        /// trigger only if health starts outside the Normal range.
        /// </summary>
        private HealthBarState CurrentState;

        public bool Lock;
        public bool IsCurrentlyAnimating
        {
            get
            {
                // Null until the first animation starts, and true only while that coroutine task
                // runs.
                if (AnimationTask != null)
                {
                    if (AnimationTask.IsRunning)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        public bool IsInOverdrive
        {
            get { return CurrentState == HealthBarState.Overdrive; }
        }

        /// <summary>
        /// Actucally full health considering over dive status
        /// In overdrive, full health has to considered as bar starts from empty
        /// </summary>
        public float ActualFullHealth
        {
            get
            {
                // In overdrive the bar covers only the span above full health. For example, with
                // full 100 and overdrive 150 the range is 50.
                float fullHealth = IsInOverdrive == false ? PresentedFullHealth : OverdiveHealth - PresentedFullHealth;
                return fullHealth;
            }
        }

        /// <summary>
        /// Actucally status of current health considering over dive status
        /// In overdrive, current health canot be calculated directly.
        /// </summary>
        public float FillCurrentHealth
        {
            get
            {
                // Matches ActualFullHealth. For example, 120 in overdrive gives 20, which fills 20
                // of 50.
                float fillCurrentHealth = IsInOverdrive == false ? CurrentHealth : CurrentHealth - PresentedFullHealth;
                return fillCurrentHealth;
            }
        }

        public HealthBarElement ActiveBarElement
        {
            get
            {
                // HealthBars must hold the Damaged, Normal and Overdrive elements at indices 0, 1
                // and 2. A shorter list throws once a missing state is reached.
                switch (CurrentState)
                {
                    case HealthBarState.Damaged:  return HealthBars[0];
                    case HealthBarState.Normal:   return HealthBars[1];
                    case HealthBarState.Overdrive: return HealthBars[2];
                    default: throw new Exception("Unhandled HealthBarState: " + CurrentState);
                }
            }
        }

        private Task AnimationTask;

        public void Setup(float currentHealth, float fullHealth, float damageThreshold, float overdriveHealth)
        {
            CurrentHealth = currentHealth;
            PresentedFullHealth = fullHealth;
            OverdiveHealth = overdriveHealth;

            StateThresholdDamaged = (int)damageThreshold;
            StateThresholdOverdrive = (int)fullHealth;

            // Passing false stops the damage particle, if one is assigned.
            SetDamageParticleActivation(false);

            // Runs the state check so the animator and active element match the starting health
            // before the fill is drawn.
            SetCurrentHealth(CurrentHealth);
            SetHealthLabel(CurrentHealth, PresentedFullHealth);
            SetFill(FillCurrentHealth, ActualFullHealth);
        }

        /// <summary>
        /// Updates the health bar
        /// </summary>
        /// <remarks>
        /// Use it only if animation is not needed.
        /// </remarks>
        /// <param name="currentHealth">The new state of the current health</param>
        public void UpdateHealthBar(float currentHealth)
        {
            // Calls made during an animation are dropped rather than queued, so they cannot
            // interleave with the counting coroutine.
            if (IsCurrentlyAnimating)
            {
                return;
            }

            SetCurrentHealth(currentHealth); SetHealthLabel(CurrentHealth, PresentedFullHealth);
            SetFill(FillCurrentHealth, ActualFullHealth);
        }

        /// <summary>
        /// Starts fill animation
        /// </summary>
        /// <remarks>
        /// Remember to subscribe OnAnimationFinished if action is needed when it finished
        /// </remarks>
        public void StartFillAnimation(float currentHealth, float targetCurrentHealth, float targetFullHealth, float speedModifier = 1)
        {
            CurrentHealth = currentHealth;
            TargetHealth = targetCurrentHealth;
            WaitTimeBetweenCountsModifier = speedModifier;
            // The continuation runs OnAnimationFinished after the coroutine ends.
            AnimationTask = Task.StartCoroutineAsTask(Co_HealthCountAnimation()).ContinueWith(x => { OnAnimationFinished(); });
        }

        private IEnumerator Co_HealthCountAnimation()
        {
            SetRegainHealthEffects(true);
            // Counts up one unit per step and can pass a fractional target. For example, 10 toward
            // 12.5 gives 11, 12, 13. If health already meets the target, the sounds start and stop
            // with no steps.
            while (CurrentHealth < TargetHealth)
            {
                SetCurrentHealth(CurrentHealth + 1);
                SetHealthLabel(CurrentHealth, PresentedFullHealth);
                SetFill(FillCurrentHealth, ActualFullHealth);

                // Delay per point is base wait times the speed modifier, for example 0.5 × 2 = 1
                // second.
                yield return new WaitForSeconds(WaitTimeBetweenCounts * WaitTimeBetweenCountsModifier);
            }
            SetRegainHealthEffects(false);
        }

        /// <summary>
        /// On start it plays the start sound. On end it stops that sound and plays the end sound.
        /// Each sound is optional.
        /// </summary>
        private void SetRegainHealthEffects(bool activation)
        {
            if (activation)
            {
                if (GainHealthStartSound != null)
                {
                    GainHealthStartSound.PlaySound();
                }
            }
            else
            {
                if (GainHealthStartSound != null)
                {
                    GainHealthStartSound.StopSound();
                }

                if (GainHealthEndSound != null)
                {
                    GainHealthEndSound.PlaySound();
                }
            }
        }

        public void ShowDamage(float startHealth, float endHealth)
        {
            CurrentHealth = startHealth;
            TargetHealth = endHealth;

            // Places the particle at the fill position of the starting health before counting
            // begins.
            AdjustDamageEffectToFillStatus(FillCurrentHealth, ActualFullHealth);

            AnimationTask = Task.StartCoroutineAsTask(Co_DamageCountAnimations()).ContinueWith(x => { OnAnimationFinished(); });
        }

        public void ShowDamageAndDoAction(float startHealth, float endHealth, Action<Task> action)
        {
            CurrentHealth = startHealth;
            TargetHealth = endHealth;

            AdjustDamageEffectToFillStatus(FillCurrentHealth, ActualFullHealth);

            // The caller's action is chained after the OnAnimationFinished continuation and
            // receives that task.
            AnimationTask = Task.StartCoroutineAsTask(Co_DamageCountAnimations())
                                .ContinueWith(x => { OnAnimationFinished(); })
                                .ContinueWith(action);
        }

        private void AdjustDamageEffectToFillStatus(float currentHealth, float currentFullHealth)
        {
            if (DamageParticle == null)
            {
                return;
            }

            float fillAmount = GetFillAmount(currentHealth, currentFullHealth);

            // The local x position is the fill fraction times BAR_LENGTH. For example, 0.5 gives
            // 80.
            DamageParticle.gameObject.transform.SetLocalX(fillAmount * BAR_LENGTH);
        }

        private void SetDamageParticleActivation(bool newState)
        {
            if (DamageParticle == null)
            {
                return;
            }

            if (newState == true)
            {
                return;
            }

            DamageParticle.Stop();
        }

        private IEnumerator Co_DamageCountAnimations()
        {
            SetDamageParticleActivation(true);
            // Fixed one-second pause before counting down, unaffected by the speed modifier.
            yield return new WaitForSeconds(1);
            // Counts down one unit per step. For example, 10 toward 7.5 gives 9, 8, 7.
            while (CurrentHealth > TargetHealth)
            {

                SetCurrentHealth(CurrentHealth - 1);
                SetHealthLabel(CurrentHealth, PresentedFullHealth);
                SetFill(FillCurrentHealth, ActualFullHealth);
                // Moves the particle with the fill edge on each step.
                AdjustDamageEffectToFillStatus(FillCurrentHealth, ActualFullHealth);

                yield return new WaitForSeconds(WaitTimeBetweenCounts);
            }
            SetDamageParticleActivation(false);
        }

        /// <summary>
        /// Stores the value, reclassifies the state with strict comparisons, and fires the animator
        /// only on a change. It returns whether the state changed.
        /// </summary>
        private bool SetCurrentHealth(float currentHealth)
        {
            CurrentHealth = currentHealth;

            HealthBarState previousState = CurrentState;
            if (CurrentHealth < StateThresholdDamaged)
            {
                CurrentState = HealthBarState.Damaged;
            }
            else if (CurrentHealth > StateThresholdOverdrive)
            {
                CurrentState = HealthBarState.Overdrive;
            }
            else
            {
                CurrentState = HealthBarState.Normal;
            }

            if (CurrentState != previousState)
            {
                HandleCurrentStateChanged(previousState, CurrentState);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Invoked when the current state of the healt bar changed from one state to another
        /// For instance, from overdrive to normal
        /// </summary>
        /// <param name="oldState">Old state</param>
        /// <param name="newState">New state</param>
        private void HandleCurrentStateChanged(HealthBarState oldState, HealthBarState newState)
        {
            // Stays empty only for a value outside the three enum states.
            string triggerName = string.Empty;
            switch (newState)
            {
                case HealthBarState.Damaged:  triggerName = "Damaged"; break;
                case HealthBarState.Normal:   triggerName = "Normal"; break;
                case HealthBarState.Overdrive: triggerName = "Overcharged"; break;
            }

            // Clears every trigger first so one left pending from an earlier change cannot fire
            // after the new one.
            ResetTriggers();
            HealthBarAnimator.SetTrigger(triggerName);
        }

        private void ResetTriggers()
        {
            HealthBarAnimator.ResetTrigger("Damaged");
            HealthBarAnimator.ResetTrigger("Normal");
            HealthBarAnimator.ResetTrigger("Overcharged");
        }

        private void SetHealthLabel(float currentHealth, float presentedHealth)
        {
            // Uses default float formatting, for example "75/100".
            string health = currentHealth + "/" + presentedHealth;

            if (TxtHealthLabel != null)
            {
                TxtHealthLabel.text = health;
            }
        }

        private float GetFillAmount(float currentHealth, float maxHealth)
        {
            // Remap receives 0..maxHealth as the source range and 0..1 as the target range.
            return currentHealth.Remap(0, maxHealth, 0, 1);
        }

        private void SetFill(float currentHealth, float currentFullHealth)
        {
            // Read after SetCurrentHealth so the element matches the state just set. Other
            // elements are not hidden here.
            HealthBarElement barElement = ActiveBarElement;
            float fillAmount = GetFillAmount(currentHealth, currentFullHealth);

            barElement.ShowAndFill(fillAmount);
        }

        /// <summary>
        /// Normal is listed first, so it is the default value of an unset field.
        /// </summary>
        public enum HealthBarState
        {
            Normal,
            Damaged,
            Overdrive
        }

        /// <summary>
        /// Serializable so Unity can show and edit the HealthBars list in the inspector.
        /// </summary>
        [Serializable]
        public class HealthBarElement
        {
            public HappyImage Background;
            public HappyImage Fill;

            /// <summary>
            /// Background is optional, but Fill must be assigned.
            /// </summary>
            public void ShowAndFill(float fillAmount)
            {
                if (Background != null)
                {
                    Background.gameObject.SetActive(true);
                }
                Fill.gameObject.SetActive(true);
                Fill.fillAmount = fillAmount;
            }

            public void Hide()
            {
                if (Background != null)
                {
                    Background.gameObject.SetActive(false);
                }
                Fill.gameObject.SetActive(false);
            }
        }
    }
}
