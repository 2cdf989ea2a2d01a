using System.Collections;
using Foundation;
using UnityEngine;

namespace Crashers
{
	// Moves the showroom camera to a preset: its distance to the car (the modifier's local z) and its field of view,
	// along the preset's transition curve over its transition time.
	public class CarPresentationCameraTransition
	{
		public Transform TargetDistanceModifier;
		public Camera TargetCamera;

		private readonly CarPresentationViewCamera.CameraTypePreset Preset;

		public CarPresentationCameraTransition(CarPresentationViewCamera.CameraTypePreset preset)
		{
			Preset = preset;
		}

		public void Play()
		{
			TaskManager.StartRoutine(Co_Play());
		}

		private IEnumerator Co_Play()
		{
			float startDistance = TargetDistanceModifier != null ? TargetDistanceModifier.localPosition.z : 0f;
			float startFOV = TargetCamera != null ? TargetCamera.fieldOfView : Preset.TargetFOV;
			float time = 0f;
			while (time < Preset.TransitionTime)
			{
				time += Time.deltaTime;
				float t = Mathf.Clamp01(time / Preset.TransitionTime);
				if (Preset.Transition != null)
					t = Preset.Transition.Evaluate(t);
				Apply(Mathf.Lerp(startDistance, Preset.TargetDistance, t), Mathf.Lerp(startFOV, Preset.TargetFOV, t));
				yield return null;
			}
			Apply(Preset.TargetDistance, Preset.TargetFOV);
		}

		private void Apply(float distance, float fov)
		{
			if (TargetDistanceModifier != null)
			{
				Vector3 position = TargetDistanceModifier.localPosition;
				position.z = distance;
				TargetDistanceModifier.localPosition = position;
			}
			if (TargetCamera != null)
				TargetCamera.fieldOfView = fov;
		}
	}
}
