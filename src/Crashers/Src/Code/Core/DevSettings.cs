/*
 * Keeps developer tuning switches and numbers in Unity's PlayerPrefs so each value survives
 * restarts. It also listens for a SkipTutorialMessage on the messenger hub; when one arrives it
 * marks tutorial and progression unlocks as done and publishes messages for currency and a starter
 * car. Each property pairs a key with a default. Reads fall back to that default when the key is
 * absent, and writes go through typed SetValue overloads that save at once. SetPersistentUnlock
 * updates the unlock system and then publishes a change message, and SkipTutorial calls it many
 * times before its currency, purchase and selection publishes.
 */
using Happy.Events;
using Happy.Extensions;
using Happy.Messages;
using Happy.Feedback_;
using UnityEngine;

namespace Crashers
{
    public class DevSettings : IDevSettings
    {
        private const string LOG_TAG = "DevSettings";

        /// <summary>
        /// Receives each unlock state change made by SetPersistentUnlock, before the matching
        /// message is published.
        /// </summary>
        private IUnlockSystem<UnlockId> UnlockSystem;
        private IHappyMessengerHub MessengerHub;

        /// <summary>
        /// Kept so the finalizer can unsubscribe the same handler the constructor registered.
        /// </summary>
        HappyMessageSubscriptionToken SkipTutorialToken;

        public DevSettings(IUnlockSystem<UnlockId> unlockSystem, IHappyMessengerHub messengerHub)
        {
            UnlockSystem = unlockSystem;
            MessengerHub = messengerHub;

            //subscribe to messages
            SkipTutorialToken = MessengerHub.Subscribe<SkipTutorialMessage>(SkipTutorial);
        }

        /// <summary>
        /// Unsubscribing in the finalizer means the SkipTutorial handler stays registered until the
        /// garbage collector finalizes this object, not at any fixed point in the game.
        /// </summary>
        ~DevSettings()
        {
            MessengerHub.Unsubscribe<SkipTutorialMessage>(SkipTutorialToken);
        }

        #region DevSettings

        /// <summary>
        /// A default here applies only while nothing is saved under the key; once a setter runs,
        /// the stored value is returned in later sessions too.
        /// </summary>
        public bool ActionMomentsEnabled
        {
            get { return GetValue("ActionMomentsEnabled", true); }
            set { SetValue("ActionMomentsEnabled", value); }
        }

        public bool ActionMomentsVisible
        {
            get { return GetValue("ActionMomentsVisible", true); }
            set { SetValue("ActionMomentsVisible", value); }
        }

        public bool PedestriansEnabled
        {
            get { return GetValue("PedestriansEnabled", true); }
            set { SetValue("PedestriansEnabled", value); }
        }

        /// <summary>
        /// Stored as an int; with no saved value the default 0 is cast to whichever RaceType member
        /// has value 0.
        /// </summary>
        public RaceType RaceMode
        {
            get { return (RaceType)GetValue("RaceMode", 0); }
            set { SetValue("RaceMode", (int)value); }
        }

        public bool GasPedalEnabled
        {
            get { return GetValue("GasPedalEnabled", false); }
            set { SetValue("GasPedalEnabled", value); }
        }

        public bool ReturnToCenter
        {
            get { return GetValue("ReturnToCenter", true); }
            set { SetValue("ReturnToCenter", value); }
        }

        public bool ShowSpeed
        {
            get { return GetValue("ShowSpeed", false); }
            set { SetValue("ShowSpeed", value); }
        }

        public bool ShowPowerUpPanel
        {
            get { return GetValue("ShowPowerUpPanel", false); }
            set { SetValue("ShowPowerUpPanel", value); }
        }

        /// <summary>
        /// The setter persists the flag and also turns the FPSDisplay component in the scene on or
        /// off, while the getter reads only the stored flag and never looks at the scene.
        /// </summary>
        public bool ShowFpsCounter
        {
            get { return GetValue("ShowFpsCounter", false); }
            set { SetValue("ShowFpsCounter", value); SetFpsCounterEnabled(value); }
        }

        public string TrackAssetId
        {
            get { return GetValue("TrackAssetId", "RaceTrack_Lanes"); }
            set { SetValue("TrackAssetId", value); }
        }

        public float TrackWidth
        {
            get { return GetValue("TrackWidth", 9.0f); }
            set { SetValue("TrackWidth", value); }
        }


        public float DistanceToFirstInteractable
        {
            get { return GetValue("DistanceToFirstInteractable", 135.0f); }
            set { SetValue("DistanceToFirstInteractable", value); }
        }

        public float DistanceBetweenLastInteractableAndCrash
        {
            get { return GetValue("DistanceBetweenLastInteractableAndCrash", 45.0f); }
            set { SetValue("DistanceBetweenLastInteractableAndCrash", value); }
        }

        public float DistanceBetweenInteractables
        {
            get { return GetValue("DistanceBetweenInteractables", 90.0f); }
            set { SetValue("DistanceBetweenInteractables", value); }
        }

        public bool UsePedestrianGroups
        {
            get { return GetValue("UsePedestrianGroups", false); }
            set { SetValue("UsePedestrianGroups", value); }
        }

        public int PedsPerGroup
        {
            get { return GetValue("PedsPerGroup", 5); }
            set { SetValue("PedsPerGroup", value); }
        }

        public float PedGroupRadius
        {
            get { return GetValue("PedGroupRadius", 3.0f); }
            set { SetValue("PedGroupRadius", value); }
        }

        public float PedGroupPadding
        {
            get { return GetValue("PedGroupPadding", 0.5f); }
            set { SetValue("PedGroupPadding", value); }
        }

        public float PedGroupStretch
        {
            get { return GetValue("PedGroupStretch", 5.0f); }
            set { SetValue("PedGroupStretch", value); }
        }

        public bool SwipeGestures
        {
            get { return GetValue("SwipeGestures", false); }
            set { SetValue("SwipeGestures", value); }
        }

        #endregion DevSettings

        #region storage methods

        /// <summary>
        /// Bools are stored as the strings "true" and "false", and the default is turned into that
        /// form for a missing key. Any other stored string, such as "True", reads as false.
        /// </summary>
        private bool GetValue(string key, bool defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue ? "true" : "false") == "true";
        }

        private int GetValue(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        private float GetValue(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        private string GetValue(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        /// <summary>
        /// Every setter calls PlayerPrefs.Save, so each property write is written to storage
        /// immediately rather than being left for Unity to save later.
        /// </summary>
        private void SetValue(string key, bool value)
        {
            PlayerPrefs.SetString(key, value ? "true" : "false");
            PlayerPrefs.Save();
        }

        private void SetValue(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        private void SetValue(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        private void SetValue(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// FindObjectOfType returns an active FPSDisplay from the loaded scenes, or null. A missing
        /// display warns only when enabling; disabling with no display does nothing and logs
        /// nothing.
        /// </summary>
        private void SetFpsCounterEnabled(bool enabled)
        {
            FPSDisplay display = Object.FindObjectOfType<FPSDisplay>();

            if (display == null)
            {
                if (enabled)
                    Feedback.Warning(LOG_TAG, "Cannot enable FPS Counter because no FPSDisplay object was found in the scene");
            }

            if (display != null)
                display.enabled = enabled;
        }

        /// <summary>
        /// Each SetPersistentUnlock call both sets a state and publishes a message, so the order of
        /// calls for an id decides which state the unlock system is left with and the order of
        /// messages subscribers receive.
        /// </summary>
        private void SkipTutorial(SkipTutorialMessage obj)
        {
            // Locked maps to a Remove change in SetPersistentUnlock, so these ids are withdrawn
            // from the persistent set.
            SetPersistentUnlock(UnlockId.FirstInstall, UnlockState.Locked);
            SetPersistentUnlock(UnlockId.TutorialAutoRestart, UnlockState.Locked);
            SetPersistentUnlock(UnlockId.SecondRaceWon, UnlockState.Locked);

            //UNLOCKS
            SetPersistentUnlock(UnlockId.ShowCarAllowed, UnlockState.UnlockedOld);
            // Every state other than Locked, including UnlockedOld, maps to an Add change.
            SetPersistentUnlock(UnlockId.IntroTutorialReward, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.SecondRaceWon, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.UpgradeTutorialDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.PedestrianIntroDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.PedestriansUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.ThirdCrash, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.DailyBonusIntroDone, UnlockState.UnlockedOld);

            //zone1
            SetPersistentUnlock(UnlockId.LightMainUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.MiddleMainUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.CruiserMainUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.HeavyMainUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.LightMultiplayerUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.MiddleMultiplayerUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.CruiserMultiplayerUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.HeavyMultiplayerUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.LightGrindUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.MiddleGrindUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.CruiserGrindUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.HeavyGrindUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.LightSpecificUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.MiddleSpecificUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.CruiserSpecificUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.HeavySpecificUnlocked, UnlockState.UnlockedOld);
            //zone2
            SetPersistentUnlock(UnlockId.ShowMaterials, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.DarkwebUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.DarkwebIntroDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.CraftingTutorialDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.GarageUnlocked, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.ZoneMapTutorialDone, UnlockState.UnlockedOld);
            //zone3
            SetPersistentUnlock(UnlockId.CarHealthIntroDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.ShopIntroDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.ArenaIntroDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.MultiplayerTicketIntroDone, UnlockState.UnlockedOld);
            SetPersistentUnlock(UnlockId.DailyChallengeIntroDone, UnlockState.UnlockedOld);
            //post
            SetPersistentUnlock(UnlockId.CarmaUnlocked, UnlockState.UnlockedOld);

            //post level unlocks
            MessengerHub.Publish(new CheatCurrencyMsg(this, new Currency(100000, 0), ""));
            // These go out after the currency message, and the purchase is published before the
            // selection of the same car name.
            MessengerHub.Publish(new BuyCarMsg(this, "Eagle", CurrencyId.SoftCurrency, true));
            MessengerHub.Publish(new SelectCarMsg(this, "Eagle", WeightClass.Light));

            Debug.Log("Skipping Tutorial...");
        }

        /// <summary>
        /// Maps the state to a change type: Locked becomes Remove and every other state becomes
        /// Add. The message carries the enum name from ToString, so UnlockId.GarageUnlocked travels
        /// as "GarageUnlocked".
        /// </summary>
        public void SetPersistentUnlock(UnlockId unlock, UnlockState state)
        {
            ChangePersistentUnlockMsg.PersistentUnlockChangeType type = ChangePersistentUnlockMsg.PersistentUnlockChangeType.Add;

            if (state == UnlockState.Locked)
                type = ChangePersistentUnlockMsg.PersistentUnlockChangeType.Remove;

            ChangePersistentUnlockMsg changePersistentUnlockMsg = new ChangePersistentUnlockMsg(this, unlock.ToString(), type);

            // The unlock system is updated before publishing, so handlers that run during Publish
            // and query it already see the new state.
            UnlockSystem.SetUnlockState(unlock, state);
            MessengerHub.Publish(changePersistentUnlockMsg);
        }

        #endregion storage methods
    }
}
