/*
 * Emits speed-line particles by hand from a cone placed in front of a target camera. Each
 * scheduled Tick runs three steps in this order: sync the two intensity toggles with IsLooped,
 * move and rotate the emitter relative to the camera, and emit particles. Every emitter and
 * particle value is a curve toggle sampled at one normalized position. That position is
 * Intensity/MaxIntensity when looped and the share of TotalLifeSeconds already lived when not. The
 * sample is scaled by a multiplier from the active intensity toggle. Emission uses a fractional
 * accumulator, so low rates still produce particles across ticks.
 */
using System;
using UnityEngine;


namespace Happy.EffectSystem
{
	public class EffectSpeedLines : EffectParticles
    {
        /// <summary>
        /// Set only by AttachToTargets; while it is null, UpdateTargets leaves the transform where
        /// it is.
        /// </summary>
        Camera TargetCamera;

        [SerializeField]
        private float _intensity = 1f;
        [SerializeField]
        private float _maxIntensity = 1f;

        [SerializeField]
		private AnimationCurveToggle _intensityOverride;
		[SerializeField]
		private AnimationCurveToggle _intensityOverTime;


        [EffectPropertyVisibleInEditor]
        public float Intensity
        {
            get
            {
                return _intensity;
            }

            set
            {
                _intensity = value;
            }
        }

        [EffectPropertyVisibleInEditor]
        public float MaxIntensity
        {
            get
            {
                return _maxIntensity;
            }

            set
            {
                _maxIntensity = value;
            }
        }

        /// <summary>
        /// The two toggles are kept opposite: enabling the override makes the effect looped, sets
        /// the particle system's loop flag to match and switches the over-time toggle off. The
        /// setter dereferences the value, so it needs a non-null toggle.
        /// </summary>
        [EffectPropertyVisibleInEditor("Intensity Override /t Use:")]
        public AnimationCurveToggle IntensityOverride
		{
			get
			{
				return _intensityOverride;
			}
		
			set
			{
				_intensityOverride = value;
				IsLooped = _intensityOverride.DoApplyMultiplier;
                SetParticleSystemLooped(IsLooped);
                if (_intensityOverTime != null)
                {
                    _intensityOverTime.DoApplyMultiplier = !_intensityOverride.DoApplyMultiplier;
                }
			}
		}

        /// <summary>
        /// Mirror of IntensityOverride: an over-time toggle that applies its multiplier makes the
        /// effect non-looped and switches the override off.
        /// </summary>
        [EffectPropertyVisibleInEditor("Behaivour over Time /t Use:")]
        public AnimationCurveToggle IntensityOverTime
		{
			get
			{
				return _intensityOverTime;
			}
		
			set
			{
				_intensityOverTime = value;
				IsLooped = !_intensityOverTime.DoApplyMultiplier;
                SetParticleSystemLooped(IsLooped);
				if(_intensityOverride != null)
				{
					_intensityOverride.DoApplyMultiplier = !_intensityOverTime.DoApplyMultiplier;
				}
			}
		}

        [SerializeField]
        [EffectPropertyVisibleInEditor("Emitter Distance to Camera \t Multiplied:")]
        public AnimationCurveToggle EmitterDistanceZ;
		[SerializeField]
		[EffectPropertyVisibleInEditor("Emitter Radius \t Multiplied:")]
		public AnimationCurveToggle EmitterRadius;
        [EffectPropertyVisibleInEditor("Emitter Length \t Multiplied:")]
		[SerializeField]
		public AnimationCurveToggle EmitterLenght;
        [EffectPropertyVisibleInEditor("Emitter Rotation X \t Multiplied:")]
		[SerializeField]
		public AnimationCurveToggle EmitterRotationX;
		[SerializeField]
		[EffectPropertyVisibleInEditor("Cone Angle \t Multiplied:")]
		public AnimationCurveToggle EmitterAngle;
		[EffectPropertyVisibleInEditor("Particle Speed \t Multiplied:")]
		[SerializeField]
		public AnimationCurveToggle ParticleSpeed;
		[EffectPropertyVisibleInEditor("Particle Life Time \t Multiplied:")]
		[SerializeField]
		public AnimationCurveToggle ParticleLifeTime;
		[EffectPropertyVisibleInEditor("Particle Fire Rate \t Multiplied:")]
		[SerializeField]
		public AnimationCurveToggle ParticleEmissionRate;
		[EffectPropertyVisibleInEditor("Particle Size \t Multiplied:")]
		[SerializeField]
		public AnimationCurveToggle ParticleSize;
		[SerializeField]
		[EffectPropertyVisibleInEditor("Particle Color & Alpha")]
        public Gradient ParticleColorAlpha;

		/// <summary>
		/// Holds the fractional particles left over between ticks, always below 1 after Emit.
		/// </summary>
		private float ParticleCountToEmmit = 0;
		[NonSerialized]
		public Camera CameraPreview;
        [SerializeField]
        private float _emitterArcRange = 90f;

        /// <summary>
        /// Parents the emitter to the camera; UpdateTargets then places it in world space on each
        /// tick.
        /// </summary>
        public void AttachToTargets(Camera targetCam)
        {
            TargetCamera = targetCam;
            transform.SetParent(targetCam.transform);
        }

        [EffectPropertyVisibleInEditor("Arc Range")]
        public float EmitterArcRange
		{
			get
			{
				return _emitterArcRange;
			}
		
			// Clamped to 0..180 degrees. Emit spreads particles by a random roll in plus or minus
			// this range, so 180 covers the full circle.
			set
			{
				_emitterArcRange = Mathf.Min(180f, Mathf.Max(0f, value));
			}
		}

        /// <summary>
        /// UpdateSpeedLineMode must run first because it creates the intensity toggles that
        /// GetMultiplier uses without a null check.
        /// </summary>
        protected override void Tick(LifeStage lifeStage)
        {
            base.Tick(lifeStage);

            UpdateSpeedLineMode();
            UpdateTargets();
            Emit();
        }

        private void Emit()
        {
            if(CheckParticleSystem())
            { 
                // Stopping the system's own playback means only the manual Emit calls below add
                // particles.
                if (TargetParticleSystem.isPlaying)
                {
                    TargetParticleSystem.Stop();
                }

                float multiplyer = GetMultiplier();
                float normalSampleLocation = GetNormalizedSamplePosition();
                float emitRate = Evaluate(ref ParticleEmissionRate, normalSampleLocation, multiplyer);

                // Example: at 25 particles per second with a 0.1 s interval, 2.5 are added per
                // tick. The first tick emits 2 and keeps 0.5, and the next reaches 3.0 and emits
                // 3.
                ParticleCountToEmmit += emitRate * UpdateIntervalSeconds;

                float particleSpeed = Evaluate(ref ParticleSpeed, normalSampleLocation, multiplyer);
                float particleSize = Evaluate(ref ParticleSize, normalSampleLocation, multiplyer);
                float particleLifeTime = Evaluate(ref ParticleLifeTime, normalSampleLocation, multiplyer);
                // The cone angle is clamped to 0..45 degrees and is used below as a fraction of
                // 45.
                float coneAngle = Mathf.Min(45f, Mathf.Max(0f, Evaluate(ref EmitterAngle, normalSampleLocation, multiplyer)));
                float emitterRadius = Evaluate(ref EmitterRadius, normalSampleLocation, multiplyer); //radius of back opening
                float emitterLenght = Evaluate(ref EmitterLenght, normalSampleLocation, multiplyer);

                //Find out lenght so that cone angle would remain with emitter radius
                float utilityDegreesAngle = (Mathf.Atan(emitterRadius / emitterLenght) / Mathf.PI) * 180f;
                // utilityDegreesAngle is the cone's natural half-angle atan(radius/length) in
                // degrees, scaled by coneAngle/45. With radius 1 and length 1 the natural angle is
                // 45, so coneAngle 45 gives 45 and coneAngle 0 gives a straight cone.
                float angleBasedOnRadiusToApply = coneAngle / 45f * utilityDegreesAngle;
                float s = Mathf.Sin((angleBasedOnRadiusToApply / 180f) * Mathf.PI);
                float h = Mathf.Sqrt(emitterLenght * emitterLenght + emitterRadius * emitterRadius);
                // Offset from the axis where the tilted path starts. With radius 1 and length 1 at
                // 45 degrees, s≈0.707 and h≈1.414, so d=0 and paths start on the axis; at 0
                // degrees, d equals the radius and paths run parallel along the rim.
                float d = emitterRadius - s * h; //to have it inside opening
                Vector3 emitPositionOffset = Vector3.up * d; //offset
                Vector3 emitDirectionBase = Quaternion.Euler(-angleBasedOnRadiusToApply, 0f, 0f) * Vector3.forward;


                // Only whole particles are emitted, and the fraction carries over to the next
                // tick.
                float count = Mathf.Floor(ParticleCountToEmmit);
                ParticleCountToEmmit -= count;
                for (float sL = 0f; sL < count; sL++)
                {
                    // The same random roll turns both the start offset and the direction, so each
                    // particle stays on its own radial line of the cone.
                    Quaternion spreadRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-EmitterArcRange, EmitterArcRange));
                    Vector3 metaOffset = spreadRotation * emitPositionOffset;
                    Vector3 randomDirection = spreadRotation * emitDirectionBase;
                    // The spawn point lies a random distance along the particle's direction within
                    // the emitter length. The color comes from the gradient at the same normalized
                    // position as the curves.
                    TargetParticleSystem.Emit(metaOffset + randomDirection * UnityEngine.Random.Range(0f, emitterLenght), randomDirection * particleSpeed, particleSize, particleLifeTime, ParticleColorAlpha.Evaluate(normalSampleLocation));
                }

            }

		}

        public override void SetDefaultVaules()
        {
            base.SetDefaultVaules();

            // The base copies delay and after-life from the particle system; this class resets
            // both to zero.
            BeforeLifeTimeSeconds = 0f;
            AfterLifeTimeSeconds = 0f;
        }

        /// <summary>
        /// Takes the field by ref so a missing toggle is replaced in the field itself and the
        /// warning appears only once.
        /// </summary>
        private float Evaluate(ref AnimationCurveToggle animCurve, float normalPosition, float multiplyer)
        {
            if(animCurve == null)
            {
                Feedback_.Feedback.Warning(nameof(EffectSpeedLines), "Curve was set up since it was null for: {0}", this);
                animCurve = new AnimationCurveToggle();
            }

            return animCurve.Evaluate(normalPosition, multiplyer);
        }

        /// <summary>
        /// Not clamped. Looped with Intensity 0.5 and MaxIntensity 1 gives 0.5; non-looped at 1.5 s
        /// of 3 s gives 0.5, and past TotalLifeSeconds it exceeds 1. A zero divisor gives 0.
        /// </summary>
        private float GetNormalizedSamplePosition()
        {
            float normalPosition = 0f;
            if (IsLooped)
            {
                normalPosition = MaxIntensity != 0 ? Intensity / MaxIntensity : 0f;
            }
            else
            {
                normalPosition = TotalLifeSeconds != 0 ? CurrentLifeSeconds / TotalLifeSeconds : 0f;
            }

            return normalPosition;
        }

        /// <summary>
        /// Only the toggle matching the current mode is sampled, always with a multiplier of 1.
        /// </summary>
        private float GetMultiplier()
        {
            float multiplyer = 1f;
            float normalPosition = GetNormalizedSamplePosition();
            if (IsLooped) //should update spped lines with set intensity using given animation curve
            {
                multiplyer = IntensityOverride.Evaluate(normalPosition, 1f);
            }
            else //should use build in time alive over time emission logic (with keys)
            {
                multiplyer = IntensityOverTime.Evaluate(normalPosition, 1f);
            }
            return multiplyer;
        }

        /// <summary>
        /// The aim direction is measured from the emitter's position before this method moves it.
        /// </summary>
        private void UpdateTargets()
        {
            Vector3 targetPos = Vector3.zero;
            bool hasTarget = false;

            if (TargetCamera != null)
            {
                targetPos = TargetCamera.transform.position;
                hasTarget = true;
            }

            if (hasTarget)
            {
                Vector3 aimDir = targetPos - transform.position;
                aimDir.y = 0;//Aim straight ahead
                aimDir.Normalize();
                // Normalizing a zero vector gives zero, for example when the camera is directly
                // above or below; in that case the aim falls back to world forward.
                if (aimDir.sqrMagnitude == 0)
                {
                    aimDir = new Vector3(0, 0, 1);
                }


				float multiplyer = GetMultiplier();
                float normalPosition = GetNormalizedSamplePosition();
                
                //Update Cone dropdown z axis
                float distanceZ = Evaluate(ref EmitterDistanceZ, normalPosition, multiplyer);
                // World X is fixed at 0. Y follows the camera, and Z is the camera's Z plus the
                // curve offset.
                Vector3 newPosition = new Vector3(0, targetPos.y, targetPos.z + distanceZ);

                transform.position = newPosition;

                //Apply partlce roation
                float emitRotX = Evaluate(ref EmitterRotationX, normalPosition, multiplyer);
                // Faces the flattened aim direction, then pitches around local X by the rotation
                // curve.
                Quaternion newRotation = Quaternion.LookRotation(aimDir, Vector3.up) * Quaternion.Euler(emitRotX, 0f, 0f);
                transform.rotation = newRotation;
            }
        }

        /// <summary>
        /// Creating a missing toggle through its setter also overwrites IsLooped with that toggle's
        /// flag, before the sync below reads it.
        /// </summary>
        private void UpdateSpeedLineMode()
        {
            if(IntensityOverride == null)
            {
                IntensityOverride = new AnimationCurveToggle();
            }
            if(IntensityOverTime == null)
            {
                IntensityOverTime = new AnimationCurveToggle();
            }

            IntensityOverride.DoApplyMultiplier = IsLooped;
            // Assigning the same toggle reruns its setter, which applies the particle loop flag
            // and switches the over-time toggle to the opposite of the override.
            IntensityOverride = IntensityOverride; //RESET VALUE and update settings
        }
    }
}
