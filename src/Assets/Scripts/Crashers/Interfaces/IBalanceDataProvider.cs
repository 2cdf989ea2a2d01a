/*
 * Holds the game's balance data as settable properties, many of them dictionaries keyed by string
 * id, alongside GameSparks virtual goods and Prime31 in-app products. Lookup methods give upgrades
 * per car, slot and level, and material info per id. The provider is disposable, so its owner can
 * release it through Dispose.
 */
using System;
using System.Collections.Generic;

using GameSparks.Api.Responses;

namespace Crashers
{
	public interface IBalanceDataProvider : IDisposable
	{
		Dictionary<string, FunnelData> MetricsFunnelData { get; set; }

		CampaignData CampaignData { get; set; }

		GearShiftBalanceData GearShiftBalanceData { get; set; }

		Dictionary<string, CarBaseValues> CarBaseValues { get; set; }

		/// <summary>
		/// Nested by car id, then by slot type, down to a list of upgrades; GetUpgradesForCar
		/// returns the inner dictionary type.
		/// </summary>
		Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> CarUpgrades { get; set; }

		CrashBalanceValues CrashBalanceData { get; set; }

		DailyBonusBalanceData DailyBonusBalanceData { get; set; }
		
		Dictionary<string, PowerUpBalanceData> PowerUps { get; set; }

		Dictionary<string, SponsorBalanceData> Sponsors { get; set; }
		
		PlayerHealthBalanceData PlayerHealthBalanceData { get; set; }
		
		Dictionary<string, RaceData> RaceBalanceData { get; set; }
		
		SteamLauncherBalanceData SteamLauncherBalanceData { get; set; }

		PlayerExperienceBalanceData PlayerExperienceBalanceData { get; set; }
		
		InteractableBalanceData InteractableBalanceData { get; set; }

		Dictionary<string, WeightclassBalanceData> WeightclassBalanceData { get; set; }

		Dictionary<string, ZoneBalanceData> ZoneBalanceData { get; set; }

		MaterialDiscountBalanceData MaterialDiscountBalanceData { get; set; }

		MaterialFrontendData MaterialFrontendData { get; set; }

		Dictionary<string, StoryData> StoryData { get; set; }

		MultiplayerBalanceData MultiplayerBalanceData { get; set; }

		Dictionary<string, MultiplayerDropTable> MPDropTables { get; set; }

		Dictionary<string, TutorialRaceCounterData[]> TutorialRaceCounter { get; set; }
		
		Dictionary<string, TutorialEntryPointData[]> TutorialEntryPoint { get; set; }
		
		Dictionary<CarUpgrade.SlotType, List<CarUpgrade>> GetUpgradesForCar(string carId);

		List<CarUpgrade> GetUpgradesForSlot(string carId, CarUpgrade.SlotType slotType);

		/// <summary>
		/// Narrows the lookup one step further than GetUpgradesForSlot by also taking a level and
		/// returning a single upgrade.
		/// </summary>
		CarUpgrade GetUpgrade(string carId, CarUpgrade.SlotType slotType, int level);
		
		List<SponsorInfo> AvailableSponsors { get; set; }

		SingleMaterialInfo GetMaterialInfoById(string id);

		/// <summary>
		/// Overload taking many ids and returning a list rather than one SingleMaterialInfo.
		/// </summary>
		List<SingleMaterialInfo> GetMaterialInfoById(List<string> ids);
		
		List<ListVirtualGoodsResponse._VirtualGood> AvailableVirtualGoods { get; set; }

		List<Prime31.IAPProduct> AvailableInAppPurchases { get; set; }
	}
}
