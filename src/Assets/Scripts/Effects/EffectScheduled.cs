/*
 * Runs an effect through a timeline of delay, life (or endless looping) and after-life stages on a
 * coroutine that steps every UpdateIntervalSeconds. Play starts a new tick coroutine, and a
 * counter makes any earlier coroutine stop at its next check. Each step classifies
 * CurrentLifeSeconds into a LifeStage and passes it to the virtual Tick, where subclasses do their
 * work. When the schedule reaches Died, or the effect stops being active, the loop ends; if
 * WillAutoRelease is set, the latest run then releases the effect.
 */
using Foundation;
using System.Collections;
using UnityEngine;

namespace Happy.EffectSystem
{
    public class EffectScheduled : Effect
    {
        /// <summary>
        /// Stages are tested in declaration order. Died is what remains once the time passes every
        /// window.
        /// </summary>
        protected enum LifeStage
        {
            BeforeLife,
            LifeOrLooping,
            AfterLife,
            Died,
        }

        /// <summary>
        /// Lower bound applied to UpdateIntervalSeconds by CleanUpLifeTime, which keeps the tick
        /// loop from stepping by zero or a negative amount.
        /// </summary>
        private const float UpdateIntervalSecondsMin = 0.01666f;
        [EffectPropertyVisibleInEditor]
        public float UpdateIntervalSeconds;
        [SerializeField]
        private bool _isLooped = false;

        protected float AfterLifeTimeSeconds = 0f;
        [EffectPropertyVisibleInEditor("Duration")]
        public virtual float TotalLifeSeconds { get; set; }

        [EffectPropertyVisibleInEditor("Effect is looping")]
        public virtual bool IsLooped { get; set; }

        [EffectPropertyVisibleInEditor("Delay on Start")]
        public virtual float BeforeLifeTimeSeconds { get; set; }
        public float CurrentLifeSeconds { get; private set; }

        /// <summary>
        /// Bumped on each Co_Tick start. An older coroutine sees a different value, exits its loop
        /// and skips auto-release.
        /// </summary>
        private int TickInstanceID = 0;

        virtual protected void Tick(LifeStage lifeStage)
        {

        }

        /// <summary>
        /// The tick coroutine starts only if the GameObject is active and the effect is unreleased,
        /// playing and enabled.
        /// </summary>
        public override void Play()
        {
            base.Play();
            ResetLivedSeconds();

            if (CanBeginTick())
            {
                TaskManager.StartRoutine(Co_Tick());
            }
        }

        private IEnumerator Co_Tick()
        {
            ResetLivedSeconds();
            CleanUpLifeTime();

            TickInstanceID++;
            int currentTickInstanceID = TickInstanceID;

            LifeStage lifeStage = LifeStage.BeforeLife;
            // The loop also ends as soon as the effect is released, stopped or disabled, so
            // Tick(Died) is not guaranteed to run.
            while (lifeStage != LifeStage.Died && IsEffectActive() && TickInstanceID == currentTickInstanceID)
            {
                if(IsReleased)
                {
                    Feedback_.Feedback.Warning(nameof(EffectScheduled), "Effect is released but still is updating timer: " + this);
                    break;
                }

                // Example with delay 1, duration 2 and after-life 0.5: t=0..1 gives BeforeLife
                // (t=1 included, since it is tested first), up to 3 gives LifeOrLooping, up to 3.5
                // gives AfterLife, and after that Died.
                lifeStage = LifeStage.Died;

                if (IsWithhinTimeFrameBeforeLife())
                {
                    lifeStage = LifeStage.BeforeLife;
                }
                else if (IsWithhinTimeFrameLifeOrLooping())
                {
                    lifeStage = LifeStage.LifeOrLooping;
                }
                else if (IsWithhinTimeFrameAfterLife())
                {
                    lifeStage = LifeStage.AfterLife;
                }

                // Tick receives Died once, on the final pass, and the loop condition ends the run
                // after the wait.
                Tick(lifeStage);

                // Time moves by the configured interval rather than by the real time elapsed, so
                // the schedule counts steps.
                CurrentLifeSeconds += UpdateIntervalSeconds;
                CleanUpLifeTime();

                yield return new WaitForSeconds(UpdateIntervalSeconds);
            }

            // Only the run that is still current may release, so restarting Play does not release
            // the effect through an old coroutine.
            if (WillAutoRelease && TickInstanceID == currentTickInstanceID)
            {
                Debug.Log(this + " got auto-released!");
                Release();
            }
        }

        private bool IsWithhinTimeFrameBeforeLife()
        {
            return CurrentLifeSeconds >= 0f && CurrentLifeSeconds <= BeforeLifeTimeSeconds;
        }

        private bool IsWithhinTimeFrameLifeOrLooping()
        {
            // IsLooped makes this window true for every time after the delay, so a looped effect
            // never reaches AfterLife or Died.
            return IsLooped || (CurrentLifeSeconds <= TotalLifeSeconds + BeforeLifeTimeSeconds && CurrentLifeSeconds >= BeforeLifeTimeSeconds);
        }

        private bool IsWithhinTimeFrameAfterLife()
        {
            return CurrentLifeSeconds >= TotalLifeSeconds + BeforeLifeTimeSeconds && CurrentLifeSeconds <= (TotalLifeSeconds + BeforeLifeTimeSeconds) + AfterLifeTimeSeconds;
        }

        private bool IsEffectActive()
        {
            return IsReleased == false && IsPlaying && enabled;
        }

        private bool CanBeginTick()
        {
            return gameObject.activeSelf && IsEffectActive();
        }

        /// <summary>
        /// Clamps every duration to zero or more and the interval to the minimum; this runs before
        /// the first wait and after each step.
        /// </summary>
        private void CleanUpLifeTime()
        {
            CurrentLifeSeconds = Mathf.Max(0f, CurrentLifeSeconds);
            TotalLifeSeconds = Mathf.Max(0f, TotalLifeSeconds);
            BeforeLifeTimeSeconds = Mathf.Max(0f, BeforeLifeTimeSeconds);
            AfterLifeTimeSeconds = Mathf.Max(0f, AfterLifeTimeSeconds);

            UpdateIntervalSeconds = Mathf.Max(UpdateIntervalSecondsMin, UpdateIntervalSeconds);
        }

        public void ResetLivedSeconds()
        {
            CurrentLifeSeconds = 0f;
        }
    }
}
