/*
 * Per-crash values derived from the two cars' impact forces and the active weight class's balance
 * data. Damage combines the difference and the sum of the forces, is normalized against
 * ImpactForceMax and is then bucketed into an intensity. Every value is recomputed on each read.
 */
using UnityEngine;

using Happy.Extensions;

namespace Crashers {
	public class DynamicCrashValues
	{
		public WeightClass ActiveWeightClass;
		public WeightclassBalanceData WeightClassBalanceData;
		public float PlayerImpactForce;
		public float EnemyImpactForce;
		private string LOG_TAG = "DynamicCrashValues";

		public DynamicCrashValues(float playerImpactForce,  float enemyImpactForce, WeightClass weightClass, WeightclassBalanceData data)
		{
			WeightClassBalanceData = data;
			EnemyImpactForce = enemyImpactForce;
			PlayerImpactForce = playerImpactForce;
			ActiveWeightClass = weightClass;
		}

		public float ImpactForcesDifference {
			get {
				return Mathf.Abs(PlayerImpactForce - EnemyImpactForce);
			}
		}

		public float ImpactForcesSum {
			get {
				return PlayerImpactForce + EnemyImpactForce;
			}
		}

		/// <summary>
		/// Example: player 30 and enemy 10 give difference 20 and sum 40. With DifferenceInfluence
		/// 0.5 and SumInfluence 0.25 the damage is 10 + 10 = 20, and with ImpactForceMax 40 the
		/// normalized value is 0.5.
		/// </summary>
		public float CrashDamageValue {
			get {
                
				float damage = ImpactForcesDifference * WeightClassBalanceData.DifferenceInfluence
				               + ImpactForcesSum * WeightClassBalanceData.SumInfluence;
				return damage;
			}
		}

		public float CrashDamageValueNormalized {
			get {
				return Mathf.Clamp01(CrashDamageValue / WeightClassBalanceData.ImpactForceMax);
			}
		}

		/// <summary>
		/// Winner values equal the general ones, and both normalized forms are clamped to 0..1.
		/// </summary>
		public float CrashWinnerDamageValue {
			get { return CrashDamageValue; }
		}

		public float CrashWinnerDamagValueNormalized {
			get {
				return Mathf.Clamp01(CrashWinnerDamageValue / WeightClassBalanceData.ImpactForceMax);
			}
		}

		/// <summary>
		/// Returns 0, 1 or 2 by comparing the normalized damage with the small and medium maxima;
		/// for example, 0.5 with maxima 0.3 and 0.7 gives 1. Each read writes a log line.
		/// </summary>
		public int CrashIntensity 
		{
			get {
                
				if (CrashDamageValueNormalized < WeightClassBalanceData.CrashIntensitySmallMaxIntensity) {
					Happy.Feedback_.Feedback.Log (LOG_TAG, "Choose small intensity");
					return 0;
				} else if (CrashDamageValueNormalized < WeightClassBalanceData.CrashIntensityMediumMaxIntensity) {
					Happy.Feedback_.Feedback.Log (LOG_TAG, "Choose medium intensity");
					return 1;
				} else {
					Happy.Feedback_.Feedback.Log (LOG_TAG, "Choose heavy intensity");
					return 2;
				}
			}
		}
	}
}
