using UnityEngine;

namespace Crashers
{
	/// <summary>
	/// Shakes the camera it sits on (the main camera): for shakeTime seconds its local position and rotation get a random
	/// offset, blending in and out over transitionTime; the offset is taken away again before the next shake frame, so the
	/// camera's own movement (FollowCamera) is kept.
	/// </summary>
	public class CameraShaker : MonoBehaviour
	{
		private const float MAX_POSITION_OFFSET = 0.5f;
		private const float MAX_ROTATION_OFFSET = 3f;

		private float PositionIntensity;
		private float RotationIntensity;
		private float TransitionTime;
		private float ShakeTime;
		private float XScale = 1f;
		private float YScale = 1f;
		private float ElapsedTime;
		private bool IsShaking;

		private Vector3 AppliedPositionOffset;
		private Quaternion AppliedRotationOffset = Quaternion.identity;

		public void SetShake(CameraShakeSettings settings)
		{
			SetShake(settings.positionIntensity, settings.rotationIntensity, settings.transitionTime, settings.shakeTime);
			XScale = settings.xScale;
			YScale = settings.yScale;
		}

		public void SetShake(float positionIntensity, float rotationIntensity, float transitionTime, float shakeTime)
		{
			PositionIntensity = positionIntensity;
			RotationIntensity = rotationIntensity;
			TransitionTime = transitionTime;
			ShakeTime = shakeTime;
			XScale = 1f;
			YScale = 1f;
			ElapsedTime = 0f;
			IsShaking = true;
		}

		private void LateUpdate()
		{
			RemoveOffset();
			if (!IsShaking)
			{
				return;
			}

			ElapsedTime += Time.deltaTime;
			if (ElapsedTime >= ShakeTime)
			{
				IsShaking = false;
				return;
			}

			float blend = 1f;
			if (TransitionTime > 0f)
			{
				blend = Mathf.Clamp01(Mathf.Min(ElapsedTime, ShakeTime - ElapsedTime) / TransitionTime);
			}

			float position = PositionIntensity * MAX_POSITION_OFFSET * blend;
			float rotation = RotationIntensity * MAX_ROTATION_OFFSET * blend;
			AppliedPositionOffset = new Vector3(Random.Range(-1f, 1f) * XScale, Random.Range(-1f, 1f) * YScale, 0f) * position;
			AppliedRotationOffset = Quaternion.Euler(Random.Range(-1f, 1f) * rotation, Random.Range(-1f, 1f) * rotation, Random.Range(-1f, 1f) * rotation);
			transform.localPosition += AppliedPositionOffset;
			transform.localRotation = transform.localRotation * AppliedRotationOffset;
		}

		private void RemoveOffset()
		{
			transform.localPosition -= AppliedPositionOffset;
			transform.localRotation = transform.localRotation * Quaternion.Inverse(AppliedRotationOffset);
			AppliedPositionOffset = Vector3.zero;
			AppliedRotationOffset = Quaternion.identity;
		}
	}
}
