/*
 * Serializable tuning values for one weight class. They cover stat caps, impact force limits, stat
 * influences, launch and starting impact shares, crash intensity bounds, reduction settings,
 * opponent difficulty thresholds, blend shape damage ranges and AI impact force scaling.
 */
using System;

namespace Crashers
{
	[Serializable]
	public class WeightclassBalanceData	
	{
		public int MaxBaseIF;
		public int MaxArmor;
		public int MaxPower;
		public int MaxHandling;
		public int ImpactForceMaxStatic;
		public int ImpactForceMax;

		public float ArmorInfluence;
		public float PowerInfluence;
		public float SpeedInfluence;
		public float HandlingInfluence;
		public float LaunchBonus;
		public float StartingIF;

		public float SumInfluence;
		public float DifferenceInfluence;
		public float Dividend;

		public float CrashIntensitySmallMaxIntensity;
		public float CrashIntensityMediumMaxIntensity;

		public float ReductionMultiplier;
		public float ReductionMinimum;

		public float OpponentDifficultyHardThreshold;
		public float OpponentDifficultyMiddleThreshold;
		public float OpponentDifficultyEasyThreshold;

		public float BlendshapeDamageInMin;
		public float BlendshapeDamageInMax;
		public float BlendshapeDamageOutMin;
		public float BlendshapeDamageOutMax;
		public float ArmorHealthInfluence;

		public float AiImpactForceMinScale;
		public float AiImpactForceMaxScale;
		public float AiImpactForceRandomSkew;

	}
}
