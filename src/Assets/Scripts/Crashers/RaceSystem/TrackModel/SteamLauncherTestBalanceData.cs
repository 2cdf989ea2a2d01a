using UnityEngine;
using System.Linq;
using Happy.Types;

namespace Crashers
{

	/// <summary>
	/// Fixed launcher values for tests. MaximumVehiclePower keeps its default.
	/// </summary>
	public class SteamLauncherTestBalanceData : SteamLauncherBalanceData
	{
        public SteamLauncherTestBalanceData()
        {
            // how quick the steam heat gets up
            SteamFillupSpeed = 2.0f;
            // how quick the steam heat goes back down
            SteamSinkSpeed = 0.35f;
            // determines how big boost will be for perfect launch
            PerfectLaunchBoostAcceleration = 125.0f;
            // determines how big boost will be for good launch
            GoodLaunchBoostAcceleration = 50.0f;

            // setting boundaries for results of launch, miss is outside of good or perfect
            MissedRange = new Range (0f, 1f);
            GoodRange = new Range (0.5f, 0.9f);
            // Perfect lies inside Good, so Good pays out only for 0.5–0.7 and 0.8–0.9.
            PerfectRange = new Range (0.7f, 0.8f);
        }
	}
}
