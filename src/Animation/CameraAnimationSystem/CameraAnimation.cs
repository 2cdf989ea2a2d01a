/*
 * Specialises the pivot animator for a Camera by adding a field-of-view channel. It loads its
 * settings asset from Resources, clones transitions as camera transitions so that they carry FOV
 * data, captures the camera's current FOV as the start value, and writes the sampled FOV after the
 * base pivots each fixed step.
 */
using System;
using UnityEngine;
using Happy.WorldObjects.Components;
using Happy.PropertySystem.ModValueClasses;
using Happy.Extensions;

using Happy.AppSettings;
using Happy.ScriptableObjects;
using Zenject;
using Happy.Feedback_;

namespace Crashers
{
	public class CameraAnimation : AnimationBase
	{
		#region Constants

		private const string LOG_TAG = "CameraAnimation";

		private const string CONFIG_FOLDER = "CameraAnimationSettings";

		#endregion

		#region Serialized Properties

		[Header("Camera Settings")]
		[SerializeField]
		private Camera Camera;
		[SerializeField]
		private float DefaultFOV = 60;

		#endregion

		#region Properties

		/// <summary>
		/// Null if the current transition is not a camera transition, which would make the FOV
		/// members throw.
		/// </summary>
		private CameraAnimationTransition CurrentTransitionCasted 
		{
			get
			{
				return CurrentTransition as CameraAnimationTransition;
			}
		}

		#endregion

		#region Methods

		protected override void SaveStartValues()
		{
			base.SaveStartValues();
			CurrentTransitionCasted.StartFOV = Camera.fieldOfView;
		}

		/// <summary>
		/// FOV is set before the base call because the base replays the active transition, which
		/// captures StartFOV from the camera.
		/// </summary>
		public override void ResetAnimation(bool isMirrored)
		{
			Camera.fieldOfView = DefaultFOV;
			base.ResetAnimation(isMirrored);
		}

        protected override void FixedUpdateExtension()
		{
			if (CurrentTransitionCasted.Change_FOV)
			{
				Camera.fieldOfView = CurrentTransitionCasted.SampleFOV();
			}
        }

        public override void InitWithAnimationSettings(string assetFile)
        {
            Feedback.Log(LOG_TAG, "Loading camera config: " + assetFile);
			// Loads from Resources under the CameraAnimationSettings folder; assetFile is the path
			// inside it without extension.
			CameraAnimationSettings loadedSetting = Resources.Load<CameraAnimationSettings>(CONFIG_FOLDER + "/" + assetFile);

			if (loadedSetting == null)
            {
				throw new System.Exception("CameraAnimation: Failed to load settings!");
            }

            ApplyAnimationSettings(loadedSetting);
		}

		protected override AnimationTransitionBase CreateTransitionInstance(int transitionId)
		{
			return AnimationSettings.Transitions[transitionId].CreateInstance<CameraAnimationTransition>();
		}

        protected override AnimationModifier CreateModifierInstance(int modifierId)
        {
            return AnimationSettings.Modifiers[modifierId].CreateInstance();
        }
        #endregion
    }
}
