/*
 * Serializable min/max ranges for crash-camera distance, height and Z scale.
 */
using UnityEngine;

namespace Crashers
{
	[System.Serializable]
	public class FollowCameraBalanceData
	{
		public MinMaxValue CrashCamDistance;
		public MinMaxValue CrashCamHeight;
		public MinMaxValue CrashZScale;

		public static FollowCameraBalanceData GetEmptyElement()
		{
			FollowCameraBalanceData fakeMinMax = new FollowCameraBalanceData();
			fakeMinMax.CrashCamDistance = MinMaxValue.GetEmpty();
			fakeMinMax.CrashCamHeight = MinMaxValue.GetEmpty();
			// Unlike the two empty ranges above, Z scale gets 1 for all five constructor
			// arguments.
			fakeMinMax.CrashZScale = new MinMaxValue(1f, 1f, 1f, 1f, 1f);
			return fakeMinMax;
		}
	}
}
