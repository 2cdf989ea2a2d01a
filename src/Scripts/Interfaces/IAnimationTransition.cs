/*
 * Describes a transition through its settable start time, position, offset and per-axis rotations,
 * a link to its previous transition, its elapsed time and Sample methods for its current values.
 */
using UnityEngine;

namespace Crashers {
	public interface IAnimationTransition {
		bool IsMirrored { get; set; }
		float StartTime { get; set; }
		Vector3 StartPos { get; set; }
		Vector3 StartOffset { get; set; }
		Quaternion StartRotX { get; set; }
		Quaternion StartRotY { get; set; }
		Quaternion StartRotZ { get; set; }
		AnimationTransitionBase PreviousTransition { get; set; }

		float NormalizedTimeInTransition { get; }
		float TimeInTransition { get; }
		float BlendTime { get; set; }

		Vector3 SamplePosition();
		Vector3 SampleOffset();
		Quaternion SampleRotationX();
		Quaternion SampleRotationY();
		Quaternion SampleRotationZ();

		/// <summary>
		/// Type parameter is constrained to implementers of this interface.
		/// </summary>
		T CreateInstance<T>() where T : IAnimationTransition;
	}
}
