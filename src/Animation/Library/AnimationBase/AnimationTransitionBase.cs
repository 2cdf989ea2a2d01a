/*
 * Describes one timed move of up to five pivots toward target values and samples the pose at the
 * current time. Each channel shapes normalized time with its own curve or the shared LerpCurve,
 * then interpolates from the start values captured when the transition began. When a previous
 * transition is linked, the result is mixed with that transition's own sample over BlendTime, and
 * the previous transition may in turn blend with its own predecessor. Mirroring negates position
 * and offset X and the Y and Z rotation targets.
 */
using System;
using UnityEngine;
using Happy.AppSettings;

namespace Crashers
{
	[Serializable]
	public class AnimationTransitionBase : IAnimationTransition
    {
        #region - Properties

        public string Name;

		public float BlendTime { get; set; }

		public bool IsMirrored { get; set; }

		public AnimationTransitionBase PreviousTransition { get; set; }

        [Tooltip("Basic lerp curve used by all pivots. You can override it for each pivot at settings.")]
		public AnimationCurve LerpCurve;

		/// <summary>
		/// Uses Unity's Time.time, clamped to 0..1: with StartTime 3 and Duration 2 it is 0.5 at
		/// time 4 and stays 1 after time 5.
		/// </summary>
		public float NormalizedTimeInTransition
		{
			get
			{
				return Mathf.Clamp01((Time.time - this.StartTime) / this.Duration);
			}
		}
		public float TimeInTransition
		{
			get
			{
				return (Time.time - this.StartTime);
			}
		}

        [Space(15)]
        public bool Change_Position;
        public Vector3 Position;
        public bool EnablePosLerpCurve;
        public AnimationCurve PositionLerpCurve;

        [Space(15)]
        public bool Change_Offset;
        public Vector3 Offset;
        public bool EnableOffsetLerpCurve;
        public AnimationCurve OffsetLerpCurve;

        [Space(15)]
        public bool Change_Rot_X;
        public float Rotation_X;
		public bool EnableRotXLerpCurve;
		public AnimationCurve RotXLerpCurve;

        [Space(15)]
        public bool Change_Rot_Y;
        public float Rotation_Y;
		public bool EnableRotYLerpCurve;
		public AnimationCurve RotYLerpCurve;

        [Space(15)]
        public bool Change_Rot_Z;
        public float Rotation_Z;
        public bool EnableRotZLerpCurve;
        public AnimationCurve RotZLerpCurve;

        public float StartTime { get; set; }
        public Vector3 StartPos { get; set; }
        public Vector3 StartOffset { get; set; }
        public Quaternion StartRotX { get; set; }
        public Quaternion StartRotY { get; set; }
        public Quaternion StartRotZ { get; set; }

		public float Duration = 1;

        #endregion

        #region Methods

        /// <summary>
        /// Shallow clone cast to T; curves and the PreviousTransition link are shared with the
        /// source, and a T that does not match the runtime type throws InvalidCastException.
        /// </summary>
        public T CreateInstance<T>() where T : IAnimationTransition
        {
            return (T)MemberwiseClone();
        }

		public Vector3 SamplePosition()
		{
			float normalizedTime;

			if(EnablePosLerpCurve)
			{
				normalizedTime = PositionLerpCurve.Evaluate(NormalizedTimeInTransition);
			}
			else
			{
				normalizedTime = LerpCurve.Evaluate(NormalizedTimeInTransition);
			}

			// We DON'T use the curve since we can have a negative velue!
			Vector3 endPosition = IsMirrored ? MirrorAtZ(Position) : Position;

			// Without a blend source, it interpolates straight from the captured start toward the
			// target.
			if (this.PreviousTransition == null)
				return Vector3.Lerp(StartPos, endPosition, normalizedTime);

			// Blend weight rises over BlendTime: with BlendTime 0.5 and 0.25 seconds elapsed, the
			// result is halfway between the previous transition's sample and this one. A zero
			// BlendTime sends any positive elapsed time to 1.
			float blend = Mathf.Clamp01(TimeInTransition / this.BlendTime);
			return Vector3.Lerp(PreviousTransition.SamplePosition(), Vector3.Lerp(StartPos, endPosition, normalizedTime), blend);
		}

        public Vector3 SampleOffset() 
        {
			float normalizedTime;

			if (EnableOffsetLerpCurve)
			{
				normalizedTime = OffsetLerpCurve.Evaluate(NormalizedTimeInTransition);
			}
			else
			{
				normalizedTime = LerpCurve.Evaluate(NormalizedTimeInTransition);
			}

			// We DON'T use the curve since we can have a negative velue!
			Vector3 endPosition = IsMirrored ? MirrorAtZ(Offset) : Offset;

			if (this.PreviousTransition == null)
				return Vector3.Lerp(StartOffset, endPosition, normalizedTime);

			float blend = Mathf.Clamp01(TimeInTransition / this.BlendTime);
			return Vector3.Lerp(PreviousTransition.SampleOffset(), Vector3.Lerp(StartOffset, endPosition, normalizedTime), blend);
		}

        public Quaternion SampleRotationX() 
        {
			float normalizedTime;

			if (EnableRotXLerpCurve)
			{
				normalizedTime = RotXLerpCurve.Evaluate(NormalizedTimeInTransition);
			}
			else
			{
				normalizedTime = LerpCurve.Evaluate(NormalizedTimeInTransition);
			}

			// We DON'T use the curve since we can have a negative velue!
			Vector3 endRot = new Vector3(Rotation_X, 0, 0);

			if (this.PreviousTransition == null)
				return Quaternion.Lerp(StartRotX, Quaternion.Euler(endRot), normalizedTime);

			float blend = Mathf.Clamp01(TimeInTransition / this.BlendTime);
			// Quaternion.Lerp interpolates componentwise and normalises, so the path differs
			// slightly from a spherical interpolation for large angles.
			return Quaternion.Lerp(PreviousTransition.SampleRotationX(), Quaternion.Lerp(StartRotX, Quaternion.Euler(endRot), normalizedTime), blend);
		}

        public Quaternion SampleRotationY() 
        {
			float normalizedTime;

			if (EnableRotYLerpCurve)
			{
				normalizedTime = RotYLerpCurve.Evaluate(NormalizedTimeInTransition);
			}
			else
			{
				normalizedTime = LerpCurve.Evaluate(NormalizedTimeInTransition);
			}

			// We DON'T use the curve since we can have a negative velue!
			Vector3 endRot = IsMirrored ? new Vector3(0, -Rotation_Y, 0) : new Vector3(0, Rotation_Y, 0);

			if (this.PreviousTransition == null)
				return Quaternion.Lerp(StartRotY, Quaternion.Euler(endRot), normalizedTime);	

			float blend = Mathf.Clamp01(TimeInTransition / this.BlendTime);

			return Quaternion.Lerp(PreviousTransition.SampleRotationY(), Quaternion.Lerp(StartRotY, Quaternion.Euler(endRot), normalizedTime), blend);
		}

        public Quaternion SampleRotationZ() 
        {
			float normalizedTime;

			if (EnableRotZLerpCurve)
			{
				normalizedTime = RotZLerpCurve.Evaluate(NormalizedTimeInTransition);
			}
			else
			{
				normalizedTime = LerpCurve.Evaluate(NormalizedTimeInTransition);
			}

			// We DON'T use the curve since we can have a negative velue!
			Vector3 endRot = IsMirrored ? new Vector3(0, 0, -Rotation_Z) : new Vector3(0, 0, Rotation_Z);

			if (this.PreviousTransition == null)
				return Quaternion.Lerp(StartRotZ, Quaternion.Euler(endRot), normalizedTime);

			float blend = Mathf.Clamp01(TimeInTransition / this.BlendTime);

			return Quaternion.Lerp(PreviousTransition.SampleRotationZ(), Quaternion.Lerp(StartRotZ, Quaternion.Euler(endRot), normalizedTime), blend);
        }

        /// <summary>
        /// Negates only x and keeps y and z.
        /// </summary>
        protected Vector3 MirrorAtZ(Vector3 vector)
        {
            return new Vector3(-vector.x, vector.y, vector.z);
        }

		public override string ToString()
        {
            return this.Name;
        }
        #endregion
    }
}
