/*
 * Holds tunable steam launcher settings: fill and sink rates, the power used to normalise car
 * power, launch boost accelerations, and the value ranges that SteamLauncherHandler reads to grade
 * a launch as perfect, good or missed.
 */
using UnityEngine;
using System.Linq;
using Happy.Types;

namespace Crashers
{
    public class SteamLauncherBalanceData
    {
        public SteamLauncherBalanceData ()
        {
        }

        public float SteamFillupSpeed { get; set; }

        public float SteamSinkSpeed { get; set; }

        public float PerfectLaunchBoostAcceleration { get; set; }

        public float GoodLaunchBoostAcceleration { get; set; }

        public float MaximumVehiclePower { get; set; }

        public Range PerfectRange { get; set; }

        public Range GoodRange { get; set; }

        public Range MissedRange { get; set; }
    }
}
