/*
 * A scheduled effect that drives one ParticleSystem chosen from its own child hierarchy. When
 * activated, the system is stopped and its play-on-awake is turned off, so it only runs when Play
 * is called. Play restarts the particles and sets the after-life time to the particle start
 * lifetime, so the schedule keeps running while the last particles fade. SetDefaultVaules copies
 * timing and looping from the particle system into the schedule. When the base scheduler reports
 * Died, the effect stops itself.
 */
using UnityEngine;
using Happy.Feedback_;

namespace Happy.EffectSystem
{
    public class EffectParticles : EffectScheduled
    {
        [SerializeField]
        private ParticleSystem _targetParticleSystem;

        [EffectPropertyVisibleInEditor("Particle Effect")]
        public ParticleSystem TargetParticleSystem
        {
            get
            {
                return _targetParticleSystem;
            }
            set
            {
                // Accepts only a ParticleSystem found among this object's children, inactive ones
                // included; any other value is rejected with an error and the field keeps its old
                // value.
                if(System.Array.IndexOf(GetComponentsInChildren<ParticleSystem>(true), value) > -1)
                {
                    _targetParticleSystem = value;
                    _targetParticleSystem.playOnAwake = false;
                }
                else
                {
                    Feedback.Error(nameof(EffectParticles), "Particle Effect: {0} must be withhin the scene hirarchy of Effect: {1}", value, this);
                }
            }
        }


        /// <summary>
        /// TotalLifeSeconds, IsLooped and BeforeLifeTimeSeconds are re-declared only to carry this
        /// class's editor attribute with LifeTimeLayer; get and set pass straight to the base.
        /// </summary>
        [EffectPropertyVisibleInEditor("Duration", LifeTimeLayer)]
        public override float TotalLifeSeconds
        {
            get
            {
                return base.TotalLifeSeconds;
            }

            set
            {
                base.TotalLifeSeconds = value;
            }
        }

        [EffectPropertyVisibleInEditor(LifeTimeLayer)]
        public override bool IsLooped
        {
            get
            {
                return base.IsLooped;
            }

            set
            {
                base.IsLooped = value;
            }
        }

        [EffectPropertyVisibleInEditor("Delay on Start", LifeTimeLayer)]
        public override float BeforeLifeTimeSeconds
        {
            get
            {
                return base.BeforeLifeTimeSeconds;
            }

            set
            {
                base.BeforeLifeTimeSeconds = value;
            }
        }

        /// <summary>
        /// Turns off play-on-awake even for a system that was set through the field rather than the
        /// property setter.
        /// </summary>
        public override void ActivateEffect(IEffectProvider effectProvider)
        {
            base.ActivateEffect(effectProvider);

            if(TargetParticleSystem != null)
            { 
                TargetParticleSystem.Stop();
                TargetParticleSystem.playOnAwake = false;
            }
        }

        public override void Play()
        {
            // The scale is reset to 1 on every play, so any scale left on a reused instance is
            // discarded.
            transform.localScale = new Vector3(1f, 1f, 1f);
            CheckParticleSystem();
            base.Play();
            if (TargetParticleSystem != null)
            {
                // Stopping before playing restarts the system from the beginning even when it is
                // already running.
                TargetParticleSystem.Stop();
                TargetParticleSystem.Play();
                // Set after base.Play. The tick loop reads this value on every check, so the
                // AfterLife window uses the particle lifetime.
                AfterLifeTimeSeconds = TargetParticleSystem.startLifetime; //get the maximum life time from the longest living particle
            }
        }

        public override void Stop()
        {
            CheckParticleSystem();
            base.Stop();
            if (TargetParticleSystem != null)
            {
                TargetParticleSystem.Stop();
            }
        }


        /// <summary>
        /// Without a particle system, all timings drop to zero and looping is off, so a played
        /// effect reaches Died after its first tick.
        /// </summary>
        public override void SetDefaultVaules()
        {
            base.SetDefaultVaules();

            CheckParticleSystem();
            if (TargetParticleSystem != null)
            {
                AfterLifeTimeSeconds = TargetParticleSystem.startLifetime; //get the maximum life time from the longest living particle
                BeforeLifeTimeSeconds = TargetParticleSystem.startDelay;
                TotalLifeSeconds = TargetParticleSystem.duration;
                IsLooped = TargetParticleSystem.loop;
            }
            else
            {
                AfterLifeTimeSeconds = 0f;
                BeforeLifeTimeSeconds = 0f;
                TotalLifeSeconds = 0f;
                IsLooped = false;
            }
        }

        /// <summary>
        /// Tick(Died) is the last tick of a run, so calling Stop here stops the particles when the
        /// schedule ends.
        /// </summary>
        protected override void Tick(LifeStage lifeStage)
        {
            base.Tick(lifeStage);

            if (lifeStage == LifeStage.Died)
            {
                Stop();
            }
        }

        /// <summary>
        /// Checks the field directly and only warns; callers decide whether to skip their work.
        /// </summary>
        protected bool CheckParticleSystem()
        {
            if (_targetParticleSystem == null)
            {
                Feedback.Warning(nameof(EffectParticles), "Missing Particle System on Effect: {0} ({1})", this, Name);
                return false;
            }
            return true;
        }

        protected void SetParticleSystemLooped(bool looped)
        {
            if (TargetParticleSystem != null)
            {
                TargetParticleSystem.loop = looped;
            }
        }
        /// <summary>
        /// Returns an empty array rather than null when no system is set.
        /// </summary>
        protected ParticleSystem[] GetAttachedParticleSystems()
        {
            if (TargetParticleSystem != null)
            {
                return new ParticleSystem[] { TargetParticleSystem };
            }
            return new ParticleSystem[] { };
        }
    }
}
