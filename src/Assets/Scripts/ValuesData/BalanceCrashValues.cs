/*
 * Balance values for a single crash, filled by JSON deserialization: damage factors for winner and
 * loser, camera and slow-motion settings, and kick lists for both sides. GetEmptyElement builds a
 * blank instance whose kick lists each hold one empty KickValues and whose camera and slow-motion
 * members are empty elements rather than null.
 */
using System.Collections.Generic;

namespace Crashers
{
	public class BalanceCrashValues
	{
		//empty constructor needed for Serialization
		public BalanceCrashValues ()
		{
		}
		public float DEBUG_CarSpeedAtCrash;
		public string CrashName;
		public string CarID;

		public float WinnerDamageFactor;
		public float LoserDamageFactor;

		public FollowCameraBalanceData FollowCameraData;
		public CameraSlowMotionValues SlowMotionValues;

		public List<KickValues> WinnerKickList;
		public List<KickValues> LoserKickList;

		public static BalanceCrashValues GetEmptyElement ()
		{
			BalanceCrashValues element = new BalanceCrashValues ();
			element.WinnerKickList = new List<KickValues> ();
			element.WinnerKickList.Add (KickValues.GetEmptyElement ());
			element.LoserKickList = new List<KickValues> ();
			element.LoserKickList.Add (KickValues.GetEmptyElement ());
			element.FollowCameraData = FollowCameraBalanceData.GetEmptyElement ();
			element.SlowMotionValues = CameraSlowMotionValues.GetEmptyElement ();
			return element;
		}
	}
}
