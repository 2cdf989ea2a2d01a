/*
 * Holds the player's saved state (currency, owned and selected cars, zones, ladders, unlocks,
 * power-ups, sponsors, materials, funnels) plus runtime-only selections marked [JsonIgnore]. A
 * deserialized instance is copied into the live one by SetData, which rebuilds derived state in a
 * fixed order and then publishes a UserAccountChangedMsg. Race selection flows through
 * SelectRaceSuccess or SelectMultiplayerRaceSuccess into SelectedRaceData, and grinder races take
 * an opponent chosen per zone and difficulty from balance data. Power-ups and sponsors are built
 * from balance data and activated from saved PowerItems, and unlock changes go both to the unlock
 * system and out on the messenger hub.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Happy.Feedback_;
using Happy.Messages;
using FyberPlugin;
using Crashers.PowerUps;
using System;
using Zenject;
using Happy.Utils;
using Foundation;
using Newtonsoft.Json;

namespace Crashers
{
    /// <summary>
    /// Deserialization of this type goes through ZenjectCreationConverter instead of
    /// Newtonsoft.Json's default construction; members marked [JsonIgnore] are neither written nor
    /// read and hold runtime state only.
    /// </summary>
    [JsonConverter(typeof(ZenjectCreationConverter<UserAccount>))]
	public class UserAccount
	{
        /// <summary>
        /// IsInMultiplayer compares CurrentLocationId to this id, and SelectRaceSuccess switches to
        /// it when a selection made at the grind location names a race containing "_MP".
        /// </summary>
        private const string MULTIPLAYER_LOCATION_ID = "MultiplayerLocation";
        private const string LOG_TAG = "UserAccount";
        public static string SessionId;

		[JsonIgnore]
		private IAudioController AudioController;
		[JsonIgnore]
		private IEveryplayHandler EveryplayHandler;
        [JsonIgnore]
        public int BuyPrompts = 0;
        [JsonIgnore]
        public string LastCarPrompted = string.Empty;
        /// <summary>
        /// Filled lazily by GenerateGrinderRaces the first time a grinder opponent is needed; a
        /// difficulty key is absent when GenerateGrinderRace found no candidate with a CarId for
        /// it.
        /// </summary>
        [JsonIgnore]
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<ZoneMap.GrindLocationDifficulty, OpponentData>> grinderGeneratedRaces; //ZoneId, DifficultyId, Opponentdata
        /// <summary>
        /// Per-zone index from 0 to 3, drawn at random by SetNewSpecialRaceData and kept until that
        /// method runs again for the zone.
        /// </summary>
        [JsonIgnore]
        private System.Collections.Generic.Dictionary<string, int> specialEventIndices;
        [JsonIgnore]
        public bool DisableTimedOffers;

        public BossOfferData BossOffer { get; set; }
        
        
        
        public PlayerExperienceData ExperienceData { get; set; }


        /// <summary>
        /// PlayerHealthData is the saved form; PlayerHealth is the runtime object that SetData and
        /// UpdatePlayerHealthData feed from it.
        /// </summary>
        public PlayerHealthData PlayerHealthData { get; set; }
        [JsonIgnore]
        public PlayerHealth PlayerHealth;








		[JsonIgnore]
		public UnlockedCars UnlockedCars;
		[JsonIgnore]
		public LossMessagingState LossMessagingState;

		public List<UnlockId> Unlocks;

		public List<PowerItem> PowerItems;
        /// <summary>
        /// AvailablePowerUps holds one PowerUpInfo per balance-data entry; ActivePowerUps holds
        /// those with charges, rebuilt by SetupPowerUpsAndSponsors and extended by AddPowerups.
        /// </summary>
        [JsonIgnore]
        public List<PowerUpInfo> AvailablePowerUps = new List<PowerUpInfo>();
        [JsonIgnore]
        public List<PowerUpInfo> ActivePowerUps = new List<PowerUpInfo>();
        /// <summary>
        /// Maps "C" plus a category number to the id of the power-up equipped in that category,
        /// e.g. an item of category 2 is stored under "C2"; there is one entry per category, and
        /// IsPowerUpActive reads only these values.
        /// </summary>
        public Dictionary<string, string> EquippedPowerups = new Dictionary<string, string>();

        /// <summary>
        /// Sponsors mirror the power-up lists: every balance-data sponsor is available,
        /// ActiveSponsors holds those activated from saved items, and ActiveSponsor is the most
        /// recently activated one.
        /// </summary>
        [JsonIgnore]
        public List<SponsorInfo> AvailableSponsors = new List<SponsorInfo>();
        [JsonIgnore]
        public List<SponsorInfo> ActiveSponsors = new List<SponsorInfo>();

        [JsonIgnore]
        public bool ShownRateThisSession = false;

        public List<DailyChallengeData> DailyChallenges = new List<DailyChallengeData>();
        public List<DailyQuestData> DailyQuests = new List<DailyQuestData>();
        public DailyQuestProgressStorage DailyQuestProgressStorage = new DailyQuestProgressStorage();

		public System.Collections.Generic.List<SeenSpecialOfferData> SpecialOffersSeen { get; set; }

		// Facebook
		public string PlayerName { get; set; }

		public bool IsFacebookNameSet { get; set; }

		public bool ShowLevelUpPopup { get; set; }

		public Currency Currency { get; set; }

		public int UserHasRatedApp { get; set; }

		public int OneOffDailyRateShown { get; set; }

		/// <summary>
		/// RawMaterialsData is the saved id-to-amount form; SetData turns it into Materials, which
		/// also carries display data.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, int> RawMaterialsData { get; set; }

		public System.Collections.Generic.Dictionary<string, MaterialData> Materials { get; set; }

		/// <summary>
		/// Funnel id to the step numbers recorded as completed by CompleteFunnelStep.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> Funnels { get; set; }

		/// <summary>
		/// Set only through the OptionsSettings setter.
		/// </summary>
		private bool AutoLaneCentre { get; set; }

		/// <summary>
		/// One selected car id per weight class; CurrentCarId and SetWeightClass both depend on an
		/// entry existing for the current class.
		/// </summary>
		public System.Collections.Generic.Dictionary<WeightClass, string> SelectedCars;
        public string ActiveSponsorId { get; set; }
		[JsonIgnore]
		public SponsorInfo ActiveSponsor { get; set; }
		/// <summary>
		/// Throws KeyNotFoundException when no car is selected for the current weight class, which
		/// SetWeightClass prevents by refusing to switch to such a class.
		/// </summary>
		public string CurrentCarId { get { return SelectedCars[this.CurrentlySelectedWeightClass]; } }
		private CarConfig _currentCarConfig;
		/// <summary>
		/// Caches the built config and rebuilds it when the selected car id changes or after
		/// TriggerCurrentCarUpdate or TriggerChangeMessage clears the cache; the result is null
		/// when the selected id is not in OwnedCars, and a null cache is rebuilt on the next read.
		/// </summary>
		public CarConfig CurrentCar
		{
			get {
				// if the current car has never been loaded or if it is different from what we need
				// update the car.
				if (_currentCarConfig == null || CurrentCarId != _currentCarConfig.CarId)
				{
					_currentCarConfig = GetCarConfig(CurrentCarId);
				}
				return _currentCarConfig;
			}
		}

		/// <summary>
		/// Fixed at 16 regardless of how many cars are owned.
		/// </summary>
		public int OwnedCarSlots {
			get { return 16; }
		}
		public System.Collections.Generic.Dictionary<string, CarConfigValues> OwnedCars {get;set;}
		public DailyBonusData DailyBonusData { get; set; }

        public float CurrentHealthBeforeRace;
        public bool VirtualGoodsToConsume;

        /// <summary>
        /// EndTime is read as milliseconds after the Unix epoch, so 86400000 ends one day after it.
        /// An expired or id-less offer is cleared to null as a side effect, so later reads of
        /// BossOffer see no offer.
        /// </summary>
        internal bool HasValidBossOffer()
        {
            bool isValid = false;
            if (BossOffer != null && BossOffer.OfferId != null)
            {
                DateTime startTime = new DateTime(1970, 1, 1);
                DateTime endTime = startTime.AddMilliseconds(BossOffer.EndTime);


                isValid = endTime > DateTime.UtcNow;
            }

            if (!isValid)
                BossOffer = null;

            return isValid;
        }

		/// <summary>
		/// True when any entry in DailyQuests is flagged IsNew; an empty list gives false.
		/// </summary>
		public bool HasNewDailyChallenges
		{
			get
			{
                for (int i = 0; i < DailyQuests.Count; i++)
                {
                    if (DailyQuests[i].IsNew)
                    {
                        return true;
                    }
                }

                return false;
            }
		}

        /// <summary>
        /// Changed only through SetWeightClass, which requires a selected car for the new class.
        /// </summary>
        public WeightClass CurrentlySelectedWeightClass { get; private set; }

        /// <summary>
        /// Throws when CurrentZoneId is null or not a key of Zones.
        /// </summary>
        [JsonIgnore]
		public ZoneInfo SelectedZone { get { return Zones[CurrentZoneId]; } }

        [JsonIgnore]
		public RaceData SelectedRaceData { get; set; }
        [JsonIgnore]
        [Obsolete("Use SelectedRaceData.Rewards instead")]
		public System.Collections.Generic.List<DropTableData> RewardsOfSelectedRace {
			get { return SelectedRaceData.Rewards; }
		}

        [JsonIgnore]
		public RaceResultData LastRaceResult { get; set; }
        [JsonIgnore]
        public int LastCrashIntensity { get; set; }
        [JsonIgnore]
		public LocationData LastSelectedLocation { get; set; }
        [JsonIgnore]
		public  bool IAP_Allowed { get; set; }

        public bool IsRaceRestart = false;
        public bool FailedTutorialStart = false;
        public float CurrentRaceOpponentMaximumIF;
        public OpponentDifficulty CurrentRaceOpponentDifficulty;
        public ZoneMap.GrindLocationDifficulty CurrentGrinderDifficulty;

        public WeightClass SelectedCarDealerWeightclass;
        public string CurrentLocationId;
        public string CurrentZoneId;
        public List<StoryDialogue> StoredZoneMapStorySequence;
        public Dictionary<string, ZoneInfo> Zones;

		private OptionsSettingsData _optionsSettings;
		/// <summary>
		/// Assigning applies music, sound effects, the Everyplay flag and auto lane centre at once;
		/// a null value is stored without applying anything, and notifications and gear-shift
		/// compensation are only stored here.
		/// </summary>
		public OptionsSettingsData OptionsSettings {
			get 
			{
				return _optionsSettings;
			}
			set
			{
				_optionsSettings = value;

				if (_optionsSettings != null)
				{
					SetMusicState(_optionsSettings.Music);
					SetSoundEffectsState(_optionsSettings.SoundEffects);
					SetEveryplayState(_optionsSettings.Everyplay);
					SetAutoLaneCentreState(_optionsSettings.AutoLaneCentre);
				}
			}
		}

		public bool IsInMultiplayer { get { return CurrentLocationId == MULTIPLAYER_LOCATION_ID; } }
		/// <summary>
		/// The ladder and mystery crate properties key their dictionaries by the selected weight
		/// class name, so with Light selected they read and write the "Light" entry; getters throw
		/// when that key is absent, setters add or overwrite it.
		/// </summary>
		public int CurrentLadderProgress { 
			get { return LadderProgress[CurrentlySelectedWeightClass.ToString()]; }
			set { LadderProgress[CurrentlySelectedWeightClass.ToString()] = value; }
		}
        public int CurrentLadderPlace { 
			get { return LadderPlaces[CurrentlySelectedWeightClass.ToString()]; }
			set { LadderPlaces[CurrentlySelectedWeightClass.ToString()] = value; }
		}
        public MultiplayerTicketInfo MultiplayerTickets;

        /// <summary>
        /// Index into PossibleMultiplayerOpponenets used by CurrentMultiplayerOpponnent, which
        /// returns null when the list is missing or the index is past its end.
        /// </summary>
        public int SelectedMultiplayerOpponentIndex;
		[JsonIgnore]
        public int mpOpponentIndex = -1;
        public Dictionary<string, int> LadderProgress;
        public Dictionary<string, int> LadderPlaces;
        public List<OpponentData> PossibleMultiplayerOpponenets;

		public OpponentData CurrentMultiplayerOpponnent
		{
			get 
			{
				if (PossibleMultiplayerOpponenets != null && PossibleMultiplayerOpponenets.Count > SelectedMultiplayerOpponentIndex)
					return PossibleMultiplayerOpponenets[SelectedMultiplayerOpponentIndex];
				else
					return null;
			}
		}

		public bool CurrentLadderMysteryCrateAvailable { 
			get { return MysteryCrateAvailability [CurrentlySelectedWeightClass.ToString ()]; }
			set { MysteryCrateAvailability [CurrentlySelectedWeightClass.ToString ()] = value; }
		}
		public Dictionary<string, bool> MysteryCrateAvailability;

        /// <summary>
        /// Backing fields for the read-once jump targets at the end of the class; each read resets
        /// them to these defaults.
        /// </summary>
        private ShopCategories _categoryToJumpTo = ShopCategories.Featured;
        private DarkWebPages _darkWebPageToJumpTo = DarkWebPages.Overview;

        [JsonIgnore]
		private Happy.Messages.IHappyMessengerHub MessengerHub;
        [JsonIgnore]
		private IBalanceDataProvider BalanceDataProvider;
        [JsonIgnore]
		public IUnlockSystem<UnlockId> UnlockSystem;
        [JsonIgnore]
        private GameSparksUtil GameSparksUtil;

        /// <summary>
        /// Starts with empty currency, materials, power items, owned and selected cars and zones,
        /// and a fresh PlayerHealth. Ladder, crate, ticket and funnel data stay null until SetData
        /// copies them in, so their accessors need SetData to have run first.
        /// </summary>
        public UserAccount(Happy.Messages.IHappyMessengerHub messengerHub, IBalanceDataProvider balanceDataProvider, IUnlockSystem<UnlockId> unlockSystem, IAudioController audioController, IEveryplayHandler everyplay, GameSparksUtil gameSparksUtil)
		{
			this.Currency = new Currency();
			Materials = new System.Collections.Generic.Dictionary<string, MaterialData>();
			PowerItems = new System.Collections.Generic.List<PowerItem>();
			OwnedCars = new Dictionary<string, CarConfigValues>();
			SelectedCars = new Dictionary<WeightClass, string>();
			Zones = new Dictionary<string, ZoneInfo>();
			MessengerHub = messengerHub;
			this.BalanceDataProvider = balanceDataProvider;
			this.UnlockSystem = unlockSystem;
			this.AudioController = audioController;
			this.EveryplayHandler = everyplay;
            GameSparksUtil = gameSparksUtil;
			this.PlayerHealth = new PlayerHealth();
			IAP_Allowed = true;

		}

		public bool HasCurrentCarOfWeightClass(WeightClass weightClass)
		{
			return SelectedCars.ContainsKey(weightClass);
		}

		/// <summary>
		/// Throws when weightClass has no selected car; returns null when the selected id is no
		/// longer in OwnedCars.
		/// </summary>
		public CarConfig GetCurrentCarOfWeightClass(WeightClass weightClass)
		{
			return GetCarConfig(SelectedCars[weightClass]);
		}

		/// <summary>
		/// Builds a CarConfig for every owned car to read its weight class; the result follows the
		/// dictionary's enumeration order and is empty when nothing matches.
		/// </summary>
		public List<CarConfig> GetOwnedCarsOfWeightClass(WeightClass weightclass)
		{
			List<CarConfig> carsOfWeightClass = new List<CarConfig>();
			foreach (KeyValuePair<string, CarConfigValues> ownedCar in OwnedCars)
			{
				CarConfig carConfig = GetCarConfig(ownedCar.Value.CarId);
				if (carConfig.WeightClass == weightclass)
				{
					carsOfWeightClass.Add(carConfig);
				}
			}
			return carsOfWeightClass;
		}

		/// <summary>
		/// Returns a new CarConfig on each call, built from the owned values, balance data, unlock
		/// system and this account; CurrentCar is the cached alternative for the selected car.
		/// </summary>
		public CarConfig GetCarConfig(string carId)
		{
			if (OwnedCars.ContainsKey(carId))
			{
				return new CarConfig(OwnedCars[carId], this.BalanceDataProvider, this.UnlockSystem, this);
			}
			return null;
		}

		/// <summary>
		/// Clears the cache only; CurrentCar rebuilds on its next read.
		/// </summary>
		public void TriggerCurrentCarUpdate()
		{
			_currentCarConfig = null;
		}

		/// <summary>
		/// Clears the car cache before publishing, so subscribers that read CurrentCar get a fresh
		/// build; the message carries this account as both sender and payload.
		/// </summary>
		public void TriggerChangeMessage()
		{
			_currentCarConfig = null;
			MessengerHub.Publish(new UserAccountChangedMsg(this, this));
		}

		/// <summary>
		/// On a class with no selected car it logs an error and keeps the previous class, so
		/// CurrentCarId stays resolvable.
		/// </summary>
		public void SetWeightClass(WeightClass weightclass)
		{
			if (SelectedCars.ContainsKey(weightclass))
			{
				CurrentlySelectedWeightClass = weightclass;
			}
			else
			{
				Feedback.Error(LOG_TAG, "Cannot switch to weightclass since no car with this weightclass is selected!");
			}
		}

		/// <summary>
		/// Each toggle is stored as 1 or 0 under its own PlayerPrefs key; OptionsSettings must
		/// already be set, as LoadOptionsSettingsData does.
		/// </summary>
		public void SaveOptionsSettingsData()
		{
			Debug.Log("Saving OptionsSettingsData into PlayerPrefs");
			PlayerPrefs.SetInt("options_settings_music", OptionsSettings.Music ? 1 : 0);
			PlayerPrefs.SetInt("options_settings_efx", OptionsSettings.SoundEffects ? 1 : 0);
			PlayerPrefs.SetInt("options_settings_everyplay", OptionsSettings.Everyplay ? 1 : 0);
			PlayerPrefs.SetInt("options_settings_notification", OptionsSettings.Notifications ? 1 : 0);
			PlayerPrefs.SetInt("options_settings_autolanecentre", OptionsSettings.AutoLaneCentre ? 1 : 0);
			PlayerPrefs.SetFloat("options_settings_gearshiftinputcompensation", OptionsSettings.GearShiftInputCompensation);
		}

		/// <summary>
		/// Missing keys default to on for every toggle and to 0 for gear-shift compensation;
		/// assigning through OptionsSettings applies the audio, Everyplay and lane-centre state
		/// immediately.
		/// </summary>
		public void LoadOptionsSettingsData()
		{
			OptionsSettingsData settings = new OptionsSettingsData();
			settings.Music = PlayerPrefs.GetInt("options_settings_music", 1) != 0;
			settings.SoundEffects = PlayerPrefs.GetInt("options_settings_efx", 1) != 0;
			settings.Everyplay = PlayerPrefs.GetInt("options_settings_everyplay", 1) != 0;
			settings.Notifications = PlayerPrefs.GetInt("options_settings_notification", 1) != 0;
			settings.AutoLaneCentre = PlayerPrefs.GetInt("options_settings_autolanecentre", 1) != 0;
			settings.GearShiftInputCompensation = PlayerPrefs.GetFloat("options_settings_gearshiftinputcompensation", 0f);
			OptionsSettings = settings;
		}

		/// <summary>
		/// Copies persisted state from a freshly loaded account into this live one. Car, zone,
		/// ladder, crate, funnel and equipped power-up dictionaries get new dictionary instances,
		/// while health, offers, BossOffer and grinder races are shared by reference; other itself
		/// is modified when its EquippedPowerups or BossOffer is null. The change message is
		/// published last, once every field is in place.
		/// </summary>
		public void SetData(UserAccount other)
		{
			LossMessagingState = other.LossMessagingState;
			ExperienceData = other.ExperienceData;
			PlayerHealthData = other.PlayerHealthData;
			PlayerHealth = other.PlayerHealth;
			PlayerName = other.PlayerName;
			IsFacebookNameSet = other.IsFacebookNameSet;
			Currency = new Currency(other.Currency);
			// Materials are rebuilt from other's raw id-to-amount map, not copied from
			// other.Materials, so RawMaterialsData must be non-null.
			Materials = ConvertRawMaterialsToMaterialData(other.RawMaterialsData);
			SelectedCars = new Dictionary<WeightClass, string>(other.SelectedCars);
			OwnedCars = new Dictionary<string, CarConfigValues>(other.OwnedCars);
			SpecialOffersSeen = other.SpecialOffersSeen;

			if (other.Funnels == null)
			{
				Debug.LogError("User Account funnel data was null!");
				Funnels = new Dictionary<string, List<int>>();
			}
			else
			{
				Funnels = new Dictionary<string, List<int>>(other.Funnels);
			}

			// The loaded timestamp is replaced with the current time before PlayerHealth.SetValues
			// reads the data.
			PlayerHealthData.LastUpdateTime = TimeProvider.UnixTimeUTC;
			PlayerHealth.SetValues(BalanceDataProvider, PlayerHealthData);
			ActiveSponsorId = other.ActiveSponsorId;

			if (other.EquippedPowerups == null)
			{
				other.EquippedPowerups = new Dictionary<string, string>();
			}
			EquippedPowerups = new Dictionary<string, string>(other.EquippedPowerups);

			if (other.BossOffer == null)
			{
				other.BossOffer = new BossOfferData();
			}
			BossOffer = other.BossOffer;

			// Uses this account's BalanceDataProvider to rebuild every available power-up and
			// sponsor, then activates those listed in other.PowerItems, which must not be null.
			SetupPowerUpsAndSponsors(other.PowerItems);
			Zones = new Dictionary<string, ZoneInfo>(other.Zones);
			LadderPlaces = new Dictionary<string, int>(other.LadderPlaces);
			LadderProgress = new Dictionary<string, int>(other.LadderProgress);
			MysteryCrateAvailability = new Dictionary<string, bool>(other.MysteryCrateAvailability);
			// other.MultiplayerTickets must be non-null; its amount and two time values go into a
			// new instance.
			MultiplayerTickets = new MultiplayerTicketInfo(other.MultiplayerTickets.Amount, other.MultiplayerTickets.NewTicketGainDate, other.MultiplayerTickets.LastTimeTicketSet);
			// Pushes the loaded unlock list into UnlockSystem, so later unlock queries through it
			// reflect the loaded state.
			SetUnlocks(other.Unlocks);

			CurrentZoneId = other.CurrentZoneId;
			// The zone id is parsed as a WeightClass name, so it must match a WeightClass member
			// or Enum.Parse throws; SetWeightClass then keeps the old class if no car is selected
			// for the parsed one.
			if (other.CurrentZoneId != null)
			{
				SetWeightClass((WeightClass)Enum.Parse(typeof(WeightClass), other.CurrentZoneId));
			}
			CurrentLocationId = other.CurrentLocationId;

			// Options are read from PlayerPrefs rather than from other.
			LoadOptionsSettingsData();
			// Built from other's cars, zones and services; UnlockedCars is not serialized, so each
			// SetData creates a new one.
			UnlockedCars = new UnlockedCars(other.OwnedCars, other.Zones, other.UnlockSystem, other.BalanceDataProvider, other.MessengerHub);
			grinderGeneratedRaces = other.grinderGeneratedRaces;
			UserHasRatedApp = other.UserHasRatedApp;
			OneOffDailyRateShown = other.OneOffDailyRateShown;

			TriggerChangeMessage();
		}

		/// <summary>
		/// Overwrites the opponent's car, asset and pilot in raceData with the grinder pick for
		/// CurrentZoneId (not raceData's own zone) and the given difficulty, generating all picks
		/// on first use. When raceData is a different object from SelectedRaceData, the selected
		/// race receives the same pick too. Throws KeyNotFoundException when no pick exists for
		/// that zone and difficulty.
		/// </summary>
		internal void SetGrinderOpponentInCurrentRaceData(RaceData raceData, ZoneMap.GrindLocationDifficulty selectedDifficulty)
		{
            if (grinderGeneratedRaces == null)
			{
                GenerateGrinderRaces();
			}
            OpponentData newSkinData = grinderGeneratedRaces[CurrentZoneId][selectedDifficulty];
			raceData.Opponent.CarId = newSkinData.CarId;
			raceData.Opponent.CarConfig.CarId = newSkinData.CarId;
			raceData.Opponent.AssetId = newSkinData.AssetId;
			raceData.Opponent.CarConfig.AssetId = newSkinData.AssetId;
			raceData.Opponent.PilotId = newSkinData.PilotId;
			if (raceData != SelectedRaceData)
			{
				SetCurrentGrinderRace(newSkinData);
			}
		}

        /// <summary>
        /// Applies the given grinder opponent to the currently selected race
        /// </summary>
        /// <param name="newSkinData"></param>
        private void SetCurrentGrinderRace(OpponentData newSkinData)
        {
            SelectedRaceData.Opponent.CarId = newSkinData.CarId;
            SelectedRaceData.Opponent.CarConfig.CarId = newSkinData.CarId;
            SelectedRaceData.Opponent.AssetId = newSkinData.AssetId;
            SelectedRaceData.Opponent.CarConfig.AssetId = newSkinData.AssetId;
            SelectedRaceData.Opponent.PilotId = newSkinData.PilotId;
        }

        /// <summary>
        /// Replaces every stored pick: one inner dictionary per zone, each filled for Easy, Middle
        /// and Hard, with a difficulty left out when it had no candidate.
        /// </summary>
        public void GenerateGrinderRaces()
		{
            grinderGeneratedRaces = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<ZoneMap.GrindLocationDifficulty, OpponentData>>();
            foreach (string zoneId in Zones.Keys)
			{
                grinderGeneratedRaces[zoneId] = new System.Collections.Generic.Dictionary<ZoneMap.GrindLocationDifficulty, OpponentData>();
                GenerateGrinderRace(zoneId, ZoneMap.GrindLocationDifficulty.Easy);
                GenerateGrinderRace(zoneId, ZoneMap.GrindLocationDifficulty.Middle);
                GenerateGrinderRace(zoneId, ZoneMap.GrindLocationDifficulty.Hard);
			}
		}

        /// <summary>
        /// Re-rolls the pick for the selected race's zone and difficulty, both parsed from its id,
        /// and applies it to SelectedRaceData; raceId is not read. grinderGeneratedRaces must
        /// already contain that zone.
        /// </summary>
        public void LoadAndSetNewGrinderRaceData(string raceId)
		{
            string zone = SelectedRaceData.GetZoneIdFromId();
			bool fail = false;
            ZoneMap.GrindLocationDifficulty diff = SelectedRaceData.GetGrinderDifficultyFromId(ref fail);
            GenerateGrinderRace(zone, diff);
            SetCurrentGrinderRace(grinderGeneratedRaces[zone][diff]);
		}

		/// <summary>
		/// Random.Range with integer arguments excludes its upper bound, so the stored index is 0,
		/// 1, 2 or 3.
		/// </summary>
		public void SetNewSpecialRaceData(string zoneId)
		{
            if (specialEventIndices == null && specialEventIndices == null)
			{
                specialEventIndices = new Dictionary<string, int>();
			}

			int maxNumberOfSpecialEvents = 4;

            specialEventIndices[zoneId] = UnityEngine.Random.Range(0, maxNumberOfSpecialEvents);
		}

		/// <summary>
		/// Draws an index on the first request for a zone, so repeated calls return the same value
		/// until SetNewSpecialRaceData runs again.
		/// </summary>
		public int GetSpecialRaceData(string zoneId)
		{
            if (specialEventIndices == null || !specialEventIndices.ContainsKey(zoneId))
			{
				SetNewSpecialRaceData(zoneId);
			}

            return specialEventIndices[zoneId];
		}

        /// <summary>
        /// Candidates are opponents of races whose key starts with zoneId and whose asset id ends
        /// with one of the two suffixes for the difficulty or contains "Special"; they are
        /// deduplicated by asset id, so the first race enumerated for each asset wins.
        /// </summary>
        public void GenerateGrinderRace(string zoneId, ZoneMap.GrindLocationDifficulty difficulty)
		{
            System.Collections.Generic.Dictionary<string, RaceData> possibleRaceDatas = this.BalanceDataProvider.RaceBalanceData;
            System.Collections.Generic.Dictionary<string, OpponentData> possibleSkins = new Dictionary<string, OpponentData>();

            string[] counters = new string[2]; //counter0 or counter1 (if for easy, counter 2 and counter3 if for normal, counter4 and counter5 if for hard

            switch (difficulty)
			{
                case ZoneMap.GrindLocationDifficulty.Easy:
				counters[0] = "0"; counters[1] = "1";
				break;
                case ZoneMap.GrindLocationDifficulty.Middle:
				counters[0] = "2"; counters[1] = "3";
				break;
                case ZoneMap.GrindLocationDifficulty.Hard:
				counters[0] = "4"; counters[1] = "5";
				break;
			}

            foreach (var race in possibleRaceDatas)
			{
				string assetId = race.Value.Opponent.AssetId;
                bool hasBeenFound = false;
				if (assetId != null)
				{
                    for (int i = 0; i < counters.Length; i++)
                    {
                        hasBeenFound |= assetId.EndsWith(counters[i]);
                        if (hasBeenFound)
                            break;
                    }
                    if (race.Key.StartsWith(zoneId))
					{
                        if (hasBeenFound || assetId.Contains("Special")) //special events are generated from grinding players in some cases
						{
							//avoid having the same skinRace twice (if existing)
							if (!(possibleSkins.ContainsKey(assetId)))
							{
								possibleSkins[assetId] = race.Value.Opponent;
							}
						}
					}
				}
			}

            // With no candidate, the zone's dictionary is left without this difficulty.
            if (possibleSkins.Count > 0)
			{
				// Up to three random draws look for an opponent with a CarId; Random.Range(0,
				// Count) yields 0 to Count-1. If every draw lacks a CarId, nothing is written and
				// any earlier pick for this zone and difficulty remains.
				int numTries = 3;
                OpponentData selectedOpponentData;
                OpponentData[] opponentDataArray = possibleSkins.Values.ToArray();
                do
                {
                    selectedOpponentData = opponentDataArray[UnityEngine.Random.Range(0, possibleSkins.Count)];
                    numTries--;
                }
                while (numTries > 0 && selectedOpponentData.CarId == null);

                if (selectedOpponentData.CarId != null)
				{
                    // Requires an inner dictionary for zoneId, which GenerateGrinderRaces creates.
                    grinderGeneratedRaces[zoneId][difficulty] = selectedOpponentData;
				}
			}
		}

        /// <summary>
        /// Takes the main-location progress of the zone whose weight class matches the current car
        /// (the last match if several), truncates it to int and uses it as an index into that
        /// class's campaign list, one lower for Middle: Middle progress 3.7 becomes 3 and then
        /// index 2. An index outside the list yields an empty RaceData.
        /// </summary>
        internal RaceData GetNextCampaignEvent()
        {
            int currentProgess = -1;
            foreach (ZoneInfo zone in Zones.Values)
            {
                if (zone.WeightClass == CurrentCar.WeightClass.ToString())
                {
                    currentProgess = (int)zone.MainLocationProgress;
                }
            }
            List<string> campaignList = BalanceDataProvider.CampaignData.GetCampaignFromWeightClass(CurrentCar.WeightClass);
            if (WeightClass.Middle.Equals(CurrentCar.WeightClass))
            {
                currentProgess--;
            }

            if (currentProgess < 0 || currentProgess >= campaignList.Count)
            {
                return new RaceData();
            }

            return BalanceDataProvider.RaceBalanceData[campaignList[currentProgess]];
        }

		/// <summary>
		/// Keeps the list by reference and forwards it to UnlockSystem.UpdateExternalUnlocks.
		/// </summary>
		public void SetUnlocks(List<UnlockId> unlocksToSet)
		{
			Unlocks = unlocksToSet;
			UnlockSystem.UpdateExternalUnlocks(Unlocks);
		}

        /// <summary>
        /// True only when none of the named ids is locked; an empty array gives true, and a name
        /// that is not an UnlockId member makes Enum.Parse throw.
        /// </summary>
        [Obsolete("Use UnlockSystem directly")]
		public bool HasUnlocks(string[] unlockIds)
		{
			foreach (string id in unlockIds)
			{
				if (UnlockSystem.IsLocked((UnlockId)Enum.Parse(typeof(UnlockId), id)))
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Counts AvailablePowerUps per category, keyed by category minus one with keys 0 to 4
        /// seeded at zero, and returns true when any seeded key stays at zero. AvailablePowerUps is
        /// filled from balance data, so the answer reflects what the balance data offers, not what
        /// the player owns.
        /// </summary>
        public bool DoWeHaveEmptyCategories()
		{
			Dictionary<int, int> powerItemCategoryCount = new Dictionary<int, int>();
			for (int catSubtractOne = 0; catSubtractOne < 5; ++catSubtractOne)
			{
				powerItemCategoryCount[catSubtractOne] = 0;
			}

            List<IPowerItemInfo> allPowerItems = AvailablePowerUps.Cast<IPowerItemInfo>().ToList();
            foreach (IPowerItemInfo item in allPowerItems)
			{
				if (item.Category <= 5)
				{
					switch (item.Category)
					{
						case PowerItemCategories.PARACHUTE:
						++powerItemCategoryCount[PowerItemCategories.PARACHUTE - 1];
						break;

						case PowerItemCategories.HOMINGROCKET:
						++powerItemCategoryCount[PowerItemCategories.HOMINGROCKET - 1];
						break;

						case PowerItemCategories.GIANTFIST:
						++powerItemCategoryCount[PowerItemCategories.GIANTFIST - 1];
						break;

                        case PowerItemCategories.SPIKEDFRONTBUMPER:
                        ++powerItemCategoryCount[PowerItemCategories.SPIKEDFRONTBUMPER - 1];
                        break;

						case PowerItemCategories.REINFORCEDROOF:
						++powerItemCategoryCount[PowerItemCategories.REINFORCEDROOF - 1];
						break;

						default:
						break;
					}
				}
			}
			return powerItemCategoryCount.Values.Any(x => x == 0);
		}

        /// <summary>
        /// Returns a new PowerUpInfo with a new Price built from the balance data's soft and hard
        /// costs; charges and update time are left for activation to set.
        /// </summary>
        internal PowerUpInfo CreatePowerUpInfo(PowerUpBalanceData powerUpBalanceData)
		{
			PowerUpInfo newData = new PowerUpInfo();

			newData.Id = powerUpBalanceData.Id;
			newData.Category = powerUpBalanceData.Category;
			newData.IconId = powerUpBalanceData.IconId;
			newData.LocalizedTitleId = powerUpBalanceData.LocalizedTitleId;
			newData.LocalizedDescriptionId = powerUpBalanceData.LocalizedDescriptionId;
			newData.MaxCharges = powerUpBalanceData.MaxCharges;
			newData.Cost = new Price(powerUpBalanceData.Cost.SoftCurrency, powerUpBalanceData.Cost.HardCurrency);
			newData.ExpirationType = powerUpBalanceData.ExpirationType;
            newData.Slot = powerUpBalanceData.Slot;

			return newData;
		}

		/// <summary>
		/// Same mapping as CreatePowerUpInfo for sponsors, plus the unlock race, unlock zone and
		/// effects.
		/// </summary>
		private SponsorInfo CreateSponsorInfo(SponsorBalanceData sponsorBalanceData)
		{
			SponsorInfo newData = new SponsorInfo();

			newData.Id = sponsorBalanceData.Id;
			newData.Category = sponsorBalanceData.Category;
			newData.IconId = sponsorBalanceData.IconId;
			newData.LocalizedTitleId = sponsorBalanceData.LocalizedTitleId;
			newData.LocalizedDescriptionId = sponsorBalanceData.LocalizedDescriptionId;
			newData.MaxCharges = sponsorBalanceData.MaxCharges;
			newData.Cost = new Price(sponsorBalanceData.Cost.SoftCurrency, sponsorBalanceData.Cost.HardCurrency);
			newData.ExpirationType = sponsorBalanceData.ExpirationType;
			newData.UnlockAfterRace= sponsorBalanceData.UnlockAfterRace;
			newData.UnlockInZone = sponsorBalanceData.UnlockInZone;
			newData.Effects = sponsorBalanceData.Effects;

			return newData;
		}

		/// <summary>
		/// Merges charge counts by power-up id: an id already in ActivePowerUps gains the given
		/// charges (2 held plus 3 added gives 5), otherwise a new PowerUpInfo from balance data is
		/// added with those charges. An id absent from balance data throws, null input is ignored,
		/// and nothing is equipped or timestamped here.
		/// </summary>
		public void AddPowerups(Dictionary<string, int> pUps)
        {
            if (pUps == null)
            {
                return;
            }

            foreach (KeyValuePair<string, int> powerup in pUps)
            {
                int itemIndex = -1;
                for (int i = 0; i < ActivePowerUps.Count; ++i)
                {
                    if (ActivePowerUps[i].Id == powerup.Key)
                    {
                        itemIndex = i;
                        break;
                    }
                }

                if (itemIndex == -1)
                {
                    PowerUpInfo powerupData = CreatePowerUpInfo(BalanceDataProvider.PowerUps[powerup.Key]);
                    powerupData.Charges = powerup.Value;

                    ActivePowerUps.Add(powerupData);
                }
                else
                {
                    ActivePowerUps[itemIndex].Charges += powerup.Value;
                }
            }
        }

        /// <summary>
        /// Clears all four lists and ActiveSponsor, rebuilds the available ones from balance data,
        /// then activates the available entry whose id matches each saved item. Saved items with no
        /// matching id or of another type are skipped, and the last sponsor activated ends up as
        /// ActiveSponsor.
        /// </summary>
        public void SetupPowerUpsAndSponsors(List<PowerItem> powerItems)
        {
            AvailablePowerUps.Clear();
            AvailableSponsors.Clear();
            ActivePowerUps.Clear();
            ActiveSponsors.Clear();
            ActiveSponsor = null;

            foreach (KeyValuePair<string, PowerUpBalanceData> powerItemBalanceData in BalanceDataProvider.PowerUps)
            {
                PowerUpInfo powerUp = CreatePowerUpInfo(powerItemBalanceData.Value);
                AvailablePowerUps.Add(powerUp);
            }

            foreach (KeyValuePair<string, SponsorBalanceData> sponsorBalanceData in BalanceDataProvider.Sponsors)
            {
                SponsorInfo sponsor = CreateSponsorInfo(sponsorBalanceData.Value);
                AvailableSponsors.Add(sponsor);
            }

            foreach (PowerItem item in powerItems)
            {
                switch (item.Type)
                {
                    case PowerItemType.PowerUp:
                    foreach(PowerUpInfo powerUp in AvailablePowerUps)
                    {
                        if (powerUp.Id == item.Id)
                        {
                            ActivatePowerUp(powerUp, item);
                            break;
                        }
                    }
                    break;
                    case PowerItemType.Sponsor:
                    foreach(SponsorInfo sponsor in AvailableSponsors)
                    {
                        if (sponsor.Id == item.Id)
                        {
                            ActivateSponsor(sponsor, item);
                            break;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Dispatches on the runtime type; any other type is logged and treated as inactive.
        /// </summary>
        public bool IsPowerItemActive(IPowerItemInfo powerItem)
        {
            if (powerItem is PowerUpInfo)
            {
                return IsPowerUpActive(powerItem as PowerUpInfo);
            }
            else if (powerItem is SponsorInfo)
            {
                return IsSponsorActive(powerItem as SponsorInfo);
            }
            else
            {
                Debug.LogError("The power item " + powerItem.Id + " was of an unsupported type " + powerItem.GetType() + ".");
                return false;
            }
        }

        /// <summary>
        /// True when a power-up is equipped under the "C"+category key or an active sponsor has
        /// that category.
        /// </summary>
        public bool IsPowerItemCategoryActive(int powerItemCategory)
        {
            return (EquippedPowerups.ContainsKey("C" + powerItemCategory) || ActiveSponsors.Find(sponsorToCheck => sponsorToCheck.Category == powerItemCategory) != null);
        }

        public PowerUpInfo GetPowerupInfoById(string id)
        {
            return ActivePowerUps.Find(x => x.Id == id);
        }

        /// <summary>
        /// Prefers the equipped power-up, but only when it is also in ActivePowerUps; otherwise it
        /// falls back to the first active sponsor of that category, or null.
        /// </summary>
        public IPowerItemInfo GetActivePowerItemInCategory(int powerItemCategory)
        {
            IPowerItemInfo item = null;
            if (EquippedPowerups.ContainsKey("C" + powerItemCategory)) 
            {
                item = GetPowerupInfoById(EquippedPowerups["C" + powerItemCategory]);
            }

            if (item == null)
            {
                item = ActiveSponsors.Find(sponsorToCheck => sponsorToCheck.Category == powerItemCategory);
            }
            return item;
        }

        /// <summary>
        /// Inactive items report MaxCharges. Active items with time expiry lose one charge per
        /// elapsed hour and have LastUpdateTime moved to now, so repeated reads deduct only new
        /// time: 5400 seconds since the last read removes 1.5. Reaching zero or below deactivates
        /// the item, and the value returned is then -1.
        /// </summary>
        public float GetItemCharges(IPowerItemInfo info)
        {
            if (info is PowerUpInfo)
            {
                PowerUpInfo powerUp = info as PowerUpInfo;
                // Power-ups count as active when equipped; sponsors count as active when in
                // ActiveSponsors.
                bool isActive = IsPowerUpActive(info as PowerUpInfo);

                if (!isActive)
                {
                    return info.MaxCharges;
                }
                else
                {
                    if (powerUp.ExpirationType == PowerItemExpirationType.Time)
                    {
                        long newTime = TimeProvider.UnixTimeUTC;
                        long timePassed = newTime - powerUp.LastUpdateTime;
                        powerUp.LastUpdateTime = newTime;

                        powerUp.Charges -= (float)timePassed / 60f / 60f; // number of hours

                        if (powerUp.Charges <= 0f)
                        {
                            DeactivatePowerUp(powerUp);
                        }
                    }

                    return powerUp.Charges;
                }
            }
            else if (info is SponsorInfo)
            {
                SponsorInfo sponsor = info as SponsorInfo;
                bool isActive = IsSponsorActive(info as SponsorInfo);

                if (!isActive)
                {
                    return info.MaxCharges;
                }
                else
                {
                    if (sponsor.ExpirationType == PowerItemExpirationType.Time)
                    {
                        long newTime = TimeProvider.UnixTimeUTC;
                        long timePassed = newTime - sponsor.LastUpdateTime;
                        sponsor.LastUpdateTime = newTime;

                        sponsor.Charges -= (float)timePassed / 60f / 60f; // number of hours

                        if (sponsor.Charges <= 0f)
                        {
                            DeactivateSponsor(sponsor);
                        }
                    }

                    return sponsor.Charges;
                }
            }
            else
            {
                Debug.LogError("The item " + info.Id + " is an unsupported power item type.");
                return info.MaxCharges;
            }
        }

        /// <summary>
        /// Checks equipment only, not membership in ActivePowerUps.
        /// </summary>
        public bool IsPowerUpActive(PowerUpInfo powerUp)
        {
            return EquippedPowerups.Values.Contains(powerUp.Id);
        }
        /// <summary>
        /// Copies the saved charges and stamps the current time, so time-based charges count down
        /// from activation; the item is appended without checking whether it is already in the
        /// list.
        /// </summary>
        public void ActivatePowerUp(PowerUpInfo powerUpToActivate, PowerItem activePowerItemData)
        {
            powerUpToActivate.Charges = activePowerItemData.Charges;
            powerUpToActivate.LastUpdateTime = TimeProvider.UnixTimeUTC;
            ActivePowerUps.Add(powerUpToActivate);
        }

        /// <summary>
        /// Marks the item with -1 charges and -1 time and removes it from ActivePowerUps; its
        /// EquippedPowerups entry is left in place.
        /// </summary>
        public void DeactivatePowerUp(PowerUpInfo powerUpToDeactivate)
        {
            powerUpToDeactivate.Charges = (float)(-1);
            powerUpToDeactivate.LastUpdateTime = (long)(-1);
            ActivePowerUps.Remove(powerUpToDeactivate);
        }

        /// <summary>
        /// Any power-up already in the same category is removed first, because Dictionary.Add
        /// throws on a duplicate key; both paths clear the cached car config.
        /// </summary>
        public void EquipPowerUp(PowerUpInfo powerUpToEquip)
        {
            if (EquippedPowerups.ContainsKey("C" + powerUpToEquip.Category))
            {
                UnequipPowerUp(powerUpToEquip.Category);
            }

            EquippedPowerups.Add("C" + powerUpToEquip.Category, powerUpToEquip.Id);
            TriggerCurrentCarUpdate();
        }

        public void UnequipPowerUp(int category)
        {
            EquippedPowerups.Remove("C" + category);
            TriggerCurrentCarUpdate();
        }

        public bool IsSponsorActive(SponsorInfo sponsor)
        {
            return ActiveSponsors.Contains(sponsor);
        }

        /// <summary>
        /// Re-activating a sponsor removes the earlier entry first, so the list holds it once, and
        /// it becomes ActiveSponsor either way.
        /// </summary>
        public void ActivateSponsor(SponsorInfo sponsorToActivate, PowerItem activePowerItemData)
        {
            if (ActiveSponsors.Contains(sponsorToActivate))
            {
                Debug.LogWarning("The sponsor " + sponsorToActivate.Id + " is already active and is trying to be activated twice. Removing the previous instance.");
                ActiveSponsors.Remove(sponsorToActivate);
            }

            sponsorToActivate.Charges = activePowerItemData.Charges;
            sponsorToActivate.LastUpdateTime = TimeProvider.UnixTimeUTC;
            ActiveSponsors.Add(sponsorToActivate);
            ActiveSponsor = sponsorToActivate;
        }

        /// <summary>
        /// ActiveSponsor is cleared only when it is this sponsor; another active sponsor is not
        /// promoted in its place.
        /// </summary>
        public void DeactivateSponsor(SponsorInfo sponsorToDeactivate)
        {
            sponsorToDeactivate.Charges = (float)(-1);
            sponsorToDeactivate.LastUpdateTime = (long)(-1);
            ActiveSponsors.Remove(sponsorToDeactivate);

            if (ActiveSponsor == sponsorToDeactivate)
            {
                ActiveSponsor = null;
            }
        }

		/// <summary>
		/// These setters write through the weight-class-keyed properties, so they need the matching
		/// dictionary loaded by SetData.
		/// </summary>
		public void SetCurrentLadderProgress(int newProgress)
		{
			CurrentLadderProgress = newProgress;
		}

		public void SetCurrentLadderPlace(int newPlace)
		{
			CurrentLadderPlace = newPlace;
		}

		public void SetCurrentLadderMysterCrateAbailability(bool availability)
		{
			CurrentLadderMysteryCrateAvailable = availability;
		}

		/// <summary>
		/// Does nothing when no audio controller was injected; the same holds for sound effects
		/// below.
		/// </summary>
		private void SetMusicState(bool state)
		{
			if (state)
			{
				if (AudioController != null) 
				{
					AudioController.UnmuteMusic ();
				}
			}
			else
			{
				if (AudioController != null) 
				{
					AudioController.MuteMusic ();
				}
			}
		}

		private void SetSoundEffectsState(bool state)
		{
			if (state)
			{
				if (AudioController != null) 
				{
					AudioController.UnmuteEffects();
				}
			}
			else
			{
				if (AudioController != null) 
				{
					AudioController.MuteEffects();
				}
			}
		}

		/// <summary>
		/// Does nothing when no handler was injected.
		/// </summary>
		private void SetEveryplayState(bool state)
		{
			if (state)
			{
				if (EveryplayHandler != null) 
				{
					EveryplayHandler.AllowEveryplayService = true;
				}
			}
			else
			{
				if (EveryplayHandler != null) 
				{
					EveryplayHandler.AllowEveryplayService = false;
				}
			}
		}

		private void SetAutoLaneCentreState(bool state)
		{
			AutoLaneCentre = state;
		}

		/// <summary>
		/// Creates the funnel's list on first use and appends the step without checking for
		/// repeats; Funnels must be non-null, which SetData guarantees.
		/// </summary>
		public void CompleteFunnelStep(string funnelId, int funnelStepId)
		{
			if (!Funnels.ContainsKey(funnelId))
			{
				Funnels.Add(funnelId, new System.Collections.Generic.List<int>());
			}
			
			Funnels[funnelId].Add(funnelStepId);
		}

		/// <summary>
		/// False for an unknown funnel; otherwise plain membership of the step number.
		/// </summary>
		public bool IsFunnelStepCompleted(string funnelId, int funnelStepId)
		{
			if (!Funnels.ContainsKey(funnelId))
			{
				return false;
			}
			
			bool finished = Funnels[funnelId].Contains(funnelStepId);
			return finished;
		}

		/// <summary>
		/// Step ids are 1-based positions in the balance data's step list: the first name gives 1
		/// and a name not in the list gives 0. An unknown funnel id throws.
		/// </summary>
		private int GetFunnelStepIdFromName(string funnelId, string funnelStepName)
		{
			int step = (BalanceDataProvider.MetricsFunnelData[funnelId].FunnelSteps.IndexOf(funnelStepName)) + 1;
			return step;
		}

		/// <summary>
		/// An already-recorded step returns early; otherwise the step is sent and recorded locally
		/// only when a success response arrives, so a failed send leaves it unrecorded and the next
		/// call sends it again.
		/// </summary>
		public void LogFunnelEvent(string funnelId, string funnelStepName)
		{
			int funnelStepId = GetFunnelStepIdFromName (funnelId, funnelStepName);
			if (IsFunnelStepCompleted (funnelId, funnelStepId))
			{
				return;
			}

            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<LogFunnelMsg, LogFunnelMsg.Success, LogFunnelMsg.Failure>
                (new LogFunnelMsg(this, funnelId, funnelStepId, "NA"), delegate(LogFunnelMsg.Success response)
                    {
                        CompleteFunnelStep(funnelId, funnelStepId);
                    }, delegate(LogFunnelMsg.Failure response)
                    {

                    }), string.Empty);
		}

        /// <summary>
        /// Re-applies campaign-driven unlocks from zone progress. For each zone with positive
        /// truncated progress, every campaign entry before that position applies its counter data:
        /// IsToUnlock entries are unlocked if locked, the others are locked if unlocked. A 10-race
        /// campaign at progress 9 whose main race is not yet unlocked processes all 10 entries.
        /// </summary>
        internal void CheckUnlocks()
        {
			// Marks the buy-car tutorial as finished for a player with zero Light progress whose
			// current car id is Hawk; Zones must contain "Light".
			if (Zones["Light"].MainLocationProgress == 0.0f && CurrentCarId == "Hawk" && !UnlockSystem.IsUnlocked(UnlockId.BuyCarTutorialFinished))
			{
                SetPersistentUnlock(UnlockId.BuyCarTutorialFinished, UnlockState.UnlockedNew);
			}

			foreach (ZoneInfo zone in Zones.Values)
			{
				int zoneProgess = (int)zone.MainLocationProgress;
				if (zoneProgess <= 0)
				{
					continue;
				}

				List<string> campaignList = BalanceDataProvider.CampaignData.GetCampaignFromWeightClass(zone.WeightClass);
				int campaignCount = campaignList.Count;

				if (WeightClass.Middle.ToString().Equals(zone.WeightClass))
				{
					zoneProgess--; //Middle weight has one quest before its first location - tutorial
				}

				if(!zone.MainRaceUnlocked && zoneProgess == campaignCount - 1)
				{
					zoneProgess++; //this is here so that it can get the end race unlocks
				}

				// Also bounded by campaignCount, so progress past the end of the list never
				// indexes beyond it.
				for (int counter = 0; counter < zoneProgess && counter < campaignCount; counter++)
				{
					string campaignString = campaignList[counter];
					if (BalanceDataProvider.TutorialRaceCounter.ContainsKey(campaignString))
					{
						TutorialRaceCounterData[] counterDatas = BalanceDataProvider.TutorialRaceCounter[campaignString];

						foreach (TutorialRaceCounterData counterData in counterDatas)
						{
							if (counterData.IsToUnlock)
							{
								if (!UnlockSystem.IsUnlocked(counterData.UnlockValue))
								{
                                    SetPersistentUnlock(counterData.UnlockValue, UnlockState.UnlockedNew);
								}
							}
							else
							{
								if (UnlockSystem.IsUnlocked(counterData.UnlockValue))
								{
                                    SetPersistentUnlock(counterData.UnlockValue, UnlockState.Locked);
								}
							}
						}
					}
				}
			}
        }
        /// <summary>
        /// Applies the state locally first, then publishes the persistent change: Locked maps to
        /// Remove and every other state to Add.
        /// </summary>
        public void SetPersistentUnlock(UnlockId unlock, UnlockState state)
        {
            var changeType = ChangePersistentUnlockMsg.PersistentUnlockChangeType.Add;
            if (state == UnlockState.Locked)
                changeType = ChangePersistentUnlockMsg.PersistentUnlockChangeType.Remove;

            var persistentUnlockMsg = new ChangePersistentUnlockMsg(this, unlock.ToString(), changeType);
            UnlockSystem.SetUnlockState(unlock, state);
            MessengerHub.Publish(persistentUnlockMsg);
        }

        public bool OwnsCar(string id)
		{
			return OwnedCars.ContainsKey(id);
		}

		/// <summary>
		/// Maps the zone's weight class to its grinder unlock and returns the DescriptionId of the
		/// first campaign race that references it. A weight class without a case keeps the Light id
		/// assigned before the switch, and the zone's WeightClass string must parse as a
		/// WeightClass.
		/// </summary>
		internal string GetRaceUnlockGrinder(string zoneId)
		{
			ZoneInfo zone = Zones[zoneId];
			WeightClass weightClass = (WeightClass)Enum.Parse(typeof(WeightClass), zone.WeightClass);

			UnlockId unlockSearchingFor = UnlockId.LightGrindUnlocked;
			switch (weightClass)
			{
                case WeightClass.Light:
				unlockSearchingFor = UnlockId.LightGrindUnlocked;
				break;
                case WeightClass.Middle:
				unlockSearchingFor = UnlockId.MiddleGrindUnlocked;
				break;
                case WeightClass.Heavy:
				unlockSearchingFor = UnlockId.HeavyGrindUnlocked;
				break;
                case WeightClass.Cruiser:
				unlockSearchingFor = UnlockId.CruiserGrindUnlocked;
				break;
                case WeightClass.Superheavy:
                unlockSearchingFor = UnlockId.SuperheavyweightGrindLocation;
                break;
			}
 
			string campaignString = GetCampaignStringForUnlock(zone, unlockSearchingFor);
			return BalanceDataProvider.RaceBalanceData[campaignString].DescriptionId;
		}

		/// <summary>
		/// Same lookup for the multiplayer unlock; Superheavy has no case here and searches for the
		/// Light id.
		/// </summary>
		internal string GetRaceUnlockMultiplayer(string zoneId)
		{
			ZoneInfo zone = Zones[zoneId];
			WeightClass weightClass = (WeightClass)Enum.Parse(typeof(WeightClass), zone.WeightClass);
            
			UnlockId unlockSearchingFor = UnlockId.LightMultiplayerUnlocked;
			switch (weightClass)
			{
                case WeightClass.Light:
				unlockSearchingFor = UnlockId.LightMultiplayerUnlocked;
				break;
                case WeightClass.Middle:
				unlockSearchingFor = UnlockId.MiddleMultiplayerUnlocked;
				break;
                case WeightClass.Cruiser:
				unlockSearchingFor = UnlockId.CruiserMultiplayerUnlocked;
				break;
                case WeightClass.Heavy:
				unlockSearchingFor = UnlockId.HeavyMultiplayerUnlocked;
				break;
			}

			string campaignString = GetCampaignStringForUnlock(zone, unlockSearchingFor);
			return BalanceDataProvider.RaceBalanceData[campaignString].DescriptionId;
		}

		/// <summary>
		/// Same lookup for the owned-event unlock, with the same Light fallback for weight classes
		/// without a case.
		/// </summary>
		internal string GetRaceUnlockOwnedEvent(string zoneId)
		{
			ZoneInfo zone = Zones[zoneId];
			WeightClass weightClass = (WeightClass)Enum.Parse(typeof(WeightClass), zone.WeightClass);

			UnlockId unlockSearchingFor = UnlockId.LightSpecificUnlocked;
			switch (weightClass)
			{
                case WeightClass.Light:
				unlockSearchingFor = UnlockId.LightSpecificUnlocked;
				break;
                case WeightClass.Middle:
				unlockSearchingFor = UnlockId.MiddleSpecificUnlocked;
				break;
                case WeightClass.Cruiser:
				unlockSearchingFor = UnlockId.CruiserSpecificUnlocked;
				break;
                case WeightClass.Heavy:
				unlockSearchingFor = UnlockId.HeavySpecificUnlocked;
				break;
			}

			string campaignString = GetCampaignStringForUnlock(zone, unlockSearchingFor);
			return BalanceDataProvider.RaceBalanceData[campaignString].DescriptionId;
		}

		/// <summary>
		/// Searches only the Light zone's campaign, looking for the dark web unlock.
		/// </summary>
		internal string GetRaceUnlockDarkwebEvent()
		{
			ZoneInfo zone = Zones["Light"];
			UnlockId unlockSearchingFor = UnlockId.DarkwebUnlocked;

			string campaignString = GetCampaignStringForUnlock(zone, unlockSearchingFor);
			return BalanceDataProvider.RaceBalanceData[campaignString].DescriptionId;
		}

		/// <summary>
		/// Scans the campaign in order and returns the first race id whose counter data names the
		/// unlock, whether that entry unlocks or relocks it; with no match it returns string.Empty.
		/// </summary>
		private string GetCampaignStringForUnlock(ZoneInfo _zone, UnlockId _unlockSearchingFor)
		{
			List<string> campaignList = BalanceDataProvider.CampaignData.GetCampaignFromWeightClass(_zone.WeightClass);

			int campaignCount = campaignList.Count;

			for (int counter = 0; counter < campaignCount; counter++)
			{
				string campaignString = campaignList[counter];
				if (BalanceDataProvider.TutorialRaceCounter.ContainsKey(campaignString))
				{
					TutorialRaceCounterData[] counterDatas = BalanceDataProvider.TutorialRaceCounter[campaignString];
					
					foreach (TutorialRaceCounterData counterData in counterDatas)
					{
                        if (counterData.UnlockValue.Equals(_unlockSearchingFor))
						{
							return campaignString;
						}
					}
				}
			}

			return string.Empty;
		}

		public bool CanAfford(Price price)
		{
			return Currency.HardCurrency > price.HardCurrency || Currency.SoftCurrency > price.SoftCurrency;
		}

		/// <summary>
		/// Builds display data for each raw entry, resolving its key through
		/// GetMaterialStringIdFromIntId and reading loca, image and rarity from frontend data,
		/// where the resolved id must exist. rawMaterials must be non-null, and two raw keys that
		/// resolve to the same id make Dictionary.Add throw.
		/// </summary>
		public Dictionary<string, MaterialData> ConvertRawMaterialsToMaterialData(Dictionary<string, int> rawMaterials)
		{
			Dictionary<string, MaterialData> materials = new Dictionary<string, MaterialData>();
			foreach (KeyValuePair<string, int> pair in rawMaterials)
			{
				string materialId = GetMaterialStringIdFromIntId(pair.Key);
				MaterialData material = new MaterialData();
				material.Id = materialId;
				material.Amount = pair.Value;
				material.LocaId = BalanceDataProvider.MaterialFrontendData.Materials[materialId].LocaId;
                material.ImgId = BalanceDataProvider.MaterialFrontendData.Materials[materialId].ImgId;
				material.Rarity = (RarityId)BalanceDataProvider.MaterialFrontendData.Materials[materialId].Rarity;
				
				materials.Add(materialId, material);
			}
			
			return materials;
		}

		/// <summary>
		/// Tries the key as given, then with an "M" prefix (7 becomes "M7"), and otherwise logs an
		/// error and returns "Material1Common".
		/// </summary>
		private string GetMaterialStringIdFromIntId(string materialId)
		{
			if (!BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds.ContainsKey(materialId))
			{
                string materialIdWithPrefix = "M" + materialId;
                if (!BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds.ContainsKey("M" + materialId))
                {
                    Debug.LogError ("The material id " + materialId + " was not found in the front end material data.");
                    return "Material1Common";
                }
                else
                {
                    return BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds[materialIdWithPrefix];
                }
			}
			return BalanceDataProvider.MaterialFrontendData.MaterialIntIdsToStringIds[materialId];
		}

		/// <summary>
		/// Adds amounts into Materials, creating a zero-amount entry with the incoming display data
		/// for a new key; 3 held plus 2 incoming leaves 5. Existing entries keep their own display
		/// data.
		/// </summary>
		public void AddMaterials(Dictionary<string, MaterialData> materials)
		{
			foreach (string key in materials.Keys)
			{
				if (!Materials.ContainsKey(key))
				{
					MaterialData armorMaterial = new MaterialData();
					armorMaterial.Id = key;
					armorMaterial.Amount = 0;
					armorMaterial.LocaId = materials[key].LocaId;
                    armorMaterial.ImgId = materials[key].ImgId;
					armorMaterial.Rarity = materials[key].Rarity;
					
					Materials.Add(key, armorMaterial);
				}
				
				Materials[key].Amount += materials[key].Amount;
			}
		}

		/// <summary>
		/// A selection made at the grind location whose race id lacks "_Grind" is redirected:
		/// "_Main" ids go to the main location, "_MP" ids go to multiplayer, others keep the grind
		/// location id, and none of them are treated as grinding.
		/// </summary>
		public void SelectRaceSuccess(string raceId, string locationId)
		{
			CurrentLocationId = locationId;
            bool isGrinding = "GrindLocation".Equals(CurrentLocationId);
            if (isGrinding && !raceId.Contains("_Grind"))
			{
				if (raceId.Contains("_Main"))
				{
					CurrentLocationId = "MainLocation";
				}
				else if(raceId.Contains("_MP"))
				{
					CurrentLocationId = MULTIPLAYER_LOCATION_ID;
				}
                isGrinding = false;
			}
            // raceId must be a key of RaceBalanceData.
            RaceData raceDataToSet = new RaceData(this.BalanceDataProvider.RaceBalanceData[raceId], this.BalanceDataProvider);
			SelectedRaceData = raceDataToSet;
			if (isGrinding)
			{
				bool fail = false;
				// raceDataToSet is already SelectedRaceData at this point, so the grinder pick is
				// written into it once.
				SetGrinderOpponentInCurrentRaceData(raceDataToSet, raceDataToSet.GetGrinderDifficultyFromId(ref fail));
				if (fail)
				{
					Debug.LogError("SelectRaceSuccess GetGrinderDifficultyFromId Error - (raceId: " + raceId + "locationId: " + locationId + ")");
				}
			}
            // These figures are read after any grinder swap has changed the opponent's car, and
            // difficulty is judged against CurrentCar.
            CurrentRaceOpponentMaximumIF = raceDataToSet.Opponent.GetMaxRaceImpactForce();
            CurrentRaceOpponentDifficulty = raceDataToSet.Opponent.GetDifficulty(CurrentCar);

            // The stored story is the sequence's before-race dialogue, or null when the race has
            // none.
            if (StorySequenceExistsForCurrentRace())
            {
                StoredZoneMapStorySequence = BalanceDataProvider.StoryData[SelectedRaceData.SequenceId].BeforeRace;
            }
            else
            {
                StoredZoneMapStorySequence = null;
            }
			Feedback.Log(LOG_TAG, "Selected Race: " + raceDataToSet.RaceId);

			TriggerChangeMessage();
		}

		/// <summary>
		/// Uses the supplied opponent in place of the balance data's and skips the location
		/// redirect, grinder swap and story lookup.
		/// </summary>
		public void SelectMultiplayerRaceSuccess(string raceId, string locationId, OpponentData opponent)
		{
			CurrentLocationId = locationId;
            RaceData raceDataToSet = new RaceData(this.BalanceDataProvider.RaceBalanceData[raceId], opponent, this.BalanceDataProvider);
            SelectedRaceData = raceDataToSet;
            CurrentRaceOpponentMaximumIF = raceDataToSet.Opponent.GetMaxRaceImpactForce();
            CurrentRaceOpponentDifficulty = raceDataToSet.Opponent.GetDifficulty(CurrentCar);
			Feedback.Log(LOG_TAG, "Selected Multiplayer Race: " + raceDataToSet.RaceId);

            TriggerChangeMessage();
        }

        /// <summary>
        /// Logs a warning and returns false when no race is selected; otherwise requires a
        /// non-empty sequence id present in the story data.
        /// </summary>
        public bool StorySequenceExistsForCurrentRace()
        {
            if (SelectedRaceData == null)
            {
                Feedback.Warning(LOG_TAG, "Race data is null, but you're referencing it!");
                return false;
            }

            return !String.IsNullOrEmpty(SelectedRaceData.SequenceId) && BalanceDataProvider.StoryData.ContainsKey(SelectedRaceData.SequenceId);
        }

		/// <summary>
		/// Ignored while the tutorial is running; otherwise stores the data with a fresh timestamp
		/// and passes it to PlayerHealth.UpdateValues.
		/// </summary>
		public void UpdatePlayerHealthData(PlayerHealthData healthData)
		{
			if (TutorialEntry.IsTheTutorialRunning(""))
			{
				return;
			}
			
			PlayerHealthData = healthData;
			PlayerHealthData.LastUpdateTime = TimeProvider.UnixTimeUTC;
			PlayerHealth.UpdateValues(healthData);
		}

        #region WHY IS THIS HERE

        /// <summary>
        /// Read-once value: a read returns what was set and resets it to Featured, so a second read
        /// gives Featured.
        /// </summary>
        public ShopCategories ShopCategoryToJumpTo
        {
			get 
			{
				ShopCategories category = _categoryToJumpTo;
				_categoryToJumpTo = ShopCategories.Featured;
				return category;
			}
			set
			{
				_categoryToJumpTo = value;
			}
        }

		/// <summary>
		/// Read-once like the shop category, resetting to Overview after each read.
		/// </summary>
		public DarkWebPages DarkWebPageToJumpTo
		{
			get 
			{
				DarkWebPages page = _darkWebPageToJumpTo;
				_darkWebPageToJumpTo= DarkWebPages.Overview;
				return page;
			}
			set
			{
				_darkWebPageToJumpTo = value;
			}
		}
        #endregion WHY IS THIS HER
    }
}
