/*
 * Holds the balance data loaded for the game as settable properties and answers lookups into it.
 * Assigning CarUpgrades runs SetupCarUpgrades, which stamps each upgrade with its car id, slot and
 * the highest level in its slot. The upgrade lookups layer on each other: GetUpgradesForCar, then
 * GetUpgradesForSlot, then GetUpgrade. A missing car or slot gives an empty collection, and a
 * missing level gives null. Material lookups search every group in MaterialFrontendData and throw
 * when an id is not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;

namespace Crashers
{
	public class BalanceDataProvider : IDisposable, IBalanceDataProvider
	{
		public Dictionary<string, FunnelData> MetricsFunnelData { get; set; }
		public GearShiftBalanceData GearShiftBalanceData { get; set; }
		public Dictionary<string, CarBaseValues> CarBaseValues { get; set; }
		public PlayerHealthBalanceData PlayerHealthBalanceData { get; set; }
		public Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> CarUpgrades
		{
			get { return _carUpgrades; }
			// The setter stores the dictionary it is given after changing its upgrades in place,
			// so callers that keep the original see the stamped values.
			set { _carUpgrades = SetupCarUpgrades(value);  }
		}
		private Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> _carUpgrades;
		public CampaignData CampaignData { get; set; }

		public CrashBalanceValues CrashBalanceData { get; set; }
		public DailyBonusBalanceData DailyBonusBalanceData { get; set; }
		public Dictionary<string, PowerUpBalanceData> PowerUps { get; set; }
		public Dictionary<string, SponsorBalanceData> Sponsors { get; set; }
		public Dictionary<string, TutorialRaceCounterData[]> TutorialRaceCounter { get; set; }
		public Dictionary<string, TutorialEntryPointData[]> TutorialEntryPoint { get; set; }
		public Dictionary<string, RaceData> RaceBalanceData { get; set; }
		public SteamLauncherBalanceData SteamLauncherBalanceData { get; set; }
		public PlayerExperienceBalanceData PlayerExperienceBalanceData { get; set; }
		public InteractableBalanceData InteractableBalanceData { get; set; }
		public Dictionary<string, WeightclassBalanceData> WeightclassBalanceData { get; set; }
		public Dictionary<string, ZoneBalanceData> ZoneBalanceData { get; set; }
		public MaterialDiscountBalanceData MaterialDiscountBalanceData { get; set; }
		public MaterialFrontendData MaterialFrontendData { get; set; }
		public List<SponsorInfo> AvailableSponsors { get; set; }
		public Dictionary<string, StoryData> StoryData { get; set; }
		public MultiplayerBalanceData MultiplayerBalanceData { get; set; }
		public Dictionary<string, MultiplayerDropTable> MPDropTables { get; set; }
		public List<GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood> AvailableVirtualGoods { get; set; }
		public List<IAPProduct> AvailableInAppPurchases { get; set; }

		#region Interface

		public Dictionary<CarUpgrade.SlotType, List<CarUpgrade>> GetUpgradesForCar(string carId)
		{
			Dictionary<CarUpgrade.SlotType, List<CarUpgrade>> upgradesForCar;

			// An unknown carId returns a new empty dictionary, so callers can chain lookups
			// without a null check.
			if (CarUpgrades.TryGetValue(carId, out upgradesForCar))
			{
				return upgradesForCar;
			}

			return new Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>();
		}

		public List<CarUpgrade> GetUpgradesForSlot(string carId, CarUpgrade.SlotType slotType)
		{
			List<CarUpgrade> slotUpgrades;

			if (GetUpgradesForCar(carId).TryGetValue(slotType, out slotUpgrades))
			{
				return slotUpgrades;
			}

			return new List<CarUpgrade>();
		}

		public CarUpgrade GetUpgrade(string carId, CarUpgrade.SlotType slotType, int level)
		{
			var availableUpgrades = GetUpgradesForSlot(carId, slotType);
			// List.Find returns null when no upgrade in the slot has this level.
			return availableUpgrades.Find(u => u.Level == level);
		}

		private Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> SetupCarUpgrades(Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> upgrades)
		{

			// Safety: Add the car id to the upgrade for later lookup
			// Also make sure that MaxLevel is set correctly
			foreach (string carId in upgrades.Keys)
			{
				foreach (var slotType in upgrades[carId].Keys)
				{
					var upgradesForSlot = upgrades[carId][slotType];
					// Example: levels 1, 2 and 3 give MaxLevel 3 for every upgrade in that slot.
					// An empty slot list makes Max throw InvalidOperationException, which stops
					// the assignment.
					int maxLevel = upgradesForSlot.Select(u => u.Level).Max();

					foreach (var upgrade in upgrades[carId][slotType])
					{
						upgrade.CarId = carId;
						upgrade.Slot = slotType;
						upgrade.MaxLevel = maxLevel;
					}
				}
			}

			return upgrades;
		}

		public List<SingleMaterialInfo> GetMaterialInfoById(List<string> ids)
		{
			List<SingleMaterialInfo> result = new List<SingleMaterialInfo>();
			// Throws on the first id that is not found, so a missing id yields an exception and no
			// partial list.
			foreach (string id in ids)
			{
				result.Add(GetMaterialInfoById(id));
			}
			return result;

		}
		public SingleMaterialInfo GetMaterialInfoById(string id)
		{
			// Returns the first group containing the id, in the dictionary's enumeration order, so
			// an id repeated across groups resolves to whichever group comes first.
			foreach (MaterialBalanceData type in MaterialFrontendData.MaterialBalanceData.Values)
			{
				if (type.Materials.ContainsKey(id))
				{
					return type.Materials[id];
				}
			}

			throw new ArgumentException(String.Format("Material with ID '{0}' could not be found in MaterialsBalanceData!", id), id);
		}

		#endregion
		public void Dispose()
		{
		}
	}
}
