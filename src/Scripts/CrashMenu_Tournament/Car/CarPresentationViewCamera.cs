/*
 * Picks the camera preset that matches a car's size type and starts a new
 * CarPresentationCameraTransition with it, using the distance transform and the camera. Each
 * StartTransition call replaces the transition held before.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Crashers
{
	public class CarPresentationViewCamera : MonoBehaviour
	{
		public enum CameraType { small, middle, big }

		[Serializable]
		public class CameraTypePreset
		{
			public CameraType Type;
			public float TargetDistance;
			public float TargetFOV;
			public AnimationCurve Transition;
            /// <summary>
            /// Seconds the transition takes; 0.5 unless the inspector sets another value.
            /// </summary>
            public float TransitionTime = 0.5f;
		}

		[SerializeField] Transform TargetDistanceModifier;
		[SerializeField] Camera TargetCamera;
		[SerializeField] List<CameraTypePreset> Presets;

		private CarPresentationCameraTransition ActiveTransition;

		public void StartTransition(CameraType newCamType)
		{
			CameraTypePreset preset = LoadCameraTypePreset(newCamType);
			ActiveTransition = new CarPresentationCameraTransition(preset);
			ActiveTransition.TargetDistanceModifier = TargetDistanceModifier;
			ActiveTransition.TargetCamera = TargetCamera;
            ActiveTransition.Play();
		}

        /// <summary>
        /// Linear search in which the first matching preset wins; a type with no preset throws.
        /// </summary>
        private CameraTypePreset LoadCameraTypePreset(CameraType type)
		{
			foreach(CameraTypePreset preset in Presets)
			{
				if(preset.Type == type)
					return preset;
			}
			throw new ArgumentOutOfRangeException("No preset for type: defined:" + type + "on CarPresentationViewCamera ");
		}
	}
}
