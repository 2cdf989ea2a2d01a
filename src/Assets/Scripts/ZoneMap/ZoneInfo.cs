/*
 * Holds one zone's map state, which is serialized to JSON: ownership counts, progress and control
 * flags. Instances are created through ZenjectCreationConverter. JsonIgnore keeps the services,
 * the LocationData map and every computed property out of the JSON. Static zone data is looked up
 * by ZoneId in the balance data on each access. Unlocks for specific locations depend on which
 * cars the player owns.
 */
using UnityEngine;
using Crashers.GameStates;
using Crashers;
using System.Collections.Generic;
using Newtonsoft.Json;
using Happy.Utils;
using Happy.Localization;
using Happy.Feedback_;
using RaceGlobals;

namespace Crashers
{
    [JsonConverter(typeof(ZenjectCreationConverter<ZoneInfo>))]
    public class ZoneInfo
    {
        [JsonIgnore]
        private const string LOG_TAG = "ZoneInfo";
        public string ZoneId;
        public string WeightClass;
        public float MainLocationProgress;

        public int CurrentOwnership;
        public int PreviousOwnership;
        public int MaxOwnership;

        public bool UnderPlayerControl;
        public bool IsUnlocked;

        [JsonIgnore]
        private UserAccount UserAccount;
        [JsonIgnore]
        private IBalanceDataProvider BalanceDataProvider;
        [JsonIgnore]
        private ILocalizationService LocalizationService;

        /// <summary>
        /// Keyed by location id, which is how SpecificRaceUnlocked and getAssumedCarId index it. A
        /// missing key throws there.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, LocationData> LocationData;

        public ZoneInfo(UserAccount userAccount, IBalanceDataProvider balanceDataProvider, IUnlockSystem<UnlockId> unlockSystem, ILocalizationService locaService)
        {
            UserAccount = userAccount;
            BalanceDataProvider = balanceDataProvider;
            LocalizationService = locaService;
        }

        /// <summary>
        /// These three properties pass fixed location ids to SpecificRaceUnlocked, so each of those
        /// keys must exist in LocationData.
        /// </summary>
        [JsonIgnore]
        public bool SpecificLocation1Unlocked { get { return SpecificRaceUnlocked("SpecificLocation1"); } }

        [JsonIgnore]
        public bool SpecificRace2Unlocked { get { return SpecificRaceUnlocked("SpecificLocation2"); } }

        [JsonIgnore]
        public bool SpecificRace3Unlocked { get { return SpecificRaceUnlocked("SpecificLocation3"); } }

        /// <summary>
        /// The inverse of UnderPlayerControl.
        /// </summary>
        [JsonIgnore]
        public bool MainRaceUnlocked { get { return !UnderPlayerControl; } }

        /// <summary>
        /// Compares the player's current car with the weight class taken from balance data. The
        /// stored IsUnlocked field is not consulted.
        /// </summary>
        [JsonIgnore]
        public bool Unlocked
        {
            get
            {
                WeightClass weightClass = GetWeightClassType();
                return UserAccount.HasCurrentCarOfWeightClass(weightClass);
            }
        }

        /// <summary>
        /// Looked up by ZoneId on every access, not cached. LocaId and LocalizedZoneName go through
        /// this lookup too.
        /// </summary>
        [JsonIgnore]
        public ZoneBalanceData BalanceData
        {
            get
            {
                ZoneBalanceData packageData = BalanceDataProvider.ZoneBalanceData[ZoneId];
                return packageData;

            }
        }

        [JsonIgnore]
        public string LocaId
        {
            get
            {
                return BalanceData.LocaId;
            }
        }

        [JsonIgnore]
        public string LocalizedZoneName
        {
            get
            {
                return LocalizationService.GetLocalizedText(LocaId);
            }
        }

        /// <summary>
        /// Gathers the balance RaceData for every difficulty of the location and takes the first
        /// race's opponent CarId as the deciding car. The location counts as open when the player
        /// owns that car. The entry must be a DifficultyLocationData with at least one difficulty,
        /// otherwise the cast result or races[0] throws. Example: car ids A, A, B log a warning,
        /// and ownership of A still decides.
        /// </summary>
        public bool SpecificRaceUnlocked(string locationId)
        {
            DifficultyLocationData specificLocation = LocationData[locationId] as DifficultyLocationData;
            List<RaceData> races = new List<RaceData>();
            foreach (var difficulty in specificLocation.Difficulties)
            {
                races.Add(BalanceDataProvider.RaceBalanceData[difficulty.RaceId]);
            }

            //Check if AssumedCarId is the same in all Races, and use that for unlock
            string assumedCarId = races[0].Opponent.CarId;
            bool racesUseSameCarId = true;
            races.ForEach(x => { if (x.Opponent.CarId != assumedCarId) racesUseSameCarId = false; });
            if (!racesUseSameCarId)
            {
                Feedback.Warning(LOG_TAG, "Not all possible races for " + locationId + " use same assumed carId: " + assumedCarId);
            }

            bool isUnlocked = UserAccount.OwnsCar(assumedCarId);
            return isUnlocked;
        }

        /// <summary>
        /// Same lookup and consistency warning as SpecificRaceUnlocked, but returns the car id
        /// instead of checking ownership.
        /// </summary>
        public string getAssumedCarId(string locationId)
        {
            DifficultyLocationData specificLocation = LocationData[locationId] as DifficultyLocationData;
            List<RaceData> races = new List<RaceData>();
            foreach (var difficulty in specificLocation.Difficulties)
            {
                races.Add(BalanceDataProvider.RaceBalanceData[difficulty.RaceId]);
            }

            //Check if AssumedCarId is the same in all Races, and use that for unlock
            string assumedCarId = races[0].Opponent.CarId;
            bool racesUseSameCarId = true;
            races.ForEach(x => { if (x.Opponent.CarId != assumedCarId) racesUseSameCarId = false; });
            if (!racesUseSameCarId)
            {
                Feedback.Warning(LOG_TAG, "Not all possible races for " + locationId + " use same assumed carId: " + assumedCarId);
            }

            return assumedCarId;
        }

        /// <summary>
        /// Reads the weight class from balance data, not from the serialized WeightClass string.
        /// </summary>
        public WeightClass GetWeightClassType()
        {
            return BalanceDataProvider.ZoneBalanceData[ZoneId].WeightClass;
        }

        /// <summary>
        /// Snapshots the current ownership so a later change to CurrentOwnership can be compared
        /// against it.
        /// </summary>
        public void UpdatePreviousZoneOwnership()
        {
            PreviousOwnership = CurrentOwnership;
        }

        /// <summary>
        /// True only when the player's next campaign race, rated against the current car, comes out
        /// VeryHard. Any other rating returns false.
        /// </summary>
        internal bool IsNextRaceNoWay()
        {
            RaceData nextCampaignRace = UserAccount.GetNextCampaignEvent();
            OpponentData nextOpponentData = new OpponentData( nextCampaignRace.Opponent);
            OpponentDifficulty diff = nextOpponentData.GetDifficulty(UserAccount.CurrentCar);
            return diff == OpponentDifficulty.VeryHard;
        }
    }

}
