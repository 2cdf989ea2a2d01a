/*
 * Impact force calculator for opponents. It uses fixed maximum and speed values given at
 * construction instead of deriving them from stats. Its static maximum is their sum, which also
 * becomes the cached race maximum. Through virtual dispatch, the base class's gear shift and
 * launch shares use maxIf as their non-speed part.
 */
using UnityEngine;

namespace Crashers
{
	public class OpponentImpactForceCalculator : ImpactForceCalculator
	{
		float OpponentImpactForceMax;
		float OpponentImpactForceSpeed;

		public OpponentImpactForceCalculator (CarStats stats, float maxIf, float speedIf) : base(stats)
		{
			OpponentImpactForceMax = maxIf;
			OpponentImpactForceSpeed = speedIf;
		}

		/// <summary>
		/// Not cached and unaffected by Reset, since it only adds two fixed values.
		/// </summary>
		public override float CalculateStaticImpactForceMax () {
			return OpponentImpactForceMax + OpponentImpactForceSpeed;
		}

		public override float CalculateImpactForceMaxRace () {
			if (!ImpactForceRaceIsCalculated) {
				var raceStats = Stats.Clone ();
				raceStats.ImpactForce = CalculateStaticImpactForceMax ();

				float sumOfImpactForces = 0;

				// crash impact force
				sumOfImpactForces += raceStats.ImpactForce;

				ImpactForceMaxRace = sumOfImpactForces;

				// summary is done
				ImpactForceRaceIsCalculated = true;
			}

			return ImpactForceMaxRace;
		}

		public override float CalculateMaxSpeedImpactForce () {
			return OpponentImpactForceSpeed;
		}
	}
}
