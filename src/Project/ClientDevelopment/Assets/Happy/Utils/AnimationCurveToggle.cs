/*
 * Wraps a Unity AnimationCurve so that callers sample it with a 0–1 position, which is mapped onto
 * the span between the curve's first and last key times and can be scaled by a multiplier.
 * Evaluate caches the keys on its first call, so ResetKeys must be called after the curve is
 * edited.
 */
#define FEEDBACK_WARNING_ENABLED

using UnityEngine;
using System;
using Happy.Feedback_;

namespace Happy.EffectSystem {
	[System.Serializable]
	public class AnimationCurveToggle {

		[SerializeField]
		public AnimationCurve AnimationCurve;

		[SerializeField]
		public bool DoApplyMultiplier;
		private Keyframe[] TheKeys;

		public AnimationCurveToggle() {
			AnimationCurve = new AnimationCurve();
			AnimationCurve.AddKey( 0, 1f );
			AnimationCurve.AddKey( 1, 1f );
			DoApplyMultiplier = true;
		}

		#region Service

		public float Evaluate( float normalizedPosition, float optionalMultiplier = 1f ){
			if( AnimationCurve == null ) {
				Feedback.Warning( "AnimationCurveToggle", "AnimationCurve not assigned to {0}", this );
				return 0f;
			}

			if( TheKeys == null ) {
				TheKeys = AnimationCurve.keys;
			}

			if( TheKeys.Length == 0 ) {
				Feedback.Warning( "AnimationCurveToggle", "AnimationCurve not assigned to {0}", this );
				return 0f;
			}

			Keyframe firstKeyframe = TheKeys[0];

			// A single key makes a constant curve, so its value is returned without applying any
			// multiplier.
			if( TheKeys.Length == 1  ) {
				return firstKeyframe.value;
			}

			Keyframe lastKeyframe = TheKeys[TheKeys.Length - 1];

			// Maps 0–1 onto the span from the first key time to the last. For example, keys at
			// times 2 and 6 with a position of 0.25 give 0.25*4+2 = 3.
			float evaluatePoint = normalizedPosition * ( lastKeyframe.time - firstKeyframe.time ) + firstKeyframe.time;
			if( DoApplyMultiplier && optionalMultiplier != 1f ) {
				return AnimationCurve.Evaluate( evaluatePoint ) * optionalMultiplier;
			} else {
				return AnimationCurve.Evaluate( evaluatePoint );
			}
		}

		public void ResetKeys(){
			TheKeys = null;
		}

		#endregion
	}
}
