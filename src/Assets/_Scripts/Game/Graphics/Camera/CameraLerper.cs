/*
 * Moves the camera it sits on from its pose at Setup toward another camera's position, rotation
 * and field of view, following an animation curve. When the curve reaches 1 it removes itself and
 * calls FinishAction. CameraManager adds this component and calls Setup straight away.
 */
using Happy.Feedback_;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class CameraLerper : MonoBehaviour
	{
		private Camera ThisCamera;
		private Camera TargetCamera;
		private AnimationCurve AnimationCurve; 
		private float StartTime;
		private Vector3 OriginalPosition;
		private Quaternion OriginalRotation;
		private float OriginalFieldOfView;
		[Inject]
		private ITimeProvider timeProvider;
		/// <summary>
		/// Starts as an empty delegate, so it can be called and added to without a null check.
		/// </summary>
		public System.Action FinishAction = delegate { };

		public void Setup(AnimationCurve animCurve, Camera targetCamera)
		{
			ThisCamera = GetComponent<Camera>();
			StartTime = UnityEngine.Time.time;
			AnimationCurve = animCurve;
			TargetCamera = targetCamera;
			OriginalPosition = transform.position;
			OriginalRotation = transform.rotation;
			OriginalFieldOfView = ThisCamera.fieldOfView;
		}

		private void FixedUpdate()
		{
			// The curve is evaluated at the seconds since Setup and clamped so it never
			// overshoots. For example, with a curve from (0,0) to (2,1), one second in gives 0.5,
			// which is halfway.
			float t = Mathf.Clamp01(AnimationCurve.Evaluate(UnityEngine.Time.time - StartTime));
			// The target is read again on every step, so a moving target is followed until the
			// blend ends.
			transform.position = Vector3.Lerp(OriginalPosition, TargetCamera.transform.position, t);
			transform.rotation = Quaternion.Lerp(OriginalRotation, TargetCamera.transform.rotation, t);
			ThisCamera.fieldOfView = Mathf.Lerp(OriginalFieldOfView, TargetCamera.fieldOfView, t);
			if(t >= 1)
			{
				// Destroy only takes effect after this step, so FinishAction below still runs, and
				// the last pose stays on the exact target.
				Destroy(this);
				FinishAction();
			}
		}
	}
}
