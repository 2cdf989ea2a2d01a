/*
 * Holds the slow-motion camera settings; GetEmptyElement returns an instance whose numbers are all
 * zero and with UseSlowMo off.
 */
using UnityEngine;
namespace Crashers
{
	public  class CameraSlowMotionValues
	{
		public float StartTime;
		public float StartDuration;
		public float MainSlowMoDuration;
		public float StopDuration;
		public float GoalSlowTime;
		public bool UseSlowMo;

		public CameraSlowMotionValues()
		{
		}

		public static CameraSlowMotionValues GetEmptyElement()
		{
			CameraSlowMotionValues result = new CameraSlowMotionValues ();
			result.StartTime = 0.0f;
			result.StopDuration = 0.0f;
			result.MainSlowMoDuration = 0.0f;
			result.StopDuration = 0.0f;
			result.GoalSlowTime = 0.0f;
			result.UseSlowMo = false;

			return result;
		}	

	}
}
