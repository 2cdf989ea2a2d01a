/*
 * Adds a field-of-view target that is eased from StartFOV with the base LerpCurve, with no
 * blending against the previous transition.
 */
using System;
using UnityEngine;
using Happy.AppSettings;

namespace Crashers
{
	[Serializable]
	public class CameraAnimationTransition : AnimationTransitionBase
    {

        #region Properties

        [Space(15)]
        public bool Change_FOV;
        public float FOV;

        public float StartFOV { get; set; }

		#endregion

		#region Methods

		public float SampleFOV()
		{
			// With StartFOV 60, FOV 40 and a curve value of 0.5, this returns 50.
			float normalizedTime = LerpCurve.Evaluate(NormalizedTimeInTransition);
			return Mathf.Lerp(StartFOV, FOV, normalizedTime);
        }

        #endregion
    }
}
