/*
 * Logs each lifecycle change of this component (enabled, disabled, destroyed) through Feedback
 * under one tag, and does nothing else.
 */
using Happy.Feedback_;

namespace Crashers
{
	public class CarPornCamera : UnityEngine.MonoBehaviour
	{
		const string LOG_TAG = "CarPornCamera";

		private void OnEnable()
		{
			Feedback.Log(LOG_TAG, "CarPornCamera is active");
		}

		private void OnDisable()
		{
			Feedback.Log(LOG_TAG, "CarPornCamera is inactive");
		}

		private void OnDestroy()
		{
			Feedback.Log(LOG_TAG, "CarPornCamera is deleted");
		}
	}
}
