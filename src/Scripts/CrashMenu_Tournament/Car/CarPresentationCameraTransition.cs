using System.Collections;
using Foundation;
using UnityEngine;

namespace Crashers
{
	/// <summary>
	/// Moves the hideout's presentation camera to a preset of its CarPresentationViewCamera (a car of small, middle or
	/// big size): over the preset's transition time, along its curve, the distance modifier goes to the target distance
	/// (behind the car, on its local z axis) and the camera to the target field of view.
	/// </summary>
	public class CarPresentationCameraTransition
	{
		public Transform TargetDistanceModifier;
		public Camera TargetCamera;

		private CarPresentationViewCamera.CameraTypePreset Preset;

		public CarPresentationCameraTransition(CarPresentationViewCamera.CameraTypePreset preset)
		{
			Preset = preset;
		}

		public void Play()
		{
			TaskManager.StartRoutine(Co_Play(), string.Empty);
		}

		private IEnumerator Co_Play()
		{
			float startDistance = -TargetDistanceModifier.localPosition.z;
			float startFOV = TargetCamera.fieldOfView;
			float time = 0f;

			while (time < Preset.TransitionTime)
			{
				time += Time.deltaTime;
				Apply(startDistance, startFOV, Mathf.Clamp01(time / Preset.TransitionTime));
				yield return null;
			}
			Apply(startDistance, startFOV, 1f);
		}

		private void Apply(float startDistance, float startFOV, float progress)
		{
			float blend = Preset.Transition != null && Preset.Transition.length > 0 ? Preset.Transition.Evaluate(progress) : progress;

			Vector3 position = TargetDistanceModifier.localPosition;
			position.z = -(startDistance + (Preset.TargetDistance - startDistance) * blend);
			TargetDistanceModifier.localPosition = position;
			TargetCamera.fieldOfView = startFOV + (Preset.TargetFOV - startFOV) * blend;
		}
	}
}
