/*
 * Builds a car's runtime configuration from saved per-car values and balance data. Base values are
 * looked up by CarId and their stats cloned. Installed upgrade levels are then applied as stat
 * mods, the next upgrade level per slot is collected, and equipped power-ups from the user account
 * add scaled stat mods. SetupNonBaseValues zeroes per-race stats and copies weight-class
 * influences; it needs WeightClass and GearShiftCurve set first, and Clone reruns it. Equals
 * compares car id, asset id and installed upgrade levels rather than references.
 */
using System.Collections.Generic;
using UnityEngine;
using Crashers.PowerUps;
using Happy.Extensions;
namespace Crashers
{
    public class CarConfig
    {
        private const string LOG_TAG = "CarConfig";
        /// <summary>
        /// Parameterless constructor that leaves every field at its default; the attribute makes
        /// the compiler warn at each use.
        /// </summary>
        [System.Obsolete("Use CarConfigValues + BalanceData constructor instead")]

		public CarConfig () {}
        /// <summary>
        /// Copies only AssetId from other; every other field keeps its default value.
        /// </summary>
        public CarConfig(CarConfig other)
        {
            this.AssetId = other.AssetId;
        }

        public CarConfig(CarConfigValues config, IBalanceDataProvider balanceDataProvider, IUnlockSystem<UnlockId> unlockSystem, UserAccount userAccount)
        {
            CarBaseValues carBaseValues = balanceDataProvider.CarBaseValues[config.CarId];
            // Placeholder armor mod with value -1, kept until an equipped power-up supplies an
            // Armor mod below.
            ArmourStatMod = new StatMod(StatId.Armor, StatModType.BaseFlat, -1);
            CarId = config.CarId;
            IsNew = config.IsNew;
            AssetId = carBaseValues.AssetId;
            // Upgrade and power-up mods below are added to this Clone() result, not to
            // carBaseValues.Stats.
            Stats = carBaseValues.Stats.Clone();
            ManufacturerId = carBaseValues.ManufacturerId;
            AccelerationCurve = carBaseValues.AccelerationCurve;
            Costs = carBaseValues.Cost;
            // Reads config's installed levels to pick, per slot, the upgrade one level above what
            // is installed.
            AvailableUpgrades = GetAvailableUpgrades(config, balanceDataProvider);
            InstalledUpgrades = config.InstalledUpgrades;
            // Must run after CarId and InstalledUpgrades are assigned, because it iterates
            // InstalledUpgrades and indexes upgrade data by CarId.
            ApplyInstalledUpgrades(balanceDataProvider);

            FollowCameraAssetId = carBaseValues.FollowCameraAssetId;
            CameraAnimationSettings = carBaseValues.CarAnimationSettings;

            // A null or empty RequiredUnlock means always unlocked. Otherwise the string is parsed
            // as an UnlockId member name, and Enum.Parse throws ArgumentException if it names no
            // member.
            Unlocked = string.IsNullOrEmpty(carBaseValues.RequiredUnlock) ||
                unlockSystem.IsUnlocked((UnlockId)System.Enum.Parse(typeof(UnlockId), carBaseValues.RequiredUnlock));

            WeightClass = carBaseValues.WeightClass;

            CarDealerPriority = carBaseValues.CarDealerPriority;
            CarDealerVisibility = carBaseValues.CarDealerVisibility;

            GearShiftCurve = carBaseValues.GearShiftCurve;
            // Placed after WeightClass and GearShiftCurve are set, since it reads both.
            SetupNonBaseValues(balanceDataProvider);

            // Snapshot of BaseIF after upgrades but before the power-up mods that follow.
            ImpactForceAfterUpgradesBeforePowerups = Stats.BaseIF;

            // With no user account, no power-up mods are applied.
            if (userAccount != null)
            {
                foreach (var powerUpId in userAccount.EquippedPowerups.Values)
                {
                    // Every equipped power-up id must have an entry in the balance PowerUps data.
                    PowerUpBalanceData _PowerUpBalanceData = balanceDataProvider.PowerUps[powerUpId];

                    for (int i = 0; i < _PowerUpBalanceData.PowerUpEffects.Count; i++)
                    {
                        for (int j = 0; j < _PowerUpBalanceData.PowerUpEffects[i].StatMods.Count; j++)
                        {
                            StatMod _statMod = _PowerUpBalanceData.PowerUpEffects[i].StatMods[j];

                            // For BaseIF, Armor and Handling the mod value is treated as a
                            // percentage of the current stat. For example, stat 200 with mod value
                            // 10 adds 20. Mods for any StatId not handled in these branches are
                            // skipped.
                            if (_statMod.StatId == StatId.BaseIF || _statMod.StatId == StatId.Armor
                             || _statMod.StatId == StatId.Handling)
                            {
                                float statValue = Stats.GetStatValue(_statMod.StatId);
                                _statMod.Value = (statValue / 100) * _statMod.Value;
                                Stats.AddStatMod(_statMod);
                                if (_statMod.StatId == StatId.Armor)
                                {
                                    // The last Armor mod seen across all equipped power-ups
                                    // replaces the placeholder.
                                    ArmourStatMod = _statMod;
                                }
                            }
                            else if (_statMod.StatId == StatId.Ped ||
                                _statMod.StatId == StatId.Tranny)
                            {
                                // Ped and Tranny mods are added with their value unchanged.
                                Stats.AddStatMod(_statMod);
                            }
                            else if (_statMod.StatId == StatId.LaneshiftDurationMultiplier)
                            {
                                var laneShiftDur = Stats.LaneShiftDurationMultiplier;
                                // Example: multiplier 1.0 and mod value 20 give 1.0 - (1.0 / 200)
                                // * 20 = 0.9, so the value is halved before being applied as a
                                // percentage reduction.
                                _statMod.Value = laneShiftDur - (laneShiftDur / 200) * _statMod.Value;
                                Stats.AddStatMod(_statMod);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so stats, the acceleration curve, the gear
        /// curve and both dictionaries are replaced with copies below. CarUpgrade objects inside
        /// the new AvailableUpgrades dictionary are still the original's instances.
        /// </summary>
        public CarConfig Clone(IBalanceDataProvider balanceDataProvider)
        {
            CarConfig clone = MemberwiseClone() as CarConfig;
            clone.Stats = Stats.Clone();
            if (AccelerationCurve != null) clone.AccelerationCurve = new AccelerationCurve(AccelerationCurve);
            if (GearShiftCurve != null) clone.GearShiftCurve = new List<GearShiftCurvePoint>(GearShiftCurve);
            if (AvailableUpgrades != null) clone.AvailableUpgrades = new Dictionary<CarUpgrade.SlotType, CarUpgrade>(AvailableUpgrades);
            if (InstalledUpgrades != null) clone.InstalledUpgrades = new Dictionary<CarUpgrade.SlotType, int>(InstalledUpgrades);
            // Reapplies weight-class influences and zeroed bases onto the cloned Stats, which
            // would otherwise lack them.
            clone.SetupNonBaseValues(balanceDataProvider);
            return clone;
        }

        /// <summary>
        /// Zeroes the base of stats that start from nothing each race, then copies the six
        /// weight-class tuning values into Stats.
        /// </summary>
        public void SetupNonBaseValues(IBalanceDataProvider balanceDataProvider)
        {
            Stats.SetBaseValue(StatId.Ped, 0);
            Stats.SetBaseValue(StatId.Tranny, 0);
            Stats.SetBaseValue(StatId.ImpactForceSpeed, 0);
            Stats.SetBaseValue(StatId.ImpactForce, 0);
            Stats.SetBaseValue(StatId.AdditionalCrashDamageMultiplier, 0);
            Stats.GearShiftCurve = GearShiftCurve;

            // Weight-class data is keyed by the enum member's name, for example
            // WeightClass.ToString().
            Stats.ArmorInfluence = balanceDataProvider.WeightclassBalanceData[WeightClass.ToString()].ArmorInfluence;
            Stats.PowerInfluence = balanceDataProvider.WeightclassBalanceData[WeightClass.ToString()].PowerInfluence;
            Stats.HandlingInfluence = balanceDataProvider.WeightclassBalanceData[WeightClass.ToString()].HandlingInfluence;
            Stats.SpeedInfluence = balanceDataProvider.WeightclassBalanceData[WeightClass.ToString()].SpeedInfluence;
            Stats.LaunchBonus = balanceDataProvider.WeightclassBalanceData[WeightClass.ToString()].LaunchBonus;
            Stats.StartingIF = balanceDataProvider.WeightclassBalanceData[WeightClass.ToString()].StartingIF;
            Stats.AdditionalImpactForcePerSecond = 0;
        }

        /// <summary>
        /// Resets Stats, then zeroes the ImpactForceSpeed and ImpactForce bases again.
        /// </summary>
        public void Reset()
        {
            Stats.Reset();
            Stats.SetBaseValue(StatId.ImpactForceSpeed, 0);
            Stats.SetBaseValue(StatId.ImpactForce, 0);
        }

        /// <summary>
        /// Levels are cumulative: level n in a slot applies upgrade entries 0 to n-1. For example,
        /// Armor level 2 adds the mods of entries 0 and 1. Each level whose AssetId is non-null
        /// replaces AssetId, so the highest such level wins.
        /// </summary>
        private void ApplyInstalledUpgrades(IBalanceDataProvider balanceDataProvider)
        {
            foreach (var upgradeType in InstalledUpgrades)
            {
                var type = upgradeType.Key;

                for (var i = 0; i < upgradeType.Value; i++)
                {
                    CarUpgrade upgradeOfLevel = balanceDataProvider.CarUpgrades[CarId][type][i];
                    foreach (StatMod statMod in upgradeOfLevel.StatMods)
                    {
                        Stats.AddStatMod(statMod);
                    }
                    if (upgradeOfLevel.AssetId != null)
                    {
                        AssetId = upgradeOfLevel.AssetId;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the slot has a next level; a slot already at its highest level is absent.
        /// </summary>
        public bool IsUpgradeAvailable(CarUpgrade.SlotType slot)
        {
            return AvailableUpgrades.ContainsKey(slot);
        }

        private Dictionary<CarUpgrade.SlotType, CarUpgrade> GetAvailableUpgrades(CarConfigValues config, IBalanceDataProvider balanceDataProvider)
        {
            // Example: installed level 2 in a slot offers the upgrade with Level 3. A slot with no
            // installed entry counts as level 0 and offers Level 1. If no matching level exists,
            // the slot is left out.
            Dictionary<CarUpgrade.SlotType, List<CarUpgrade>> allUpgrades = balanceDataProvider.GetUpgradesForCar(config.CarId);
            Dictionary<CarUpgrade.SlotType, CarUpgrade> availableUpgrades = new Dictionary<CarUpgrade.SlotType, CarUpgrade>();

            foreach (var upgrades in allUpgrades)
            {
                var slot = upgrades.Key;
                var categoryUpgrades = upgrades.Value;
                var installedLevel = config.GetInstalledUpgradeLevel(slot);
                var upgradeToAdd = categoryUpgrades.Find(u => u.Level == installedLevel + 1);
                if (upgradeToAdd != null)
                {
                    availableUpgrades[slot] = upgradeToAdd;
                }
            }

            return availableUpgrades;
        }
        /// <summary>
        /// Runs the race impact-force calculation on Stats.Clone(), so the calculator gets a
        /// separate stats object from the one this config keeps.
        /// </summary>
        public float CalculateTotalImpactForceFromCarConfig(PowerUpFactory powerUpFactory)
        {
            CarConfig clone = this;
            ImpactForceCalculator calculator = new ImpactForceCalculator(clone.Stats.Clone());
            float impactForce = calculator.CalculateImpactForceMaxRace();
            return impactForce;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two configs are equal when CarId, AssetId and every installed slot level match, for
        /// example the same car with Armor 2 and Engine 1 in both. A slot present in only one
        /// config makes them unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CarConfig)
            {
                CarConfig carConfig = obj as CarConfig;

                bool valuesEqual = true;
                valuesEqual &= CarId == carConfig.CarId;
                valuesEqual &= AssetId == carConfig.AssetId;

                // Equal counts plus every key of this config found in the other means both
                // dictionaries hold the same slots.
                valuesEqual &= InstalledUpgrades.Count == carConfig.InstalledUpgrades.Count;

                if (valuesEqual)
                {
                    foreach (var upgradeType in InstalledUpgrades)
                    {
                        if (carConfig.InstalledUpgrades.ContainsKey(upgradeType.Key))
                        {
                            valuesEqual &= carConfig.InstalledUpgrades[upgradeType.Key] == upgradeType.Value;
                        }
                        else
                        {
                            valuesEqual = false;
                            break;
                        }
                    }
                }
                return valuesEqual;
            }
            // Anything that isn't a CarConfig, including null, falls back to reference equality
            // and returns false.
            return base.Equals(obj);
        }

        public string CarId;
        public string AssetId;
        public string ManufacturerId;

        public CarStats Stats;

        public AccelerationCurve AccelerationCurve;

        public bool IsNew;
        public Price Costs;

        /// <summary>
        /// Next purchasable upgrade per slot, as filled by GetAvailableUpgrades; slots at their
        /// highest level are absent.
        /// </summary>
        public Dictionary<CarUpgrade.SlotType, CarUpgrade> AvailableUpgrades;
        /// <summary>
        /// Upgrade level per slot; levels count entries applied from the balance upgrade list.
        /// </summary>
        public Dictionary<CarUpgrade.SlotType, int> InstalledUpgrades;
        public string FollowCameraAssetId;
        public string CameraAnimationSettings;

        public bool Unlocked;
        public WeightClass WeightClass;

        public float CarDealerPriority;
        public bool CarDealerVisibility;

        public float PowerSpeedInfluence;

        public List<GearShiftCurvePoint> GearShiftCurve;

        /// <summary>
        /// Armor mod from the last equipped power-up that had one, or the -1 placeholder.
        /// </summary>
        private StatMod ArmourStatMod;
        public float ImpactForceAfterUpgradesBeforePowerups;
        /// <summary>
        /// Subtracts the installed Armor level from the cost. For example, raceCost 10 with Armor
        /// level 3 gives 7. Without an Armor slot the cost is returned unchanged.
        /// </summary>
        public float RaceCostAfterArmor(float raceCost, float weightClassArmorInfluene)
        {
            int armorLevel = 0;
            if (InstalledUpgrades.ContainsKey(CarUpgrade.SlotType.Armor))
            {
                armorLevel = InstalledUpgrades[CarUpgrade.SlotType.Armor];
            }

            var costReducedByArmor = raceCost - armorLevel;

            return costReducedByArmor;
        }
    }

    /// <summary>
    /// Saved per-car state that the main CarConfig constructor expands using balance data.
    /// </summary>
    public class CarConfigValues
    {
        public string CarId;
        public Dictionary<CarUpgrade.SlotType, int> InstalledUpgrades;
        public List<PowerItem> UnlockedItems;

        public SponsorInfo InstalledSponsor;

        public bool IsNew = false;
        /// <summary>
        /// Leaves InstalledUpgrades and UnlockedItems null, so GetInstalledUpgradeLevel needs them
        /// assigned first.
        /// </summary>
        public CarConfigValues()
        {

        }
        /// <summary>
        /// Starts a car with empty upgrade and item collections, so every slot reads as level 0.
        /// </summary>
        public CarConfigValues(string carId, CarBaseValues baseValues)
        {
            CarId = carId;
            InstalledUpgrades = new Dictionary<CarUpgrade.SlotType, int>();
            UnlockedItems = new List<PowerItem>();
        }

        /// <summary>
        /// A slot missing from InstalledUpgrades reports level 0, the default passed here.
        /// </summary>
        public int GetInstalledUpgradeLevel(CarUpgrade.SlotType slotType)
        {
            return InstalledUpgrades.GetValueOrDefault(slotType, 0);
        }
    }
}
