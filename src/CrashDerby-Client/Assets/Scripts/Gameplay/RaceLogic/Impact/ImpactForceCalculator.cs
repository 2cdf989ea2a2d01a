/*
 * Derives a car's impact force values from its CarStats. The static maximum combines a stat-scaled
 * base force with a speed term, and it is cached until Reset. Gear shifts and the launch each take
 * a share of the non-speed part of that maximum, scaled by how well they were timed. The race
 * maximum is cached as well and is virtual, so a subclass can replace how it is derived.
 */
using UnityEngine;
using System;

namespace Crashers
{
	/// <summary>
	/// Calculator bound to one CarStats instance, given at construction.
	/// </summary>
	public class ImpactForceCalculator
	{
		protected CarStats Stats;

		/// <summary>
		/// Cache flag and value for CalculateStaticImpactForceMax. Changes to Stats are not seen
		/// until Reset is called.
		/// </summary>
		bool StaticImpactForceIsCalculated;
		float StaticImpactForce;

		protected bool ImpactForceRaceIsCalculated;
		protected float ImpactForceMaxRace;

		public ImpactForceCalculator (CarStats stats)
		{
			Stats = stats;
		}

		/// <summary>
		/// Clears both caches so the next calls recompute from the current Stats.
		/// </summary>
		public void Reset ()
		{
			StaticImpactForceIsCalculated = false;
			ImpactForceRaceIsCalculated = false;
		}

		public virtual float CalculateStaticImpactForceMax () {
			if (!StaticImpactForceIsCalculated) {
				// Each stat adds a linear factor. With BaseIF 100, Armor 10, ArmorInfluence 0.02,
				// and Power and Handling at 0, the armor part is 1.2, the other parts are 1, the
				// speed term is 0, and the result is 120.
				var armorPart = 1f + Stats.Armor * Stats.ArmorInfluence;
				var speedPart = 1f + Stats.Power * Stats.PowerInfluence;
				var handlingPart = 1f + Stats.Handling * Stats.HandlingInfluence;

				StaticImpactForce =	Stats.BaseIF * armorPart * speedPart * handlingPart + CalculateMaxSpeedImpactForce ();
				StaticImpactForceIsCalculated = true;
			}

			return StaticImpactForce;
		}

		public virtual float CalculateImpactForceMaxRace () {
			if (!ImpactForceRaceIsCalculated) {
				// Sets ImpactForce on a clone of Stats to ImpactForceMaxStatic, and caches that
				// value as the race maximum until Reset.
				var raceStats = Stats.Clone ();
				raceStats.ImpactForce = raceStats.ImpactForceMaxStatic;

				float sumOfImpactForces = 0;

				// crash impact force
				sumOfImpactForces += raceStats.ImpactForce;

				ImpactForceMaxRace = sumOfImpactForces;

				// summary is done
				ImpactForceRaceIsCalculated = true;
			}

			return ImpactForceMaxRace;
		}

		/// <summary>
		/// Linear in both duration and count: 5 per second over 2 seconds with count 3 gives 30.
		/// </summary>
		public float CalculateAdditionalImpactForceOverTime (CarStats stats, float durationInSeconds, int count)
		{
			return CalculateAdditionalImpactForceOverTime (stats, durationInSeconds) * count;
		}

		public float CalculateAdditionalImpactForceOverTime (CarStats stats, float durationInSeconds)
		{
			return stats.AdditionalImpactForcePerSecond * durationInSeconds;
		}

		public float CalculateGearShiftImpactForce (GearShiftTiming timing, int gearShift)
		{
			// Subtracting the speed term leaves only the stat-scaled base force.
			var maxIF = CalculateStaticImpactForceMax () - CalculateMaxSpeedImpactForce ();
			var gearShiftImpactFactorSum = Stats.GetGearShiftPointSum ();
			var gearShiftSuccessMultiplier = GetGearShiftSuccessMultiplier (timing);
			var currentGearShiftImpactFactor = Stats.GearShiftCurve [gearShift].Value;
			var launchBonus = Stats.LaunchBonus;
			var startingIF = Stats.StartingIF;

			// The share of maxIF above the starting fraction is split across the gear shift points
			// plus the launch bonus. With maxIF 100, StartingIF 0.2, point sum 7 and LaunchBonus
			// 1, that is 10 per point, so curve factor 2 with a Good shift yields 10. gearShift
			// indexes GearShiftCurve.
			var impactForceGearShift = currentGearShiftImpactFactor * (maxIF * (1f - startingIF) / (gearShiftImpactFactorSum + launchBonus)) * gearShiftSuccessMultiplier;
			return impactForceGearShift;
		}

		/// <summary>
		/// Early and Late give nothing, Good gives half and Perfect gives the full share; any other
		/// value throws NotImplementedException.
		/// </summary>
		float GetGearShiftSuccessMultiplier (GearShiftTiming timing)
		{
			float multiplier = 0f;

			switch (timing) {
			case GearShiftTiming.Early:
			case GearShiftTiming.Late:
				multiplier = 0f;
				break;
			case GearShiftTiming.Good:
				multiplier = 0.5f;
				break;
			case GearShiftTiming.Perfect:
				multiplier = 1f;
				break;
			default:
				throw new NotImplementedException ("No Gearshift Timing implemented for: " + timing.ToString ());
			}
			return multiplier;
		}

		public float CalculateLaunchImpactForce (SteamLauncherTiming timing)
		{
			var launchBonus = Stats.LaunchBonus;
			var startingIF = Stats.StartingIF;
			var maxIF = CalculateStaticImpactForceMax () - CalculateMaxSpeedImpactForce ();
			var successMultiplier = GetLaunchSuccessMultiplier (timing);
			var gearShiftImpactFactorSum = Stats.GetGearShiftPointSum ();

			// Uses the same per-point share as gear shifts, weighted by LaunchBonus instead of a
			// curve factor.
			var impactForceLaunch = launchBonus * (maxIF * (1f - startingIF) / (gearShiftImpactFactorSum + launchBonus)) * successMultiplier;
			return impactForceLaunch;
		}

		/// <summary>
		/// Missed gives 0, Good 0.5 and Perfect 1; any other value throws NotImplementedException.
		/// </summary>
		float GetLaunchSuccessMultiplier (SteamLauncherTiming timing)
		{
			float multiplier = 0f;

			switch (timing) {
			case SteamLauncherTiming.Missed:
				multiplier = 0f;
				break;
			case SteamLauncherTiming.Good:
				multiplier = 0.5f;
				break;
			case SteamLauncherTiming.Perfect:
				multiplier = 1f;
				break;
			default:
				throw new NotImplementedException ("No Launch Timing implemented for: " + timing.ToString ());
			}
			return multiplier;
		}

		/// <summary>
		/// Virtual so a subclass can supply a fixed speed term. The static maximum, and with it the
		/// gear shift and launch shares, depend on this value.
		/// </summary>
		public virtual float CalculateMaxSpeedImpactForce ()
		{
			return Stats.Power * Stats.SpeedInfluence * Stats.BaseIF;
		}

		/// <summary>
		/// Scales the speed term linearly, giving half of it at 0.5; the distance is not clamped.
		/// </summary>
		public float CalculateSpeedImpactForce (float normalizedDistance) {
			return CalculateMaxSpeedImpactForce () * normalizedDistance;
		}

	}

}
