/*
 * Builds placeholder car data with fixed values: empty config values for a car id, base stats with
 * an acceleration curve, and a sample power-slot upgrade serialized to JSON. GetInstance wraps the
 * config values in a CarConfig with a fresh unlock system and a null user account. GetJson
 * serializes that CarConfig.
 */
using Happy.Utils;

namespace Crashers
{
    public static class DummyCarConfig
    {
        public static string GetJson(IBalanceDataProvider balanceDataProvider)
        {
            return JsonUtils.ToJson(GetInstance(balanceDataProvider));
        }

        public static CarConfig GetInstance(IBalanceDataProvider balanceDataProvider)
        {
            CarConfigValues configValues = GetConfigValues();
            return new CarConfig(configValues, balanceDataProvider, new UnlockSystem<UnlockId>(), null);
        }

        /// <summary>
        /// Every collection is set to an empty instance rather than left null.
        /// </summary>
        public static CarConfigValues GetConfigValues()
        {
            CarConfigValues configValues = new CarConfigValues();
            configValues.CarId = "DummyCar";
            configValues.InstalledUpgrades = new System.Collections.Generic.Dictionary<CarUpgrade.SlotType, int>();
            configValues.InstalledSponsor = new SponsorInfo();
            configValues.UnlockedItems = new System.Collections.Generic.List<PowerItem>();

            return configValues;
        }

        /// <summary>
        /// The stats get their own TimeProvider. Armor, BaseIF, Handling, Power, the two
        /// acceleration multipliers and WeightDividend are set, and CarHealth holds one default
        /// entry.
        /// </summary>
        public static CarBaseValues GetBaseValues()
        {
            CarBaseValues baseValues = new CarBaseValues();
            baseValues.AssetId = "Degoryan_Level_0";
            baseValues.Stats = new CarStats(new TimeProvider());
            baseValues.Stats.Armor = 110;
            baseValues.Stats.BaseIF = 1000;
            baseValues.Stats.Handling = 1;
            baseValues.Stats.Power = 100;
            baseValues.AvailableSponsors = new System.Collections.Generic.List<SponsorInfo>();
            baseValues.Stats.MaxAccelerationMultiplier = 0.1f;
            baseValues.Stats.MaxAccelerationSpeedMultiplier = 1f;
            baseValues.Stats.WeightDividend = 1000;
            baseValues.PowerUps = new System.Collections.Generic.List<PowerUpInfo>();

            baseValues.AccelerationCurve = new AccelerationCurve();
            baseValues.AccelerationCurve.Damping = 0.25f;
            baseValues.AccelerationCurve.Offset = 0.05f;
            baseValues.AccelerationCurve.Height = 0;
            baseValues.WeightClass = WeightClass.Middle;

            baseValues.CarHealth = new System.Collections.Generic.List<CarHealth>();
            baseValues.CarHealth.Add(new CarHealth());

            return baseValues;
        }
    }

    /// <summary>
    /// Mirrors the JSON shape of an upgrade, including car id, slot and max level, which CarUpgrade
    /// excludes from JSON, to produce sample upgrade text.
    /// </summary>
    public class DummyCarUpgrade
    {
        public string CarId { get; set; }
        public CarUpgrade.SlotType Slot { get; set; }
        public int Level { get; set; }
        public int MaxLevel { get; set; }
        public System.Collections.Generic.List<StatMod> StatMods { get; set; }
        public Price Cost;

        /// <summary>
        /// Fills one level-1 power-slot upgrade with four BaseFlat mods on Armor, BaseIF, Power and
        /// Handling, and returns it as JSON.
        /// </summary>
        public static string GetJson()
        {
            DummyCarUpgrade upgrade = new DummyCarUpgrade();
            upgrade.CarId = "Degoryan";
            upgrade.Slot = CarUpgrade.SlotType.Power;
            upgrade.Level = 1;
            upgrade.MaxLevel = 1;
            upgrade.Cost = new Price(70, 0);
            upgrade.StatMods = new System.Collections.Generic.List<StatMod>()
			{
				new StatMod(StatId.Armor, StatModType.BaseFlat, 10),
				new StatMod(StatId.BaseIF, StatModType.BaseFlat, 20),
				new StatMod(StatId.Power, StatModType.BaseFlat, 5),
				new StatMod(StatId.Handling, StatModType.BaseFlat, 5)
			};

            return JsonUtils.ToJson(upgrade);
        }
    }
}
