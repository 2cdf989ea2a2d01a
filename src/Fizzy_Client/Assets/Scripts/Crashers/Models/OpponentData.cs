/*
 * Describes a race opponent and estimates how much impact force it can reach. The copy constructor
 * is where the working state is built. It rebuilds a CarConfig from balance data for the car id,
 * adds the crash damage modifier and fills power-up icons and categories. It then swaps in an
 * OpponentImpactForceCalculator seeded with ImpactForceMAX and ImpactForceSPEED and builds an
 * OpponentBehaviour from the definition. The estimate methods each run a calculator on a clone of
 * those stats and weight launch and gear shift results by the behaviour values. GetDifficulty
 * compares ImpactForceMAX with a player's impact force through weight-class thresholds.
 */
using System;
using System.Collections.Generic;
using Happy.Facebook;
using Zenject;
using Happy.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Crashers
{
    [JsonConverter(typeof(ZenjectCreationConverter<OpponentData>))]
    public class OpponentData
    {
        public CarConfig CarConfig;
        public string CarId;
        public string AssetId;
        public float ImpactForceMAX;
        public float ImpactForceSPEED;
        public List<PowerUpInfo> Powerups;
        public string PilotId;
        public string BossId;
        public string Name;
        public string ImgId;
        public FacebookUser FacebookUser;
        public float AdditionalCrashDamageMultiplier;
        public OpponentDefinition EnemyDefinition;
        public float EnemySkillValue;
        public OpponentBehaviour Behaviour;

        /// <summary>
        /// Zenject fills the injected fields after construction; the copy constructor takes them
        /// from the source instead.
        /// </summary>
        [Inject]
		public IBalanceDataProvider BalanceDataProvider;

		[Inject]
		public Crashers.PowerUps.PowerUpFactory PowerUpFactory;

        [Inject]
        public IUnlockSystem<UnlockId> UnlockSystem;

        [Inject]
        private UserAccount UserAccount;

        [Inject]
        public OpponentData()
        {
        }

        /// <summary>
        /// The dependencies must be copied before the CarConfig is built, because that build reads
        /// BalanceDataProvider, UnlockSystem and UserAccount from this instance. Powerups is the
        /// same list as the source's, so the icon and category writes below also change the
        /// source's entries.
        /// </summary>
        public OpponentData(OpponentData other)
        {
            this.ImpactForceMAX = other.ImpactForceMAX;
            this.ImpactForceSPEED = other.ImpactForceSPEED;
            this.CarId = other.CarId;
            this.AssetId = other.AssetId;
            this.Powerups = other.Powerups;
            this.EnemyDefinition = other.EnemyDefinition;
            this.EnemySkillValue = other.EnemySkillValue;
            this.Name = other.Name;
            this.ImgId = other.ImgId;
            this.PilotId = other.PilotId;
            this.BossId = other.BossId;
            this.FacebookUser = other.FacebookUser;
            this.AdditionalCrashDamageMultiplier = other.AdditionalCrashDamageMultiplier;
			this.BalanceDataProvider = other.BalanceDataProvider;
			this.PowerUpFactory = other.PowerUpFactory;
            this.UnlockSystem = other.UnlockSystem;
            this.UserAccount = other.UserAccount;

            // The config starts from balance data for CarId, not from other's CarConfig.
            CarConfigValues configValues = new CarConfigValues(other.CarId, BalanceDataProvider.CarBaseValues[other.CarId]);
            CarConfig = new CarConfig(configValues, BalanceDataProvider, UnlockSystem, UserAccount);
            CarConfig.Stats.AddStatMod(new StatMod(StatId.AdditionalCrashDamageMultiplier, StatModType.BaseFlat, other.AdditionalCrashDamageMultiplier));

            CarConfig.AssetId = AssetId;

            // Each power-up takes its icon and category from balance data keyed by its id.
            foreach (PowerUpInfo powerUp in Powerups)
            {
                PowerUpBalanceData balanceData = BalanceDataProvider.PowerUps[powerUp.Id];
                powerUp.IconId = balanceData.IconId;
                powerUp.Category = balanceData.Category;
            }

            // Replacing the calculator makes ImpactForceMaxStatic on these stats use the
            // opponent's fixed values.
            OpponentImpactForceCalculator newImpForceCalc = new OpponentImpactForceCalculator(CarConfig.Stats, ImpactForceMAX, ImpactForceSPEED);
            CarConfig.Stats.OverrideImpactForceCalculator(newImpForceCalc);
            Behaviour = new OpponentBehaviour(other.EnemyDefinition);
        }

        /// <summary>
        /// Runs a plain ImpactForceCalculator on a clone and returns the gap between the race
        /// maximum and the static maximum.
        /// </summary>
        public float GetTotalPowerUpImpactForce()
        {
            ImpactForceCalculator sumCalc = new ImpactForceCalculator(CarConfig.Stats.Clone());
            return (sumCalc.CalculateImpactForceMaxRace() - sumCalc.CalculateStaticImpactForceMax());
        }

        /// <summary>
        /// Loops i from 1 to 5. Gear shift i-1 at perfect timing is weighted by behaviour entry i,
        /// so GSM1 weights the first shift and GSM5 the fifth.
        /// </summary>
        public float GetTotalGearShiftImpactForce()
        {
            OpponentImpactForceCalculator impForceCalculator = new OpponentImpactForceCalculator(CarConfig.Stats.Clone(), ImpactForceMAX, ImpactForceSPEED);
            float totalGSMImpactForce = 0;
            for (int i = 1; i < OpponentDefinition.DEFINITION_LENGTH; i++)
            {
                float gsmImpactForce = impForceCalculator.CalculateGearShiftImpactForce(GearShiftTiming.Perfect, i - 1);
                float definitionMultiplier = Behaviour.GetGearShiftMomentDefinition(i);
                totalGSMImpactForce += gsmImpactForce * definitionMultiplier;
            }
            return totalGSMImpactForce;
        }

        /// <summary>
        /// Perfect-timing launch force, scaled by the Launch behaviour value.
        /// </summary>
        public float GetTotalLaunchImpactForce()
        {
            OpponentImpactForceCalculator impForceCalculator = new OpponentImpactForceCalculator(CarConfig.Stats.Clone(), ImpactForceMAX, ImpactForceSPEED);
            return impForceCalculator.CalculateLaunchImpactForce(SteamLauncherTiming.Perfect) * Behaviour.GetLaunchDefintion();
        }

        /// <summary>
        /// Adds the launch, gear shift and power-up parts plus ImpactForceSPEED as a whole-race
        /// estimate.
        /// </summary>
        public float GetTotalRaceImpactForce()
        {
            float launchImpForce = GetTotalLaunchImpactForce();
            float GSMImpactForce = GetTotalGearShiftImpactForce();
            float puImpactForce = GetTotalPowerUpImpactForce();

            return (launchImpForce + GSMImpactForce + puImpactForce + ImpactForceSPEED);
        }

        public float GetMaxRaceImpactForce()
        {
            OpponentImpactForceCalculator impForceCalculator = new OpponentImpactForceCalculator(CarConfig.Stats.Clone(), ImpactForceMAX, ImpactForceSPEED);
            float maxRaceIF = impForceCalculator.CalculateImpactForceMaxRace();
            return maxRaceIF;
        }

        /// <summary>
        /// The order is hard, middle, easy, matching the checks in GetDifficulty. The key is the
        /// weight class enum name.
        /// </summary>
        public float[] GetDifficultyThresholds()
        {
            WeightclassBalanceData weightclassBalanceData = BalanceDataProvider.WeightclassBalanceData[this.CarConfig.WeightClass.ToString()];
            return new float[]{
                weightclassBalanceData.OpponentDifficultyHardThreshold,
                weightclassBalanceData.OpponentDifficultyMiddleThreshold,
                weightclassBalanceData.OpponentDifficultyEasyThreshold
            };
        }

        public OpponentDifficulty GetDifficulty(CarConfig playerCarConfig)
        {
            return GetDifficulty(playerCarConfig.CalculateTotalImpactForceFromCarConfig(PowerUpFactory));
        }

        /// <summary>
        /// Each test is the opponent's max minus the threshold percent of the player's force,
        /// checked hardest first. For example, max 1200, player 1000 and thresholds 130, 110, 90
        /// give -100, 100 and 300, so the result is Hard. A test of exactly 0 does not count, so
        /// equality falls to the next level.
        /// </summary>
        public OpponentDifficulty GetDifficulty(float playerIF)
        {
            float maxIF = ImpactForceMAX;
            float[] testValues = new float[3];
            float[] thersholds = GetDifficultyThresholds();

            for (int i = 0; i < thersholds.Length; i++)
            {
                testValues[i] = maxIF - (((float)thersholds[i]) / 100.0f) * playerIF;
            }

            if (testValues[0] > 0)
                return OpponentDifficulty.VeryHard;
            if (testValues[1] > 0)
                return OpponentDifficulty.Hard;
            if (testValues[2] > 0)
                return OpponentDifficulty.Normal;

            return OpponentDifficulty.Easy;
        }
    }

    /// <summary>
    /// Holds the six definition values in index order: 0 is the launch weight and 1 to 5 are the
    /// gear shift weights. An index outside 0 to 5 throws from the list.
    /// </summary>
    public class OpponentBehaviour
    {
        private List<float> Behaviour;

        public OpponentBehaviour(OpponentDefinition definition)
        {
            Behaviour = new List<float>();

            for (int i = 0; i < OpponentDefinition.DEFINITION_LENGTH; i++)
            {
                Behaviour.Add(definition.GetSpecificBehaviour(i));
            }
        }

        public float GetLaunchDefintion()
        {
            return Behaviour[0];
        }

        public float GetGearShiftMomentDefinition(int GSM)
        {
            return Behaviour[GSM];
        }
    }

    /// <summary>
    /// DEFINITION_LENGTH matches the six cases in GetSpecificBehaviour; any other index throws.
    /// </summary>
    public class OpponentDefinition
    {
        public const int DEFINITION_LENGTH = 6;
        public float Launch;
        public float GSM1;
        public float GSM2;
        public float GSM3;
        public float GSM4;
        public float GSM5;

        public float GetSpecificBehaviour(int behaviour)
        {
            switch (behaviour)
            {
                case 0:
                    return Launch;
                case 1:
                    return GSM1;
                case 2:
                    return GSM2;
                case 3:
                    return GSM3;
                case 4:
                    return GSM4;
                case 5:
                    return GSM5;
                default:
                    throw new Exception("Unhandled specific behaviour: " + behaviour);
            }
        }
    }
}
