/*
 * Keeps the map screen's current selection (zone, race location, grinder difficulty, car id and
 * resolved race data) and raises an event whenever one of them changes. Selecting a zone clears
 * the race location. Selecting a location resolves a race id from the location's type, asks
 * UserAccount to select that race and copies the result into SelectedRaceData. For the location
 * with id GrindLocation, the race's opponent and reward values come from a server reply, which is
 * cached and written into the shared balance data before the race is selected. Race cost and
 * whether a car can race come from the selected race, or from the zone's main campaign race when
 * none is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Happy.Messages;
using Foundation;

namespace Crashers {
    public class ZoneMap {
        private const string LOG_TAG = "ZoneMap";

        public bool IsBlockedByTutorial;
        public GameObject InputBlocker;

        private UserAccount UserAccount;
        private GameSparksUtil GameSparksUtil;

        public ZoneMap(UserAccount userAccount, GameSparksUtil gameSparksUtil, IBalanceDataProvider balanceDataProvider) {
            UserAccount = userAccount;
            GameSparksUtil = gameSparksUtil;
            BalanceDataProvider = balanceDataProvider;
        }

        RaceData _SelectedRaceData;
        public RaceData SelectedRaceData {
            get {
                return _SelectedRaceData;
            }
            set {
                // The event fires only when the reference changes, so assigning the same RaceData
                // twice raises it once.
                if (_SelectedRaceData != value) {
                    _SelectedRaceData = value;
                    OnSelectedRaceDataAvailable(value);
                }
            }
        }

        /// <summary>
        /// All callbacks start as empty delegates, so the setters can invoke them without a null
        /// check when nothing has subscribed.
        /// </summary>
        public System.Action OnPowerUpSelected = delegate { };
        public event System.Action<ZoneInfo> OnSelectedZoneChanged = delegate (ZoneInfo newSelectedZone) { };
        public event System.Action<WeightClass> OnSelectedWeightClassChanged = delegate (WeightClass newSelectedWeightClass) { };
        public event System.Action<string> OnSelectedCarIdChanged = delegate (string newSelectedCarId) { };
        public event System.Action<LocationData> OnSelectedRaceLocationChanged = delegate (LocationData newSelectedRaceLocation) { };
        public event System.Action<GrindLocationDifficulty> OnSelectedDifficultyChanged = delegate (GrindLocationDifficulty newSelectedDifficulty) { };
        public event System.Action<RaceData> OnSelectedRaceDataAvailable = delegate (RaceData selectedRaceData) { };

        /// <summary>
        /// Builds a new dictionary on every read, copying UserAccount.Zones but leaving out the
        /// entry keyed "Superheavy". Adding or removing keys in the result leaves the account's
        /// collection untouched.
        /// </summary>
        public Dictionary<string, ZoneInfo> AllZones {
            get {
                Dictionary<string, ZoneInfo> result = new Dictionary<string, ZoneInfo>();
                foreach (KeyValuePair<string, ZoneInfo> zone in UserAccount.Zones) {
                    if (zone.Key == "Superheavy") continue;
                    result[zone.Key] = zone.Value;
                }
                return result;
            }
        }

        /// <summary>
        /// Holds the zone that was selected before the latest change made through the SelectedZone
        /// setter; GetZoneFromAccount does not update it.
        /// </summary>
        public ZoneInfo LastZone { get; private set; }

        ZoneInfo _SelectedZone;
        public ZoneInfo SelectedZone {
            get {
                return _SelectedZone;
            }
            set {
                // The order matters. The previous zone is saved into LastZone, then the race
                // location is cleared, which also clears the race data and fires those events.
                // Only then do OnSelectedZoneChanged listeners run, so they find no location left
                // over from the old zone.
                if (_SelectedZone != value)
                {
                    LastZone = _SelectedZone;
                    _SelectedZone = value;
                    SelectedRaceLocation = null;
                    OnSelectedZoneChanged(value);
                }
            }
        }

        public CarConfig PlayerCurrentCarConfig {
            get {
                return UserAccount.CurrentCar;
            }
        }

        public bool CurrentCarCanRace {
            // Runs the CarCanRace health check for the account's current car.
            get { return CarCanRace(UserAccount.CurrentCar.CarId); }
        }

        public void SelectZone(string id) {
            // This goes through the SelectedZone setter, so passing the id of the zone that is
            // already selected changes nothing and fires no events.
            SelectedZone = UserAccount.Zones[id];
        }

        public void GetZoneFromAccount() {
            // Writes the backing field directly and skips the setter. LastZone and the race
            // location keep their values, and OnSelectedZoneChanged fires even when the zone is
            // unchanged.
            _SelectedZone = UserAccount.SelectedZone;
            OnSelectedZoneChanged(SelectedZone);
        }



        /// <summary>
        /// Holds the last grinder reply from the server. It is reused when a later selection asks
        /// for a race id that the reply already contains.
        /// </summary>
        private GameSparks.Core.GSData CurrentGrinderData;
        private IBalanceDataProvider BalanceDataProvider;
        /// <summary>
        /// Zenject fills this field after construction, so it cannot be used inside the
        /// constructor.
        /// </summary>
        [Inject]
        private IHappyMessengerHub MessengerHub;

        public float RaceCostForCurrentCar {
            get {
                // Looks up the armor health influence by the current car's weight class name, then
                // lets the car scale the base RaceCost; the int cost is widened to float here.
                float armorHealthInfluence = BalanceDataProvider.WeightclassBalanceData[UserAccount.CurrentCar.WeightClass.ToString()].ArmorHealthInfluence;
                float baseCost = RaceCost;
                return UserAccount.CurrentCar.RaceCostAfterArmor(baseCost, armorHealthInfluence);
            }
        }

        public int RaceCost {
            get {
                // With no race selected, the cost comes from the race the zone's main campaign is
                // at: LocationData["MainLocation"], then Campaign[MainLocationProgress], then that
                // race's RaceBalanceData entry. Each missing link is logged and yields the fixed
                // cost 15.
                if (SelectedRaceData == null) {
                    if(SelectedZone == null)
                    {
                        Debug.LogError("get_RaceCost SelectedRaceData == null and SelectedZone is null");
                        return 15;
                    }
                    if(SelectedZone.LocationData == null)
                    {
                        Debug.LogError("get_RaceCost LocationData == null and SelectedZone.LocationData is null");
                        return 15;
                    }
                    CampaignLocationData campaignLocationData = SelectedZone.LocationData["MainLocation"] as CampaignLocationData;
                    if(campaignLocationData == null)
                    {
                        Debug.LogError("get_RaceCost SelectedRaceData == null and campaignLocationData is null");
                        return 15;
                    }
                    if(campaignLocationData.Campaign == null)
                    {
                        Debug.LogError("get_RaceCost SelectedRaceData == null and campaignLocationData.Campaign is null");
                        return 15;
                    }
                    CampaignLocationData.CampaignRace race = null;
                    // Progress must index the campaign. With 5 campaign races, progress 0 to 4 is
                    // read, while 5 or -1 is logged and returns 15.
                    if (SelectedZone.MainLocationProgress < 0 || SelectedZone.MainLocationProgress >= campaignLocationData.Campaign.Length)
                    {
                        Debug.LogError("get_RaceCost SelectedRaceData == null and MainLocationProgress is out of range: " + SelectedZone.MainLocationProgress);
                        return 15;
                    }
                    race = campaignLocationData.Campaign[(int)SelectedZone.MainLocationProgress];
                    if(race == null)
                    {
                        Debug.LogError("get_RaceCost SelectedRaceData == null and race is null: " + race);
                        return 15;
                    }
                    if (BalanceDataProvider == null)
                    {
                        Debug.LogError("get_RaceCost BalanceDataProvider == null");
                        return 15;
                    }
                    if (BalanceDataProvider.RaceBalanceData == null)
                    {
                        Debug.LogError("get_RaceCost BalanceDataProvider.RaceBalanceData == null");
                        return 15;
                    }
                    string raceId = race.RaceId;
                    if (!BalanceDataProvider.RaceBalanceData.ContainsKey(raceId))
                    {
                        Debug.LogError("get_RaceCost RaceBalanceData does not contain data about this race: " + raceId);
                        return 15;
                    }
                    RaceData raceData = BalanceDataProvider.RaceBalanceData[raceId];
                    if (raceData == null)
                    {
                        Debug.LogError("get_RaceCost RaceBalanceData contains a null reference for this key: " + raceId);
                        return 15;
                    }
                    return raceData.RaceCost;
                }

                // A selected race takes precedence over the campaign fallback.
                return SelectedRaceData.RaceCost;
            }
        }

        private string _SelectedCarId;
        public string SelectedCarId {
            get {
                return _SelectedCarId;
            }
            set {
                // Fires OnSelectedCarIdChanged only when the id actually differs.
                if (_SelectedCarId != value) {
                    _SelectedCarId = value;
                    OnSelectedCarIdChanged(value);
                }
            }
        }

        /// <summary>
        /// The member is cast to int to index DifficultyLocationData.Difficulties, so Easy reads
        /// entry 0, Middle entry 1 and Hard entry 2. The member order must therefore match that
        /// array.
        /// </summary>
        public enum GrindLocationDifficulty {
            Easy,
            Middle,
            Hard,
        }

        /// <summary>
        /// The value is kept on UserAccount.CurrentGrinderDifficulty, not in this object.
        /// </summary>
        public GrindLocationDifficulty SelectedDifficulty {
            get {
                return UserAccount.CurrentGrinderDifficulty;
            }
            set {
                if(UserAccount.CurrentGrinderDifficulty != value) {
                    UserAccount.CurrentGrinderDifficulty = value;
                    OnSelectedDifficultyChanged(value);
                    // On the grinder location, a new difficulty maps to another race id. Cached
                    // server data is applied if it already holds that race; otherwise the data is
                    // requested. On other locations, the race is simply reselected for the new id.
                    if(SelectedRaceLocation != null && SelectedRaceLocation.Id == "GrindLocation") {
                        if(CurrentGrinderData != null && CurrentGrinderData.GetGSData(SelectedRaceId) != null) {
                            ReceiveGrinderData(CurrentGrinderData, SelectedRaceId);
                            UserAccount.SelectRaceSuccess(SelectedRaceId, SelectedRaceLocation.Id);
                            SelectedRaceData = UserAccount.SelectedRaceData;
                        }
                        else {
                            GetRaceDataFromGameSparks(SelectedRaceLocation, SelectedRaceId);
                        }
                    }
                    else if(SelectedRaceId != null) {
                        UserAccount.SelectRaceSuccess(SelectedRaceId, SelectedRaceLocation.Id);
                        SelectedRaceData = UserAccount.SelectedRaceData;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputed from the selected location's type on each read. It is null when no zone or
        /// location is selected, and for multiplayer locations.
        /// </summary>
        public string SelectedRaceId {
            get {
                if (SelectedZone == null) {
                    return null;
                }

                if (SelectedRaceLocation == null) {
                    return null;
                }

                switch (SelectedRaceLocation.Type) {
                    case LocationData.LocationType.Difficulty: {
                        DifficultyLocationData difficultyLocationData = SelectedRaceLocation as DifficultyLocationData;
                        // For example, with SelectedDifficulty Hard this returns
                        // Difficulties[2].RaceId.
                        return difficultyLocationData.Difficulties[(int)SelectedDifficulty].RaceId;
                    }
                    case LocationData.LocationType.Campaign: {
                        CampaignLocationData campaignLocationData = SelectedRaceLocation as CampaignLocationData;
                        // Campaign locations use their own Progression as the index.
                        return campaignLocationData.Campaign[campaignLocationData.Progression].RaceId;
                    }
                    case LocationData.LocationType.Special: {
                        SpecialLocationData specialLocationData = SelectedRaceLocation as SpecialLocationData;
                        // Special locations take the index from the account's special race value
                        // for the selected zone.
                        int specialRaceData = UserAccount.GetSpecialRaceData(SelectedZone.ZoneId);
                        return specialLocationData.Specials[specialRaceData].RaceId;
                    }
                    case LocationData.LocationType.Multiplayer: {
                        return null;
                    }
                    default: {
                        // Any other location type throws. The SelectedRaceLocation setter reads
                        // this property, so the exception can surface there too.
                        throw new System.Exception("Unhandled LocationData-Type: " + SelectedRaceLocation.Type);
                    }
                }
            }
        }

        LocationData _SelectedRaceLocation;
        public LocationData SelectedRaceLocation {
            get {
                return _SelectedRaceLocation;
            }
            set {
                if(_SelectedRaceLocation != value) {
                    _SelectedRaceLocation = value;
                    OnSelectedRaceLocationChanged(value);

                    // The account's race data is cleared on every change, so a race resolved for
                    // the previous location is not kept, even when the new one ends in an
                    // asynchronous request.
                    UserAccount.SelectedRaceData = null;

                    if(value == null) {
                        SelectedRaceData = null;
                    }

                    if (value == null) {
                        return;
                    }

                    // A location without a race id, such as a multiplayer one, ends with no race
                    // data.
                    if(SelectedRaceId == null) {
                        SelectedRaceData = null;
                        return;
                    }

                    // Counts the location selections that resolve a race id. A server reply is
                    // applied only if this counter has not moved since its request began.
                    selecetedRaceCounter++;
					if (_SelectedRaceLocation.Id == "GrindLocation") {
						// Without cached grinder data for this race id, the server reply completes
						// the selection, and SelectedRaceData stays null until then.
						if (CurrentGrinderData == null || CurrentGrinderData.GetGSData(SelectedRaceId) == null) {
							GetRaceDataFromGameSparks (value, SelectedRaceId);
							return;
						}
						else {
							ReceiveGrinderData (CurrentGrinderData, SelectedRaceId);
						}
					}

					// Asks the account to record the race, then copies the account's resulting
					// race data, which fires OnSelectedRaceDataAvailable if it changed.
					UserAccount.SelectRaceSuccess(SelectedRaceId, SelectedRaceLocation.Id);
					SelectedRaceData = UserAccount.SelectedRaceData;
				}
            }
        }

        /// <summary>
        /// Picks the first location in the zone whose Slot equals index, in the dictionary's
        /// enumeration order, and also stores it in UserAccount.LastSelectedLocation. An index of
        /// -1 with no matching slot clears the selection; any other unmatched index leaves the
        /// current location in place.
        /// </summary>
        public bool TrySelectRaceLocation(int index) {
            if (SelectedZone == null) {
                return false;
            }

            LocationData selectedLocationByIndex = null;
            if(SelectedZone.LocationData != null) {
                foreach (KeyValuePair<string, LocationData> locationData in SelectedZone.LocationData) {
                    if (locationData.Value.Slot == index) {
                        selectedLocationByIndex = locationData.Value;
                        break;
                    }
                }
            }

            if (selectedLocationByIndex != null) {
                SelectedRaceLocation = selectedLocationByIndex;
                UserAccount.LastSelectedLocation = SelectedRaceLocation;
                return true;
            }
            else {
                if(index == -1) {
                    SelectedRaceLocation = null;
                    UserAccount.LastSelectedLocation = SelectedRaceLocation;
                }
                return false;
            }
        }

        public bool TrySelectRaceLocation(string id) {
            if (SelectedZone == null) {
                return false;
            }

            LocationData locationData;
            // Looks the location up by its key; a missing id returns false and changes nothing.
            if (SelectedZone.LocationData.TryGetValue(id, out locationData)) {
                SelectedRaceLocation = locationData;
                UserAccount.LastSelectedLocation = SelectedRaceLocation;
                return true;
            }

            return false;
        }

        int selecetedRaceCounter;

        private float[] _ownershipLevelThresholds;
        public float[] OwnershipLevelThresholds {
            get { return _ownershipLevelThresholds; }
            set { _ownershipLevelThresholds = value; }
        }

        private void GetRaceDataFromGameSparks(LocationData location, string raceId) {
            // Captures the counter so the reply can tell whether another location was selected
            // while the request was in flight.
            var thisSelectedRaceCounter = selecetedRaceCounter;
            TaskManager.StartRoutine(
                GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectRaceMsg, SelectRaceMsg.Success, SelectRaceMsg.Failure>(
                    new SelectRaceMsg(this, location.Id, UserAccount.SelectedZone.ZoneId, raceId),
                    delegate (SelectRaceMsg.Success response) {
                        // A success without grinder data does nothing. With data, the cache is
                        // refreshed even for a stale reply, but it is applied and the race
                        // reselected only when the counter still matches.
                        if(response.grinderGSData != null) {
                            CurrentGrinderData = response.grinderGSData;
                            if(thisSelectedRaceCounter == selecetedRaceCounter) {
                                ReceiveGrinderData(response.grinderGSData, raceId);
                                // The race is reselected from the current SelectedRaceId, read
                                // again when the reply arrives.
                                if(SelectedRaceId != null) {
                                    UserAccount.SelectRaceSuccess(SelectedRaceId, SelectedRaceLocation.Id);
                                    SelectedRaceData = UserAccount.SelectedRaceData;
                                }
                            }
                        }
                    },
                    delegate (SelectRaceMsg.Failure response) {
                        // On failure, both this object's and the account's race data are cleared,
                        // so no race stays selected.
                        SelectedRaceData = null;
                        UserAccount.SelectedRaceData = null;
                    }
                ),
                string.Empty
            );
        }

        /// <summary>
        /// Copies server values for one race into the shared entry RaceBalanceData[raceId]: the
        /// opponent's ImpactForceMAX, the Grinder_Win reward list and the image ids from the
        /// Grinder_Win_Materials table.
        /// </summary>
        private void ReceiveGrinderData(GameSparks.Core.GSData grinderGSData, string raceId) {
            if(grinderGSData != null) {
                GameSparks.Core.GSData race = grinderGSData.GetGSData(raceId);

                GameSparks.Core.GSData opponentDataGS = race.GetGSData("Opponent");
                float impactForceMax = opponentDataGS.GetFloat("ImpactForceMAX").Value;
                BalanceDataProvider.RaceBalanceData[raceId].Opponent.ImpactForceMAX = impactForceMax;

                GameSparks.Core.GSData rewardsData = race.GetGSData("Rewards").GetGSData("DropTables");
                GameSparks.Core.GSData rewardsDropTableGS = rewardsData.GetGSData("Grinder_Win");
                List<GameSparks.Core.GSData> rewardsContentsGS = rewardsDropTableGS.GetGSDataList("Contents");
                List<DropTableData> rewards = new List<DropTableData>();
                foreach (var item in rewardsContentsGS) {
                    string name = item.GetString("Name");
                    string type = item.GetString("Type");
                    float min = (float)item.GetFloat("Min");
                    float max = (float)item.GetFloat("Max");

                    DropTableData itemData = new DropTableData();
                    itemData.Name = name;
                    itemData.Type = type;
                    // Min and Max are read as floats and truncated toward zero, so 2.9 becomes 2.
                    itemData.Min = (int)min;
                    itemData.Max = (int)max;
                    rewards.Add(itemData);
                }
                // Replaces the previous reward list rather than appending to it.
                BalanceDataProvider.RaceBalanceData[raceId].Rewards = rewards;

                GameSparks.Core.GSData materialDropTableGS = rewardsData.GetGSData("Grinder_Win_Materials");
                List<string> materialImageNames = new List<string>();

                // The materials table is optional; without it, MaterialImgIds becomes an empty
                // list.
                if(materialDropTableGS != null) {
                    List<GameSparks.Core.GSData> materialContentsGS = materialDropTableGS.GetGSDataList("Contents");
                    foreach (var item in materialContentsGS) {
                        string name = item.GetString("Name");
                        // Each material name gets the suffix ImgId, so "Steel" becomes
                        // "SteelImgId".
                        materialImageNames.Add(name + "ImgId");
                    }
                }

                BalanceDataProvider.RaceBalanceData[raceId].MaterialImgIds = materialImageNames;
            }
        }

        /// <summary>
        /// Uses the given car's weight class influence but the base RaceCost of the current
        /// selection. It then asks the player's health whether that armor-adjusted cost can be
        /// paid.
        /// </summary>
        public bool CarCanRace(string carId) {
            CarConfig carConfig = UserAccount.GetCarConfig(carId);
            float armorHealthInfluence = BalanceDataProvider.WeightclassBalanceData[carConfig.WeightClass.ToString()].ArmorHealthInfluence;
            float baseCost = RaceCost;
            return UserAccount.PlayerHealth.HasEnoughHealthToRace(carConfig.RaceCostAfterArmor(baseCost, armorHealthInfluence));
        }

		/// <summary>
		/// Applies the same armor scaling as RaceCostForCurrentCar, but to the cost of a supplied
		/// RaceData, so it works for races other than the selected one.
		/// </summary>
		public float GetCurrentCarRaceCostForRaceData(RaceData raceData) {
			float armorHealthInfluence = BalanceDataProvider.WeightclassBalanceData[UserAccount.CurrentCar.WeightClass.ToString()].ArmorHealthInfluence;
			float baseCost = raceData.RaceCost;
			return UserAccount.CurrentCar.RaceCostAfterArmor(baseCost, armorHealthInfluence);
		}
    }
}
