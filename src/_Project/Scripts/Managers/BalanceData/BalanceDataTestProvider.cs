/*
 * Supplies fixed balance data for tests in place of the live provider. The constructor fills most
 * fields with empty collections, test subclasses or defaults. It adds one "DummyCar" base-values
 * entry and builds dummy interactable data that loads spawn settings from Resources. It also reads
 * weight class data from a JSON file beside the Unity project. Most properties return these fields
 * and ignore assignments; only PlayerHealthBalanceData and PlayerExperienceBalanceData store what
 * they are given. Several auto-properties stay null until a test sets them. Dispose destroys the
 * GameObject the constructor created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Happy.Utils;
using Prime31;
using UnityEngine;

namespace Crashers
{
	public class BalanceDataTestProvider : IDisposable, IBalanceDataProvider
	{
		#region attributes

		/// <summary>
		/// Being a constant null, MultiplayerBalanceData always reads as null and cannot be
		/// assigned.
		/// </summary>
		private const MultiplayerBalanceData _multiplayerBalanceData = null;
		private PlayerHealthBalanceData _playerHealthBalanceData;
		private GearShiftBalanceData _gearShiftBalanceData;
		private Dictionary<string, CarBaseValues> _carBaseValues;
		private Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> _carUpgrades;
		private CrashBalanceTestValues _crashBalanceData;
		private Dictionary<string, PowerUpBalanceData> _powerUps;
		private Dictionary<string, SponsorBalanceData> _sponsors;
		private Dictionary<string, RaceData> _raceBalanceData;
		private SteamLauncherBalanceData _steamLauncherBalanceData;
		private PlayerExperienceBalanceData _playerExperienceBalanceData;
		private InteractableBalanceData _trackInteractableBalanceData;
		private Dictionary<string, WeightclassBalanceData> _weightclassBalanceData;
		private Dictionary<string, ZoneBalanceData> _zoneBalanceData;
		private Dictionary<string, MaterialBalanceData> _materialBalanceData;
		private DailyBonusBalanceData _dailyBonusBalanceData;
		private List<SponsorInfo> _availableSponsors;
		private MaterialDiscountBalanceData _materialDiscountBalanceData;
		private Dictionary<string, StoryData> _storyData;
		private List<GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood> _availableVirtualGoods;
		private List<IAPProduct> _availableInAppPurchases;

		private UnityEngine.GameObject DummyGameObject;

		#endregion


		public BalanceDataTestProvider()
		{
			// Creates a GameObject in the open scene when the provider is built; Dispose removes
			// it.
			DummyGameObject = new GameObject();

			_gearShiftBalanceData = new GearShiftTestBalanceData();
			// Only "DummyCar" has base values, so lookups for any other car id find no entry.
			_carBaseValues = new Dictionary<string, CarBaseValues> { {"DummyCar", DummyCarConfig.GetBaseValues()} };
			_carUpgrades = new Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>>();
			_crashBalanceData = new CrashBalanceTestValues();
			_powerUps = new Dictionary<string, PowerUpBalanceData>();
			_sponsors = new Dictionary<string, SponsorBalanceData>();
			_raceBalanceData = new Dictionary<string, RaceData>();
			_trackInteractableBalanceData = CreateDummyInteractableBalanceData();
			_steamLauncherBalanceData = new SteamLauncherTestBalanceData();
			// The file is read during construction, so a missing or malformed file makes the
			// constructor throw.
			_weightclassBalanceData = LoadWeightClassBalanceValuesFromJson();
			_zoneBalanceData = new Dictionary<string, ZoneBalanceData>();
			_materialBalanceData = new Dictionary<string, MaterialBalanceData>();
			_dailyBonusBalanceData = new DailyBonusBalanceData();
			_availableSponsors = new List<SponsorInfo>();
			_materialDiscountBalanceData = new MaterialDiscountBalanceData();
			_storyData = new Dictionary<string, StoryData>();
			_availableVirtualGoods = new List<GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood>();
			_availableInAppPurchases = new List<IAPProduct>();
		}


		#region Interface

		/// <summary>
		/// These auto-properties, along with TutorialRaceCounter, TutorialEntryPoint,
		/// MaterialFrontendData and MPDropTables, start as null and keep whatever a test assigns.
		/// </summary>
		public Dictionary<string, FunnelData> MetricsFunnelData { get; set; }
		public CampaignData CampaignData { get; set; }
		public PlayerHealthBalanceData PlayerHealthBalanceData { get { return _playerHealthBalanceData; } set { _playerHealthBalanceData = value; } }
		/// <summary>
		/// The empty setter discards the assigned value, so the field built in the constructor is
		/// always returned; the same holds for every property written this way.
		/// </summary>
		public GearShiftBalanceData GearShiftBalanceData { get { return _gearShiftBalanceData; } set { } }
		public Dictionary<string, CarBaseValues> CarBaseValues { get { return _carBaseValues; } set { } }
		public Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>> CarUpgrades { get { return _carUpgrades; } set { } }
		public CrashBalanceValues CrashBalanceData { get { return _crashBalanceData; } set { } }
		public Dictionary<string, PowerUpBalanceData> PowerUps { get { return _powerUps; } set { } }
		public Dictionary<string, SponsorBalanceData> Sponsors { get { return _sponsors; } set { } }
		public Dictionary<string, RaceData> RaceBalanceData { get { return _raceBalanceData; } set { } }
		public SteamLauncherBalanceData SteamLauncherBalanceData { get { return _steamLauncherBalanceData; } set { } }
		public PlayerExperienceBalanceData PlayerExperienceBalanceData { get { return _playerExperienceBalanceData; } set { _playerExperienceBalanceData = value; } }
		public InteractableBalanceData InteractableBalanceData { get { return _trackInteractableBalanceData; } set { } }
		public Dictionary<string, WeightclassBalanceData> WeightclassBalanceData { get { return _weightclassBalanceData; } set { } }
		public Dictionary<string, ZoneBalanceData> ZoneBalanceData { get { return _zoneBalanceData; } set { } }
		public Dictionary<string, MaterialBalanceData> MaterialBalanceData { get { return _materialBalanceData; } set { } }
		public DailyBonusBalanceData DailyBonusBalanceData { get { return _dailyBonusBalanceData; } set { } }
		public List<SponsorInfo> AvailableSponsors { get { return _availableSponsors; } set { } }
		public MaterialDiscountBalanceData MaterialDiscountBalanceData { get { return _materialDiscountBalanceData; } set { } }
		public Dictionary<string, TutorialRaceCounterData[]> TutorialRaceCounter { get; set; }
		public Dictionary<string, TutorialEntryPointData[]> TutorialEntryPoint { get; set; }
		public MaterialFrontendData MaterialFrontendData { get; set; }
		public Dictionary<string, StoryData> StoryData { get { return _storyData; } set { } }
		public MultiplayerBalanceData MultiplayerBalanceData { get { return _multiplayerBalanceData; } set { } }
		public Dictionary<string, MultiplayerDropTable> MPDropTables { get; set; }
		public List<GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood> AvailableVirtualGoods { get { return _availableVirtualGoods; } set { } }
		public List<IAPProduct> AvailableInAppPurchases { get { return _availableInAppPurchases; } set { } }

		public void Dispose()
		{
			// DestroyImmediate removes the object at once and also works in edit mode, where
			// Object.Destroy cannot be used.
			UnityEngine.Object.DestroyImmediate(DummyGameObject);
			DummyGameObject = null;
		}

		#endregion

		private InteractableBalanceData CreateDummyInteractableBalanceData()
		{
			InteractableBalanceData interactableBalanceData = new InteractableBalanceData();
			// The nested collections are created so code reading AssetIds or
			// PowerupEffect.PowerUpEffects finds empty collections and not null.
			interactableBalanceData.AssetIds = new Dictionary<InteractableType, List<string>>();
			interactableBalanceData.PowerupEffect = new PowerUpBalanceData();
			interactableBalanceData.PowerupEffect.PowerUpEffects = new List<PowerUpStatusEffect>();
			// Resources.Load returns null when no InteractableSpawnData asset exists at this path.
			interactableBalanceData.SpawnData = Resources.Load<InteractableSpawnData>("InteractableSpawnerSettings/Default");

			return interactableBalanceData;
		}

		private Dictionary<string, WeightclassBalanceData> LoadWeightClassBalanceValuesFromJson()
		{
			// Application.dataPath is the Assets folder in the editor, so its parent is the
			// project root. For example, "<project>/Assets" leads to
			// "<project>/CloudCode/BalanceData/WeightclassBalanceData.json".
			string projectDir = Directory.GetParent(Application.dataPath).FullName;
			string subPath = Path.Combine(projectDir, "CloudCode/BalanceData/WeightclassBalanceData.json");
			string jsonData = File.ReadAllText(subPath);
			return JsonUtils.ToObject<Dictionary<string, WeightclassBalanceData>>(jsonData);
		}

		public Dictionary<CarUpgrade.SlotType, List<CarUpgrade>> GetUpgradesForCar(string carId)
		{
			// Returns a new empty dictionary for every carId, because the test provider has no car
			// upgrades.
			return new Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>();
		}

		public List<CarUpgrade> GetUpgradesForSlot(string carId, CarUpgrade.SlotType slotType)
		{
			throw new NotImplementedException();
		}

		public CarUpgrade GetUpgrade(string carId, CarUpgrade.SlotType slotType, int level)
		{
			throw new NotImplementedException();
		}

		public SingleMaterialInfo GetMaterialInfoById(string id)
		{
			throw new NotImplementedException();
		}

		public List<SingleMaterialInfo> GetMaterialInfoById(List<string> ids)
		{
			throw new NotImplementedException();
		}
	}
}
