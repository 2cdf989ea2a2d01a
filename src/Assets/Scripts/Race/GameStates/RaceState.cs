/*
 * Top-level race state that loads the player and opponent cars, crash and speed effects, UI,
 * balance data and the track, then runs a nested race state machine that starts at CarPorn.
 * Enter's coroutine waits frame by frame until Load has created the track. During the race it
 * listens on the messenger hub. The Result state is requested once both a CrashMsg.Success and a
 * CrashResultFinishedMsg have arrived, unless game end is paused. Crash failures and flagged
 * start-log failures send the player to the hideout instead. Leave and Exit tear all of this down
 * but keep the player car loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Foundation;
using UnityEngine;
using UnityEngine.Profiling;
using Happy.Messages;
using Crashers.TrackSystem;
using Crashers.GameStates.Race;
using Crashers.GameStates.Menu;
using GameSparks.Core;
using Zenject;
using Happy.Feedback_;
using Happy.PlayAnalytics;
using Happy.EffectSystem;

namespace Crashers.GameStates
{
    public class RaceState : GameStateWithNestedGSM<GameStateId, RaceStateId>
    {
        private const string LOG_TAG = "RaceState";

        /// <summary>
        /// Field-injected by Zenject rather than passed to the constructor; used to show the crash
        /// error popup.
        /// </summary>
        [Inject]
        private PopupSystemUtils PopupUtils;
        /// <summary>
        /// Owns the UI_Race asset. It is kept apart from LOADER_ID so the crash UI can be
        /// pre-activated and hidden on its own, and Exit unloads both groups by id.
        /// </summary>
        private const string CRASH_LOADER_ID = "State://Crash";
        private const string LOADER_ID = "State://Race";

        private IAssetProvider AssetProvider;
        private Track.Factory TrackFactory;
        private IRaceStateFactory RaceStateFactory;
        private IUpdateManager UpdateManager;

        private Track Track;
        private IUISystem UISystem;

        private CarProvider CarProvider;
        private UserAccount UserAccount;
        private IDevSettings DevSettings;
        private IHappyMessengerHub MessengerHub;
        private HappyMessageSubscriptionToken CrashFinishedToken;
        private IEffectProvider EffectProvider;
        private InteractableBalanceData InteractableBalanceData;
        private ICameraManager CameraManager;
        private IUnlockSystem<UnlockId> UnlockSystem;
        private bool IsCrashCompleted;
        /// <summary>
        /// Per-role crash flags. The constructor fills in both Player and Enemy, so the indexer
        /// reads in NotifyCrashFinished never hit a missing key. IsCrashCompleted turns true once
        /// both roles have reported.
        /// </summary>
        private Dictionary<CarProvider.CarRole, bool> CrashCompletedByRole;
        /// <summary>
        /// Set by CrashMsg.Success; one of the two conditions for requesting the Result state.
        /// </summary>
        private bool IsGamesparksResultAvailable;
        /// <summary>
        /// Set by CrashResultFinishedMsg; the other condition for requesting the Result state.
        /// </summary>
        private bool CrashResultScreenFinished;
        private HappyMessageSubscriptionToken CrashMsgSuccessToken;
        private HappyMessageSubscriptionToken CrashMsgFailureToken;
        private HappyMessageSubscriptionToken CrashResultFinishedMsgToken;
        private HappyMessageSubscriptionToken PauseGameEndToken;
        /// <summary>
        /// While true, the notify handlers still record their flags but skip the result check.
        /// </summary>
        private bool GameEndPaused;
        /// <summary>
        /// Ensures the Result transition is published at most once, even if both conditions are
        /// reported again.
        /// </summary>
        private bool alreadySwitchedState = false;

        public HappyMessageSubscriptionToken LogRaceStartToken { get; private set; }

        private IBalanceDataProvider BalanceDataProvider;

        /// <summary>
        /// Loaded under LOADER_ID in one batch during Co_Load and released together in Exit.
        /// </summary>
        private List<string> AssetList = new List<string>()
        {
            "PlayerCamera",
            "ActionMoment",
            "UI_Ingame"
        };

        private EffectId[] EffectList = new EffectId[]
        {
            EffectId.PFXSpeedlines_Boost,
            EffectId.PFXSpeedlines_GeneralSpeed,
            EffectId.PFXSpeedlines_PowerUp
        };
        public RaceState(IGameStateMachine<RaceStateId> raceGSM, 
            IAssetProvider assetProvider, 
            Track.Factory trackFactory, 
            IRaceStateFactory raceStateFactory, 
            IUpdateManager updateManager, 
            CarProvider carProvider, 
            UserAccount userAccount, 
            IUISystem uiSystem, 
            IDevSettings devSettings,
            IHappyMessengerHub messengerHub,
            IBalanceDataProvider balanceDataProvider,
            IEffectProvider effectProvider,
            ICameraManager cameraManager,
            IUnlockSystem<UnlockId> unlockSystem) : 
            base(GameStateId.Race, LOADER_ID, raceGSM)
        {
            AssetProvider = assetProvider;
            TrackFactory = trackFactory;
            RaceStateFactory = raceStateFactory;
            UpdateManager = updateManager;
            this.CarProvider = carProvider;
            this.UserAccount = userAccount;
            this.UISystem = uiSystem;
            this.DevSettings = devSettings;
            MessengerHub = messengerHub;
            EffectProvider = effectProvider;
            InteractableBalanceData = balanceDataProvider.InteractableBalanceData;
            BalanceDataProvider = balanceDataProvider;

            CameraManager = cameraManager;
            UnlockSystem = unlockSystem;
            CrashCompletedByRole = new Dictionary<CarProvider.CarRole, bool>();
            CrashCompletedByRole.Add(CarProvider.CarRole.Player, false);
            CrashCompletedByRole.Add(CarProvider.CarRole.Enemy, false);
        }

        public override Task Load()
        {
            return Task.StartCoroutineAsTask(
                Co_Load(),
                string.Empty);
        }

        private IEnumerator Co_Load()
        {
            // Must run before LoadCar below. It either removes a player car that no longer matches
            // the account or resets one that does.
            ResetOrRemovePlayerCar();
            // The race UI goes under CRASH_LOADER_ID, not LOADER_ID, so it can be hidden and
            // unloaded separately.
            yield return AssetProvider.LoadAssetAsync("UI_Race", CRASH_LOADER_ID).WaitInCoroutine();

            yield return CarProvider.LoadCar(CarProvider.CarRole.Player, UserAccount.CurrentCar).WaitInCoroutine();
            CarProvider.ShowCar(CarProvider.CarRole.Player);
            CarProvider.LoadCrashEffects(CarProvider.CarRole.Player,
                UserAccount.CurrentCar.WeightClass);

            yield return AssetProvider.LoadAssetsAsync(AssetList, LOADER_ID).WaitInCoroutine();

            // The track asset is loaded under the same DevSettings.TrackAssetId that
            // TrackFactory.Create uses further down.
            yield return AssetProvider.LoadAssetAsync(DevSettings.TrackAssetId, LOADER_ID).WaitInCoroutine();

            CarProvider.GetCar(CarProvider.CarRole.Player).Reset();

            yield return CarProvider.LoadCar(CarProvider.CarRole.Enemy,
                UserAccount.SelectedRaceData.Opponent.CarConfig).WaitInCoroutine();

            CarProvider.ShowCar(CarProvider.CarRole.Enemy);
            CarProvider.LoadCrashEffects(CarProvider.CarRole.Enemy,
                 UserAccount.CurrentCar.WeightClass);

            yield return EffectProvider.LoadEffect(EffectList, LOADER_ID)
                .WaitInCoroutine();

            string spawnerSettings = this.UserAccount.SelectedRaceData.SpawnerSettingsId;

            // The pedestrian tutorial overrides the race's own spawner settings while pedestrians
            // are unlocked but the intro flag is still locked. For example, unlocked plus intro
            // not done gives PedTutorial whatever SelectedRaceData holds.
            if (UnlockSystem.IsUnlocked(UnlockId.PedestriansUnlocked) && UnlockSystem.IsLocked(UnlockId.PedestrianIntroDone))
            {
                spawnerSettings = "PedTutorial";
            }          

            // A null or empty id from the race data falls back to Default. PedTutorial is never
            // empty, so this only affects the race's own value.
            if (string.IsNullOrEmpty(spawnerSettings))
            {
                spawnerSettings = "Default";
            }

            string gearShiftSettings = this.UserAccount.SelectedRaceData.GearShiftBalanceData;
            if (string.IsNullOrEmpty(gearShiftSettings))
            {
                gearShiftSettings = "GearShiftSettings1";
            }

            // Both assets are read from Resources under InteractableSpawnerSettings/; for example,
            // Default becomes InteractableSpawnerSettings/Default. Yielding the ResourceRequest
            // waits until loading is done.
            ResourceRequest resource = Resources.LoadAsync<InteractableSpawnData>(
                "InteractableSpawnerSettings/" + spawnerSettings);

            yield return resource;

            ResourceRequest gearShiftResource = Resources.LoadAsync<GearShiftBalanceData>(
                "InteractableSpawnerSettings/" + gearShiftSettings);

            yield return gearShiftResource;

            // The as cast stores null if the loaded asset is missing or of another type.
            BalanceDataProvider.GearShiftBalanceData = gearShiftResource.asset as GearShiftBalanceData;

            InteractableBalanceData.SpawnData = resource.asset as InteractableSpawnData;

            // Spawn and gear-shift data are already on the shared balance objects when the track
            // is created and set up. Its view assets then go under LOADER_ID, so Exit releases
            // them.
            Track = TrackFactory.Create(DevSettings.TrackAssetId);

            Track.Setup();

            yield return Track.View.LoadAssets(LOADER_ID).WaitInCoroutine();
        }

        /// <summary>
        /// Compares the loaded player car with UserAccount.CurrentCar by car id and by asset id. A
        /// mismatch in either removes the car so Co_Load loads a fresh one; a full match only
        /// resets it. With no player car loaded, nothing happens.
        /// </summary>
        private void ResetOrRemovePlayerCar()
        {
            bool containsCar = CarProvider.CarProviderContainsRole(CarProvider.CarRole.Player);

            if (containsCar)
            {
                string carId = CarProvider.GetCarIdOfRole(CarProvider.CarRole.Player);
                bool newCar = !carId.Equals(UserAccount.CurrentCar.CarId);

                string carAssetId = CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player).AssetID;
                bool newCarAsset = !carAssetId.Equals(UserAccount.CurrentCar.AssetId);

                if (newCar || newCarAsset)
                {
                    CarProvider.RemoveCar(CarProvider.CarRole.Player);
                }
                else
                {
                    CarProvider.GetCar(CarProvider.CarRole.Player).Reset();
                }
            }
        }

        public override Task Enter(GameStateId oldStateId)
        {
            Feedback.Log("DEV DEBUG", "RACE STATE ENTERING");
            MessengerHub.Publish(new LogRaceStartMsg(this, UserAccount.SelectedRaceData));

            // The task is created before RaceStateEnteredMessage is published and only started
            // afterwards.
            Task task = new Task(Co_Enter());
            MessengerHub.Publish(new RaceStateEnteredMessage(this, LoaderId));
            task.Start();
            return task;
        }

        public override void EnterComplete()
        {
            // Counterpart of ActivateClearCamera in Co_Leave.
            CameraManager.DeactivateClearCamera();
        }

        /// <summary>
        /// Subscribes to messages first, then waits one frame at a time until each dependency is
        /// non-null. It then sets up the nested state factory with the track, prepares the in-game
        /// UI and moves the nested machine to CarPorn. The track is registered for fixed updates
        /// only after that transition completes.
        /// </summary>
        private IEnumerator Co_Enter()
        {
            ConnectEvents();

            while (Track == null)
            {
                yield return null;
            }

            while (RaceStateFactory == null)
            {
                yield return null;
            }

            this.RaceStateFactory.Setup(Track.Controller, Track.Model);

            while (UISystem == null)
            {
                yield return null;
            }

            // The as cast gives null if the active UI for LOADER_ID is not a UI_Ingame, and Setup
            // then throws.
            UI_Ingame ui = UISystem.GetActiveUIForState(LOADER_ID) as UI_Ingame;
            ui.Setup(Track.Model);

            // Prepares the UI_Race asset that Co_Load loaded under CRASH_LOADER_ID.
            UISystem.PreActivateUIGameObject(CRASH_LOADER_ID);

            while (GSM == null)
            {
                yield return null;
            }

            yield return GSM.GoToState(RaceStateId.CarPorn).WaitInCoroutine();

            while (UpdateManager == null)
            {
                yield return null;
            }

            UpdateManager.RegisterFixedUpdate(Track);           
        }

        /// <summary>
        /// Both flags must be set. For example, a CrashMsg.Success on its own only sets its flag;
        /// the later CrashResultFinishedMsg then triggers the switch.
        /// </summary>
        private void CheckIfRaceFinishedAndGotoResultState()
        {
            if (IsGamesparksResultAvailable && CrashResultScreenFinished && !alreadySwitchedState)
            {
                MessengerHub.Publish(new GotoGSMState<RaceStateId>(this, RaceStateId.Result, false, false));
                alreadySwitchedState = true;
            }
        }

        public override Task Leave()
        {
            return Task.StartCoroutineAsTask(
                Co_Leave(), 
                string.Empty);
        }

        /// <summary>
        /// The clear camera goes on first, then all nested states are left. Next both UIs are
        /// hidden one after the other, and only then are the crash effects for both roles unloaded.
        /// </summary>
        private IEnumerator Co_Leave()
        {
            CameraManager.ActivateClearCamera();

            yield return this.GSM.LeaveAllStates().WaitInCoroutine();
            yield return this.UISystem.HideUIForState(LOADER_ID, true).WaitInCoroutine();
            yield return this.UISystem.HideUIForState(CRASH_LOADER_ID, false).WaitInCoroutine();

            this.CarProvider.UnloadCrashEffects(CarProvider.CarRole.Enemy);
            this.CarProvider.UnloadCrashEffects(CarProvider.CarRole.Player);
        }

        /// <summary>
        /// Undoes Enter and Load: unsubscribes, stops the track's fixed updates, cleans up the
        /// track, unloads both loader groups and removes the enemy car. The player car stays
        /// loaded, so ResetOrRemovePlayerCar can reuse it on the next Load.
        /// </summary>
        public override void Exit()
        {
            base.Exit();


            DisconnectEvents();
            this.UISystem.HideUIForState(LOADER_ID, true);
            
            UpdateManager.UnregisterFixedUpdate(Track);         

            Track.CleanUp();
            AssetProvider.UnloadByLoaderId(LOADER_ID);
            AssetProvider.UnloadByLoaderId(CRASH_LOADER_ID);
            
            this.CarProvider.RemoveCar(CarProvider.CarRole.Enemy);


            // Lets Unity release assets that are no longer referenced after the unloads above.
            Resources.UnloadUnusedAssets();            
        }

        /// <summary>
        /// The returned tokens are kept in fields so DisconnectEvents can remove these handlers in
        /// Exit.
        /// </summary>
        private void ConnectEvents() 
        {           
            CrashFinishedToken = MessengerHub.Subscribe<CrashFinishedMsg>(NotifyCrashFinished);
            CrashResultFinishedMsgToken = MessengerHub.Subscribe<CrashResultFinishedMsg>(GoToCrashResultState);
            CrashMsgSuccessToken = MessengerHub.Subscribe<CrashMsg.Success>(NotifyCrashMsgSuccess);
            CrashMsgFailureToken = MessengerHub.Subscribe<CrashMsg.Failure>(NotifyCrashMsgFailure);
            PauseGameEndToken = MessengerHub.Subscribe<PauseGameEndMessage>(PauseGameEnd);
            LogRaceStartToken = MessengerHub.Subscribe<LogRaceStartMsg.Failure>(CheckStartRace);
        }

        /// <summary>
        /// A null message or response is ignored, and a response without Errors is only logged. The
        /// HEALT_CHEAT code updates the player's health, ends the tutorial and sends the player to
        /// the hideout Overview.
        /// </summary>
        private void CheckStartRace(LogRaceStartMsg.Failure obj)
        {
            if (obj != null && obj.response != null)
            {
                if (obj.response.Errors == null)
                {
                    Debug.LogError("HandleErrorResponse has no error in it - but the log start event failed anyway. " + obj.response);
                }
                else if (obj.response.Errors.GetString("locaId") == "HEALT_CHEAT")
                {
                    this.UserAccount.UpdatePlayerHealthData(obj.PlayerHealth);
                    TutorialEntry.ForceTutorialToEnd();
                    MessengerHub.Publish(new GotoGSMState<HideoutStateId>(this, HideoutStateId.Overview, true, false));
                }
            }
        }

        /// <summary>
        /// The flag is recorded even while game end is paused; only the result check is skipped.
        /// </summary>
        private void GoToCrashResultState(CrashResultFinishedMsg msg)
        {
            CrashResultScreenFinished = true;

            if (GameEndPaused)
            {
                return;
            }
            CheckIfRaceFinishedAndGotoResultState();
        }

        /// <summary>
        /// Roles other than Player and Enemy change no flag, but they still lead to the result
        /// check.
        /// </summary>
        private void NotifyCrashFinished(CrashFinishedMsg message)
        {
            if (message.Role == CarProvider.CarRole.Enemy)
            {
                CrashCompletedByRole[CarProvider.CarRole.Enemy] = true;
            }
            else if (message.Role == CarProvider.CarRole.Player)
            {
                CrashCompletedByRole[CarProvider.CarRole.Player] = true;
            }

            if (CrashCompletedByRole[CarProvider.CarRole.Player] && CrashCompletedByRole[CarProvider.CarRole.Enemy])
            {
                IsCrashCompleted = true;
            }

            if (GameEndPaused)
            {
                return;
            }
            CheckIfRaceFinishedAndGotoResultState();
        }

        /// <summary>
        /// Any crash failure ends the tutorial and returns to the hideout Overview before the error
        /// popup is shown.
        /// </summary>
        private void NotifyCrashMsgFailure(CrashMsg.Failure message)
        {            
            TutorialEntry.ForceTutorialToEnd();
            MessengerHub.Publish(new GotoGSMState<HideoutStateId>(this, HideoutStateId.Overview, true, false));

            PopupUtils.ShowCrashErrorMessage();
        }

        private void PauseGameEnd(PauseGameEndMessage message)
        {
            // Unpausing does not run the result check itself. The transition waits for the next
            // notify message to arrive.
            GameEndPaused = message.Pause;
        }

        private void NotifyCrashMsgSuccess(CrashMsg.Success message)
        {
            IsGamesparksResultAvailable = true;

            if (GameEndPaused)
            {
                return;
            }
            CheckIfRaceFinishedAndGotoResultState();
        }

        private void DisconnectEvents()
        {
            MessengerHub.Unsubscribe<CrashFinishedMsg>(CrashFinishedToken);
            MessengerHub.Unsubscribe<CrashMsg.Success>(CrashMsgSuccessToken);
            MessengerHub.Unsubscribe<CrashMsg.Failure>(CrashMsgFailureToken);
            MessengerHub.Unsubscribe<PauseGameEndMessage>(PauseGameEndToken);
            MessengerHub.Unsubscribe<CrashResultFinishedMsg>(CrashResultFinishedMsgToken);
            MessengerHub.Unsubscribe<LogRaceStartMsg.Success>(LogRaceStartToken);
        }
    }
}
