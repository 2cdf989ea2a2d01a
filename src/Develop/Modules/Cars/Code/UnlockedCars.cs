/*
 * Tracks, for each car id, whether the player owns the car, has it unlocked and seen, has it
 * unlocked but not yet seen, or has it locked, and groups cars by weight class. The constructor
 * fills both dictionaries once from the owned cars, the balance data and the zones.
 * UpdateUnlockedCars later re-evaluates the cars of one zone's class, and the query methods read
 * the shared carsUnlockStates dictionary. Seen flags are CarUnlockSeen ids in the unlock system:
 * they decide UNLOCKED_SEEN, and marking a car seen publishes a persistent-unlock message. The
 * dealer helpers order the cars of a class by CarDealerPriority to find the previous unbought car
 * or the next purchasable one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
    public class UnlockedCars
    {
        /// <summary>
        /// NOT_UNLOCKED has the same value as LOCKED, so the two compare equal and any check
        /// against LOCKED also matches NOT_UNLOCKED.
        /// </summary>
        public enum CarUnlockState { OWNED, UNLOCKED_SEEN, UNLOCKED_NOTSEEN, LOCKED, NOT_UNLOCKED = LOCKED };
        private IUnlockSystem<UnlockId> UnlockSystem;
        private IBalanceDataProvider BalanceDataProvider;
        private IHappyMessengerHub MessengerHub;
        /// <summary>
        /// Keyed by car id. After Init it holds every owned car plus every balance-data car except
        /// TestCar, TutorialCar and Hawk.
        /// </summary>
        private Dictionary<string, CarUnlockState> carsUnlockStates = new Dictionary<string, CarUnlockState>();
        /// <summary>
        /// Holds only cars that were neither owned nor already seen at construction, because Init
        /// skips those before the grouping step. UpdateUnlockedCars and
        /// IsCarNewlyUnlockedInWeightclass look only at these lists.
        /// </summary>
        private Dictionary<WeightClass, List<String>> weightClassCars = new Dictionary<WeightClass, List<string>>();

        /// <summary>
        /// The unlock system and the balance provider are assigned before Init, because Init reads
        /// both.
        /// </summary>
        public UnlockedCars(Dictionary<string, CarConfigValues> ownedCars, Dictionary<string, ZoneInfo> zones, IUnlockSystem<UnlockId> unlockSystem, IBalanceDataProvider balanceDataProvider, IHappyMessengerHub messengerHub)
        {
            UnlockSystem = unlockSystem;
            BalanceDataProvider = balanceDataProvider;
            MessengerHub = messengerHub;
            Init(ownedCars, zones);
        }

        public void SetCarUnlockState(string carId, CarUnlockState state)
        {
            // Only ids that are already tracked are changed. Setting any car other than Hawk while
            // ZoneBuyCarReminderZoneDone reports locked sets four reminder and sponsor-shop
            // unlocks to UnlockedNew.
            if (carsUnlockStates.ContainsKey(carId))
            {
                carsUnlockStates[carId] = state;

                if (UnlockSystem.IsLocked(UnlockId.ZoneBuyCarReminderZoneDone) && !carId.Equals("Hawk"))
                {
                    SetPersistentUnlock(UnlockId.ZoneBuyCarReminderStarted, UnlockState.UnlockedNew);
                    SetPersistentUnlock(UnlockId.ZoneBuyCarReminderDone, UnlockState.UnlockedNew);
                    SetPersistentUnlock(UnlockId.ZoneBuyCarReminderZoneDone, UnlockState.UnlockedNew);
                    SetPersistentUnlock(UnlockId.SponsorShopIntroStarted, UnlockState.UnlockedNew);
                }
            }
            else
            {
                // The three ids that Init skips are tracked only if owned, so a miss on them is
                // expected and is not logged.
                if (!"TestCar".Equals(carId) && !"TutorialCar".Equals(carId) && !"Hawk".Equals(carId))
                {
                    Debug.LogError("CarUnlock list didn't contain car [" + carId + "] for some reason!");
                }
            }
        }

        /// <summary>
        /// Any state other than Locked is published as an Add. The message carries the enum name as
        /// its id, so UnlockId.SponsorShopIntroStarted is sent as the string
        /// SponsorShopIntroStarted.
        /// </summary>
        public void SetPersistentUnlock(UnlockId unlock, UnlockState state)
        {
            ChangePersistentUnlockMsg.PersistentUnlockChangeType type = ChangePersistentUnlockMsg.PersistentUnlockChangeType.Add;
            if (state == UnlockState.Locked)
            {
                type = ChangePersistentUnlockMsg.PersistentUnlockChangeType.Remove;
            }

            ChangePersistentUnlockMsg msg = new ChangePersistentUnlockMsg(this, unlock.ToString(), type);
            UnlockSystem.SetUnlockState(unlock, state);
            MessengerHub.Publish(msg);
        }

        public void UpdateUnlockedCars(ZoneInfo zone)
        {
            // Nothing is re-evaluated until the UnlockCars unlock is open.
            if (UnlockSystem.IsLocked(UnlockId.UnlockCars)) return;

            WeightClass pClassEnum = WeightClass.Light;

            // The zone names its class as a string. An unknown name logs an error and leaves every
            // state unchanged.
            switch (zone.WeightClass)
            {
                case "Light": pClassEnum = WeightClass.Light; break;
                case "Middle": pClassEnum = WeightClass.Middle; break;
                case "Cruiser": pClassEnum = WeightClass.Cruiser; break;
                case "Heavy": pClassEnum = WeightClass.Heavy; break;
                case "Superheavy": pClassEnum = WeightClass.Superheavy; break;
                default:
                    Debug.LogError("UpdateUnlockedCars | WeightClass [" + zone.WeightClass + "] not found!");
                    return;
            }

            if (!weightClassCars.ContainsKey(pClassEnum)) return;

            List<String> carsInWeightclass = weightClassCars[pClassEnum];

            // Walks all balance cars and filters them by the class list, so the visiting order
            // follows the balance data.
            foreach (KeyValuePair<string, CarBaseValues> cbv in BalanceDataProvider.CarBaseValues)
            {
                if (!carsInWeightclass.Contains(cbv.Key)) continue;

                // OWNED is never changed here. The index expects every car in a class list to be
                // tracked, which Init ensures by adding a state before grouping the car.
                if (carsUnlockStates[cbv.Key] == CarUnlockState.OWNED) continue;


                // Ids not listed in the switch keep FirstInstall, so their seen check reads that
                // unlock instead.
                UnlockId targetState = UnlockId.FirstInstall;

                switch (cbv.Key)
                {
                    case "TestCar": continue;
                    case "TutorialCar": continue;
                    case "Hawk": continue;
                    case "Eagle": targetState = UnlockId.CarUnlockSeenEagle; break;
                    case "SquadCar": targetState = UnlockId.CarUnlockSeenSquadCar; break;
                    case "Annihilator": targetState = UnlockId.CarUnlockSeenAnnihilator; break;
                    case "Hawk2": targetState = UnlockId.CarUnlockSeenHawk2; break;
                    case "Eagle2": targetState = UnlockId.CarUnlockSeenEagle2; break;
                    case "Tashita": targetState = UnlockId.CarUnlockSeenTashita; break;
                    case "Cleaver": targetState = UnlockId.CarUnlockSeenCleaver; break;
                    case "Degoryan": targetState = UnlockId.CarUnlockSeenDegoryan; break;
                    case "Razor": targetState = UnlockId.CarUnlockSeenRazor; break;
                    case "VolksWerker": targetState = UnlockId.CarUnlockSeenVolksWerker; break;
                    case "TowMeister": targetState = UnlockId.CarUnlockSeenTowMeister; break;
                    case "APC": targetState = UnlockId.CarUnlockSeenAPC; break;
                    case "Lumberer": targetState = UnlockId.CarUnlockSeenLumberer; break;
                    case "Twister": targetState = UnlockId.CarUnlockSeenTwister; break;
                    case "Plow": targetState = UnlockId.CarUnlockSeenPlow; break;
                    case "SiameseDream": targetState = UnlockId.CarUnlockSeenSiameseDream; break;
                    case "Blitzkrieger": targetState = UnlockId.CarUnlockSeenBlitzkrieger; break;
                    case "RigOMortis": targetState = UnlockId.CarUnlockSeenRigOMortis; break;
                    case "Supressor": targetState = UnlockId.CarUnlockSeenSupressor; break;
                }

                // A car whose seen flag is set becomes UNLOCKED_SEEN whatever the zone's progress.
                if (UnlockSystem.IsUnlocked(targetState))
                {
                    carsUnlockStates[cbv.Key] = CarUnlockState.UNLOCKED_SEEN;
                    continue;
                }

                bool unlockedZone = true;
                bool defaultUnlocked = false;
                defaultUnlocked = zone.BalanceData.IsUnlockedByDefault;

                // Progress is truncated. With MainLocationProgress 3.7 and
                // SoftCurrencyUnlockRaceNumber 4, progress is 3 and the car stays locked. A race
                // number of 3 would unlock it if the zone is unlocked or unlocked by default.
                int progress = (int)zone.MainLocationProgress;

                unlockedZone = zone.IsUnlocked;

                bool underPlayerControl = zone.UnderPlayerControl;

                if (cbv.Value.UnlockData.SoftCurrencyUnlockRaceNumber <= progress)
                {
                    if (unlockedZone || defaultUnlocked)
                    {
                        carsUnlockStates[cbv.Key] = CarUnlockState.UNLOCKED_NOTSEEN;
                        continue;
                    }
                }

                // Reaching this line also turns a car that was UNLOCKED_NOTSEEN back to LOCKED
                // when the zone no longer passes the test.
                carsUnlockStates[cbv.Key] = CarUnlockState.LOCKED;
            }
        }

        public bool IsAnyCarNewlyUnlocked()
        {
            // True when any tracked car, in any class, is unlocked but not yet seen.
            return carsUnlockStates.ContainsValue(CarUnlockState.UNLOCKED_NOTSEEN);
        }

        public bool IsCarNewlyUnlockedInWeightclass(WeightClass weightClass)
        {
            bool value = false;

            // An unknown class, or one whose cars were all owned or seen at construction, yields
            // false.
            if (!weightClassCars.ContainsKey(weightClass)) return value;

            List<String> carsInWeightclass = weightClassCars[weightClass];

            foreach (string carId in carsInWeightclass)
            {
                if (carsUnlockStates[carId] == CarUnlockState.UNLOCKED_NOTSEEN)
                {
                    value = true;
                    break;
                }
            }

            return value;
        }

        public bool IsCarNewlyUnlocked(string carId)
        {
            // Untracked ids, such as the skipped test, tutorial and Hawk ids, count as not new.
            if (!carsUnlockStates.ContainsKey(carId)) return false;

            return carsUnlockStates[carId] == CarUnlockState.UNLOCKED_NOTSEEN;
        }

        public CarUnlockState GetCarUnlockState(string carId)
        {
            // An unknown id logs an error and is reported as LOCKED. The dealer helpers therefore
            // treat it as not owned.
            if (!carsUnlockStates.ContainsKey(carId))
            {
                Debug.LogError("Cannot get car unlock state for [" + carId + "]");
                return CarUnlockState.LOCKED;
            }
            return carsUnlockStates[carId];
        }

        public void SetUnlockedCarSeen(string carId)
        {
            if (!carsUnlockStates.ContainsKey(carId))
            {
                Debug.LogError("Trying to set persistent unlock for [" + carId + "] and it weren't found in Car Dictionary!");
                return;
            }

            // The id follows the CarUnlockSeen naming that Init and UpdateUnlockedCars check, so
            // Eagle gives CarUnlockSeenEagle. Unlike SetPersistentUnlock, this method only
            // publishes the message and does not set the unlock system directly.
            string unlockId = "CarUnlockSeen" + carId;
            ChangePersistentUnlockMsg msg = new ChangePersistentUnlockMsg(this, unlockId, ChangePersistentUnlockMsg.PersistentUnlockChangeType.Add);
            MessengerHub.Publish(msg);

            carsUnlockStates[carId] = CarUnlockState.UNLOCKED_SEEN;
        }

        /// <summary>
        /// Builds the initial state for each car, using the same seen-flag and progress rules as
        /// UpdateUnlockedCars, but reading the zone by the car's weight class instead of taking a
        /// zone argument.
        /// </summary>
        private void Init(Dictionary<string, CarConfigValues> ownedCars, Dictionary<string, ZoneInfo> zones)
        {
            // Owned cars are added first, so the OWNED check below skips them for the rest of the
            // loop.
            foreach (var cc in ownedCars)
            {
                carsUnlockStates.Add(cc.Key, CarUnlockState.OWNED);
            }

            foreach (KeyValuePair<string, CarBaseValues> cbv in BalanceDataProvider.CarBaseValues)
            {
                UnlockId targetState = UnlockId.FirstInstall;

                switch (cbv.Key)
                {
                    case "TestCar": continue;
                    case "TutorialCar": continue;
                    case "Hawk": continue;
                    case "Eagle": targetState = UnlockId.CarUnlockSeenEagle; break;
                    case "SquadCar": targetState = UnlockId.CarUnlockSeenSquadCar; break;
                    case "Annihilator": targetState = UnlockId.CarUnlockSeenAnnihilator; break;
                    case "Hawk2": targetState = UnlockId.CarUnlockSeenHawk2; break;
                    case "Eagle2": targetState = UnlockId.CarUnlockSeenEagle2; break;
                    case "Tashita": targetState = UnlockId.CarUnlockSeenTashita; break;
                    case "Cleaver": targetState = UnlockId.CarUnlockSeenCleaver; break;
                    case "Degoryan": targetState = UnlockId.CarUnlockSeenDegoryan; break;
                    case "Razor": targetState = UnlockId.CarUnlockSeenRazor; break;
                    case "VolksWerker": targetState = UnlockId.CarUnlockSeenVolksWerker; break;
                    case "TowMeister": targetState = UnlockId.CarUnlockSeenTowMeister; break;
                    case "APC": targetState = UnlockId.CarUnlockSeenAPC; break;
                    case "Lumberer": targetState = UnlockId.CarUnlockSeenLumberer; break;
                    case "Twister": targetState = UnlockId.CarUnlockSeenTwister; break;
                    case "Plow": targetState = UnlockId.CarUnlockSeenPlow; break;
                    case "SiameseDream": targetState = UnlockId.CarUnlockSeenSiameseDream; break;
                    case "Blitzkrieger": targetState = UnlockId.CarUnlockSeenBlitzkrieger; break;
                    case "RigOMortis": targetState = UnlockId.CarUnlockSeenRigOMortis; break;
                    case "Supressor": targetState = UnlockId.CarUnlockSeenSupressor; break;
                }

                // An owned car keeps OWNED and is left out of weightClassCars.
                if (carsUnlockStates.ContainsKey(cbv.Key) && carsUnlockStates[cbv.Key] == CarUnlockState.OWNED) continue;

                // A car already seen is recorded and also left out of weightClassCars.
                if (UnlockSystem.IsUnlocked(targetState))
                {
                    if (carsUnlockStates.ContainsKey(cbv.Key)) carsUnlockStates[cbv.Key] = CarUnlockState.UNLOCKED_SEEN;
                    else carsUnlockStates.Add(cbv.Key, CarUnlockState.UNLOCKED_SEEN);

                    continue;
                }

                bool unlockedZone = true;
                bool defaultUnlocked = false;
                // Zones are keyed by weight class name, and also by each car's UnlockData.ZoneId
                // below. A missing key makes the Dictionary indexer throw.
                defaultUnlocked = zones[cbv.Value.WeightClass.ToString()].BalanceData.IsUnlockedByDefault;

                int progress = (int)zones[cbv.Value.WeightClass.ToString()].MainLocationProgress;

                unlockedZone = zones[cbv.Value.WeightClass.ToString()].IsUnlocked;

                bool underPlayerControl = zones[cbv.Value.UnlockData.ZoneId].UnderPlayerControl;

                // With SoftCurrencyUnlockRaceNumber 2 and progress 5, the car is UNLOCKED_NOTSEEN
                // if its zone is unlocked or unlocked by default. Otherwise, and whenever the race
                // number exceeds progress, it is LOCKED.
                if (cbv.Value.UnlockData.SoftCurrencyUnlockRaceNumber <= progress)
                {
                    if (unlockedZone || defaultUnlocked)
                    {
                        if (!carsUnlockStates.ContainsKey(cbv.Key)) carsUnlockStates.Add(cbv.Key, CarUnlockState.UNLOCKED_NOTSEEN);
                        else carsUnlockStates[cbv.Key] = CarUnlockState.UNLOCKED_NOTSEEN;
                    }
                    else
                    {
                        if (!carsUnlockStates.ContainsKey(cbv.Key)) carsUnlockStates.Add(cbv.Key, CarUnlockState.LOCKED);
                        else carsUnlockStates[cbv.Key] = CarUnlockState.LOCKED;
                    }
                }
                else
                {
                    if (!carsUnlockStates.ContainsKey(cbv.Key)) carsUnlockStates.Add(cbv.Key, CarUnlockState.LOCKED);
                    else carsUnlockStates[cbv.Key] = CarUnlockState.LOCKED;
                }

                // The first car of a class creates that class's list. Later cars are appended once
                // each.
                if (weightClassCars.ContainsKey(cbv.Value.WeightClass))
                {
                    if (!weightClassCars[cbv.Value.WeightClass].Contains(cbv.Key)) weightClassCars[cbv.Value.WeightClass].Add(cbv.Key);
                }
                else
                {
                    var l = new List<String>();
                    l.Add(cbv.Key);
                    weightClassCars.Add(cbv.Value.WeightClass, l);
                }
            }
        }

        /// <summary>
        /// Returns the not-owned car in the same class whose CarDealerPriority is the highest one
        /// still below the given car's, or null if there is none. For example, with priorities 1, 2
        /// and 3, the given car at 3 and the car at 2 owned, the result is the car at 1.
        /// </summary>
        public string GetPreviousUnboughtCar(CarBaseValues car)
        {
            string carName = null;
            float highestFound = float.MinValue;

            foreach (KeyValuePair<string, CarBaseValues> cbv in BalanceDataProvider.CarBaseValues)
            {
                if (cbv.Key == "Hawk" || cbv.Key == "TestCar" || cbv.Key == "TutorialCar")
                    continue;

                if (cbv.Value.WeightClass == car.WeightClass)
                {
                    // Locked cars still count as unbought here. Only OWNED excludes a car.
                    CarUnlockState unlockState = GetCarUnlockState(cbv.Key);
                    if (cbv.Value.CarDealerPriority < car.CarDealerPriority)
                    {
                        if (unlockState != CarUnlockState.OWNED)
                        {
                            // A strict comparison keeps the first car seen when two share a
                            // priority.
                            if ((cbv.Value.CarDealerPriority > highestFound))
                            {
                                carName = cbv.Key;
                                highestFound = cbv.Value.CarDealerPriority;
                            }
                        }
                    }
                }
            }

            return carName;
        }

        /// <summary>
        /// Returns the unlocked but not-owned car in the class with the lowest CarDealerPriority,
        /// seen or not, or null when every car is owned or locked. Ties keep the first car in
        /// balance-data order.
        /// </summary>
        public CarBaseValues GetNextPurchasableCarInClass(WeightClass pWeightClass)
        {
            float lowerstFound = float.MaxValue;
            CarBaseValues car = null;

            foreach (KeyValuePair<string, CarBaseValues> cbv in BalanceDataProvider.CarBaseValues)
            {
                if (cbv.Key == "Hawk" || cbv.Key == "TestCar" || cbv.Key == "TutorialCar")
                {
                    continue;
                }

                if (cbv.Value.WeightClass == pWeightClass)
                {
                    CarUnlockState unlockState = GetCarUnlockState(cbv.Key);
                    if (cbv.Value.CarDealerPriority < lowerstFound)
                    {
                        // Both unlocked states qualify. OWNED and LOCKED, which includes
                        // NOT_UNLOCKED and untracked ids, are skipped.
                        if (unlockState != CarUnlockState.OWNED && unlockState != CarUnlockState.LOCKED)
                        {
                            {
                                car = cbv.Value;
                                lowerstFound = cbv.Value.CarDealerPriority;
                            }
                        }
                    }
                }
            }
            return car;
        }
    }
}
