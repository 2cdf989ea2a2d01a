/*
 * Runs the zone map menu screen: it turns ZoneMap selection changes and message hub messages into
 * events for the screen's bindings, sets the race and daily-challenge buttons from the zone map
 * state machine each frame, and opens popups for locked content, hard opponents, level-up claims
 * and the rate-me dialogue. Init subscribes to ZoneMap events, hub messages and root state machine
 * changes, and OnDestroy removes each of them. A race starts with EnterRace, which sets
 * enteringRace and switches to Story. The story-finished message then calls ChangeStateFromStory,
 * which publishes SelectRaceMsg, and its success publishes EnterRaceMessage. The flags WasLocked,
 * beenWarned, enteringRace and LevelUpClaimed carry state between these steps and Update. Closing
 * a popup schedules a level-claim check one frame later, and that check leads on to ShowRateMe.
 */
#define FEEDBACK_WARNING_ENABLED

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Happy.Cameras;
using System.Collections.Generic;
using System.Linq;
using Happy.Messages;
using Foundation;
using System;
using Happy.UI;
using System.Threading;
using Feedback = Happy.Feedback_.Feedback;
using Happy.Components;
using Happy.Localization;
using Zenject;
using Crashers.GameStates;
using Crashers.GameStates.Menu;

namespace Crashers
{
    public class UI_ZoneMap : UIScreen
    {
        /// <summary>
        /// Localization keys for the cooldown popup's title and message.
        /// ShowCooldownNotFinishedPopup assigns them to TitleId and MessageId.
        /// </summary>
        private const string COOLDOWN_POPUP_MESSAGE_ID = "CooldownNotFinished_Message";
        private const string COOLDOWN_POPUP_TITLE_ID = "OWNEDEVENT_TITLE";
        /// <summary>
        /// Message key used by the parameterless ShowProgressRequirementsNotMetPopup.
        /// </summary>
        private const string ZONE_PROGRESS_LOCKED_ID = "UI_ZoneProgressLockedMessage";

        /// <summary>
        /// Tag passed to Feedback.Warning and Feedback.Error in EnterRace.
        /// </summary>
        private string LOG_TAG = "UI_ZoneMap";

        /// <summary>
        /// Set to true by activateButtons and never reset in this class. It is one of the
        /// conditions that let UpdateRaceBtn release the input lock in the ZoneSelect state.
        /// </summary>
        private bool buttonsHaveBeenActivated = false;

        /// <summary>
        /// Invoked after both a popup opens and a popup closes. It starts as a no-op delegate, so
        /// the null checks only matter if something assigns null to it.
        /// </summary>
        public System.Action OnPopupCloseOpen = () => {};
        /// <summary>
        /// The level-up popup in CheckLevelClaim appears only while this is true.
        /// SetCheckedOwnership writes it, and only for the zone that is currently selected.
        /// </summary>
        bool CheckedOwnership = false;

        /// <summary>
        /// Hub tokens are kept so DisconnectEvents can unsubscribe exactly these handlers.
        /// </summary>
        HappyMessageSubscriptionToken GetDailyQuestsSuccessSubscription;
        HappyMessageSubscriptionToken ZoneMapOverviewEnteredToken;

        #region ZenjectInjections
        /// <summary>
        /// Zenject fills these fields before the [PostInject] Init runs, so Init and every later
        /// method can use them.
        /// </summary>
        [Inject]
        IGameStateMachine<GameStateId> GSM = null;

        [Inject]
        IGameStateMachine<MenuStateId> MenuGSM = null;

        [Inject]
        IGameStateMachine<ZonemapStateId> ZoneMapGSM = null;

        [Inject]
        public ZoneMap ZoneMap = null;

        [Inject]
        IHappyMessengerHub MessageHub = null;

        [Inject]
        IUnlockSystem<UnlockId> UnlockSystem = null;

        [Inject]
        IPopupSystem PopupSystem = null;

        [Inject]
        GameSparksUtil GameSparksUtil = null;
        
        [Inject]
        UserAccount UserAccount = null;

        [Inject]
        IBalanceDataProvider BalanceDataProvider = null;

		[Inject]
		ILocalizationService LocalizationSystem = null;

        [Inject]
        IGameStateMachine<RootStateId> _gsm = null;
        /// <summary>
        /// Cast with 'as', so this is null unless the injected machine really is a
        /// RootGameStateMachine. Init and OnDestroy dereference it, so the injected instance must
        /// be of that type.
        /// </summary>
        RootGameStateMachine<RootStateId> RootGSM { get { return _gsm as RootGameStateMachine<RootStateId>; } }

		[Inject]
		ILocaTagStorage LocaTagStorage = null;
        #endregion

        /// <summary>
        /// Serialized reference. ShowDailyChallengePopup fires the "Disabled" trigger on its
        /// animator before opening the popup.
        /// </summary>
        [SerializeField]
        HappyButton QuestButton = null;

        HappyMessageSubscriptionToken ZoneMapStoryFinishedToken = null;
        /// <summary>
        /// These two tokens are shared by the SelectCarMsg subscriptions and the SelectRaceMsg
        /// subscriptions, whichever was made most recently.
        /// </summary>
        HappyMessageSubscriptionToken SelectCarSuccessToken = null;
        HappyMessageSubscriptionToken SelectCarFailureToken = null;

        /// <summary>
        /// Recorded in Init. The root state handlers compare against it and ignore calls from any
        /// other thread, because Unity components such as CanvasGroup may only be touched on the
        /// main thread.
        /// </summary>
        int mainThreadId;

        /// <summary>
        /// Runs once after injection. ConnectEvents comes first because it needs the injected
        /// ZoneMap and MessageHub. RateMe is created here because FrameDelayHack_RateMe uses it
        /// later.
        /// </summary>
        [PostInject]
        void Init() {

            ConnectEvents();

            mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // The two handlers form a pair. OnStateChanging disables interaction as soon as a root
            // transition begins, and OnStateChanged may mark the buttons as activated once the
            // transition ends.
            RootGSM.OnStateChanged += activateButtons;
            RootGSM.OnStateChanging += deactivateButtons;


            MessageHub.Publish(new HideShopSpecialOfferMsg(this, false));

            beenWarned = false;

            RateMe = new UI_RateMe(PopupSystem, UserAccount, MessageHub);
        }

        /// <summary>
        /// Only sets the flag. It sets it when no popup is open and the reported old state equals
        /// ZonemapStateId.ZoneSelect. Restoring interaction is left to UpdateRaceBtn's ZoneSelect
        /// case.
        /// </summary>
        void activateButtons(object oldState)
        {
            if (mainThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                if (PopupsOpen <= 0 && oldState.Equals(ZonemapStateId.ZoneSelect))
                {
                    buttonsHaveBeenActivated = true;
                }
            }
        }
        /// <summary>
        /// Turns the CanvasGroup off during a root state change. Nothing in this method turns it
        /// back on.
        /// </summary>
        void deactivateButtons(object oldState)
        {
            if (mainThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                CanvasGroup.interactable = false;
            }
        }

        public event System.Action GoToPowerUPs = () => { };

        [FractionEvent]
        public event System.Action OnZoneDataAvailable = () => { };

        /// <summary>
        /// Forwards a successful daily quests response to OnDailyQuestsReceived subscribers.
        /// </summary>
        void HandleGetDailyQuests(GetDailyQuestsMsg.Success msg)
        {
            OnDailyQuestsReceived();
        }

        /// <summary>
        /// A result for a zone other than the one selected now is dropped, so a late answer about a
        /// zone the player has left cannot change the flag. Passing true also runs CheckLevelClaim
        /// right away, while false only clears the flag.
        /// </summary>
        public void SetCheckedOwnership(bool value, ZoneInfo zone){
            if (this.CurrentlySelectedZone.ZoneId != zone.ZoneId)
            {
                return;
            }
            this.CheckedOwnership = value;
            if(this.CheckedOwnership){
                this.CheckLevelClaim();
            }
        }

        /// <summary>
        /// The message argument is not read, which is why CheckLevelClaim can pass null. When
        /// EnterRace set enteringRace, the race is selected. In every other case the zone map goes
        /// back to ZoneSelect. The flag is cleared afterwards, so the next story finish without
        /// EnterRace returns to ZoneSelect.
        /// </summary>
        void ChangeStateFromStory(ZoneMapStoryFinishedMessage message)
        {
            if (enteringRace)
            {
                updateRaceAndRaceCar();
            }
            else
            {
                MessageHub.Publish(new GotoGSMState<ZonemapStateId>(this, ZonemapStateId.ZoneSelect));
            }            

            enteringRace = false;
        }

        /// <summary>
        /// Subscribes to both SelectCarMsg outcomes before publishing the request, so a reply
        /// delivered during Publish still reaches a handler. The request sends the account's
        /// current car and weight class.
        /// </summary>
        void updateRaceCar()
        {
            SelectCarSuccessToken = MessageHub.Subscribe<SelectCarMsg.Success>(goToRace);
            SelectCarFailureToken = MessageHub.Subscribe<SelectCarMsg.Failure>(retrySelect);
            MessageHub.Publish(new SelectCarMsg(this, UserAccount.CurrentCar.CarId, UserAccount.CurrentCar.WeightClass));
        }

        /// <summary>
        /// Publishes the account's current location, the current zone and ZoneMap.SelectedRaceId,
        /// plus the current car id and weight class. Those two are set on the message after
        /// construction. As in updateRaceCar, the handlers are subscribed before publishing.
        /// </summary>
        void updateRaceAndRaceCar()
        {
            SelectCarSuccessToken = MessageHub.Subscribe<SelectRaceMsg.Success>(goToRace);
            SelectCarFailureToken = MessageHub.Subscribe<SelectRaceMsg.Failure>(retrySelect);

            SelectRaceMsg ourMessage = new SelectRaceMsg(this, UserAccount.CurrentLocationId, UserAccount.CurrentZoneId, ZoneMap.SelectedRaceId, -1 );
            ourMessage.CarId = UserAccount.CurrentCar.CarId;
            ourMessage.WeightClass = UserAccount.CurrentCar.WeightClass;
        
            MessageHub.Publish(ourMessage);
        }

        /// <summary>
        /// Success enters the race and then removes both SelectRaceMsg subscriptions, so one
        /// selection leads to one EnterRaceMessage.
        /// </summary>
        void goToRace(SelectRaceMsg.Success msg)
        {
            MessageHub.Publish(new EnterRaceMessage(this));

            MessageHub.Unsubscribe<SelectRaceMsg.Success>(SelectCarSuccessToken);
            MessageHub.Unsubscribe<SelectRaceMsg.Failure>(SelectCarFailureToken);
        }

        /// <summary>
        /// Same as the SelectRaceMsg overload, but for the car-only request made by updateRaceCar.
        /// </summary>
        void goToRace(SelectCarMsg.Success msg)
        {
            MessageHub.Publish(new EnterRaceMessage(this));

            MessageHub.Unsubscribe<SelectCarMsg.Success>(SelectCarSuccessToken);
            MessageHub.Unsubscribe<SelectCarMsg.Failure>(SelectCarFailureToken);
        }

        /// <summary>
        /// Each failure republishes the same car selection. The subscriptions stay in place until a
        /// success arrives.
        /// </summary>
        void retrySelect(SelectCarMsg.Failure msg)
        {
            MessageHub.Publish(new SelectCarMsg(this, UserAccount.CurrentCar.CarId, UserAccount.CurrentCar.WeightClass));
        }

        void retrySelect(SelectRaceMsg.Failure msg)
        {
        }

        /// <summary>
        /// Undoes everything Init hooked up, so no handler on this destroyed screen is called
        /// again.
        /// </summary>
        void OnDestroy()
        {
            DisconnectEvents();

            RootGSM.OnStateChanged -= activateButtons;
            RootGSM.OnStateChanging -= deactivateButtons;
        }

        /// <summary>
        /// Connects to various UI events.
        /// </summary>
        void ConnectEvents()
        {
            ZoneMap.OnSelectedZoneChanged += UpdateSelectedZone;
            ZoneMap.OnSelectedRaceLocationChanged += PublishSelectedRaceLocation;
            ZoneMap.OnSelectedRaceDataAvailable += PublishNewRaceData;

            ZoneMapStoryFinishedToken = MessageHub.Subscribe<ZoneMapStoryFinishedMessage>(ChangeStateFromStory);
            ZoneMapOverviewEnteredToken = MessageHub.Subscribe<ZoneMapOverviewEnteredMessage>(HandleZoneOverviewEnteredMessage);

            GetDailyQuestsSuccessSubscription = MessageHub.Subscribe<GetDailyQuestsMsg.Success>(HandleGetDailyQuests);

            // popupOpenToken and popupCloseToken are not declared in this class. They are released
            // together with the other tokens in DisconnectEvents.
            popupOpenToken = MessageHub.Subscribe<PopupOpenMessage>(handlePopupOpen);
            popupCloseToken = MessageHub.Subscribe<PopupClosedMessage>(handlePopupClose);
        }

        /// <summary>
        /// OnZoneDataAvailable is raised only after ZoneMap.GetZoneFromAccount has returned.
        /// Listeners that then read CurrentlySelectedZone or AllZones therefore see the state that
        /// call leaves behind.
        /// </summary>
        void HandleZoneOverviewEnteredMessage(ZoneMapOverviewEnteredMessage msg)
        {
            ZoneMap.GetZoneFromAccount();
            OnZoneDataAvailable();
        }

        /// <summary>
        /// Removes each of the eight subscriptions made in ConnectEvents, in a different order. Any
        /// subscription added there must also be removed here.
        /// </summary>
        void DisconnectEvents()
        {
            ZoneMap.OnSelectedRaceDataAvailable -= PublishNewRaceData;

            MessageHub.Unsubscribe<ZoneMapStoryFinishedMessage>(ZoneMapStoryFinishedToken);

            ZoneMap.OnSelectedRaceLocationChanged -= PublishSelectedRaceLocation;
            MessageHub.Unsubscribe<GetDailyQuestsMsg.Success>(GetDailyQuestsSuccessSubscription);
            ZoneMap.OnSelectedZoneChanged -= UpdateSelectedZone;
            MessageHub.Unsubscribe<ZoneMapOverviewEnteredMessage>(ZoneMapOverviewEnteredToken);

            MessageHub.Unsubscribe<PopupOpenMessage>(popupOpenToken);
            MessageHub.Unsubscribe<PopupClosedMessage>(popupCloseToken);
        }

        /// <summary>
        /// The base handler runs before OnPopupCloseOpen, so subscribers see the state after the
        /// base has processed the open.
        /// </summary>
        protected override void handlePopupOpen(PopupOpenMessage msg)
        {
            base.handlePopupOpen(msg);

            if (OnPopupCloseOpen != null)
            {
                OnPopupCloseOpen();
            }
        }

        protected override void handlePopupClose(PopupClosedMessage msg)
        {
            base.handlePopupClose(msg);

            if (OnPopupCloseOpen != null)
            {
                OnPopupCloseOpen();
            }

			// Closing any popup except "PlayerLevelup" starts a level-claim check. The level-up
			// popup is skipped because its own close callback in CheckLevelClaim already calls
			// ShowRateMe, and a new check would open it again while the claim is still pending.
			if (!"PlayerLevelup".Equals(msg.PopupInfo.Id)) {
                StartCoroutine (Co_checkLevelClaim ());
			}
        }

        /// <summary>
        /// Waits one frame so the popup that just closed is gone before CheckLevelClaim decides
        /// whether to open another one. The coroutine runs on this MonoBehaviour, so Unity stops it
        /// if the screen is disabled or destroyed first.
        /// </summary>
        private IEnumerator Co_checkLevelClaim()
        {
            yield return null;

            CheckLevelClaim();
        }

        /// <summary>
        /// Publishes the new race data.
        /// </summary>
        /// <param name="newRaceData">New race data.</param>
        void PublishNewRaceData(RaceData newRaceData)
        {
            OnRaceDataChanged(newRaceData);
        }

        /// <summary>
        /// Switches to the hideout's CarDealer state with the default loading screen. The preselect
        /// message carrying the weight class and car id is published only after the state change
        /// reports success.
        /// </summary>
        IEnumerator Co_CrosslinkToCarDealer(WeightClass neededWeightClass, string carId)
        {
            var msg = new GotoGSMState<HideoutStateId>(this, HideoutStateId.CarDealer, LoadingScreenId.Default);
            MessageHub.Publish(msg);
            yield return msg.WaitForSuccess();
            MessageHub.Publish(new PreSelectCarDealerMessage(this, neededWeightClass, carId));
        }

        [FractionFunction]
        public void ShowZoneRequirementNotFulfilledPopup(WeightClass neededWeightClass)
        {
            var info = PopupSystem.GetPredefinedPopupInfo("ZoneLockedPurchaseCar");

            string titleID = "Popup_ZoneLockedPurchaseCar_Title";
            string msgID = "Popup_ZoneLockedPurchaseCar_Message";

            switch (neededWeightClass)
            {
                case WeightClass.Middle:
                    titleID = "Popup_ZoneLockedPurchaseCar_Title_Middleweight";
                    msgID = "Popup_ZoneLockedPurchaseCar_Message_Middleweight";
                    break;
                case WeightClass.Cruiser:
                    titleID = "Popup_ZoneLockedPurchaseCar_Title_Cruiserweight";
                    msgID = "Popup_ZoneLockedPurchaseCar_Message_Cruiserweight";
                    break;
                case WeightClass.Heavy:
                    titleID = "Popup_ZoneLockedPurchaseCar_Title_Heavyweight";
                    msgID = "Popup_ZoneLockedPurchaseCar_Message_Heavyweight";
                    break;
                case WeightClass.Superheavy:
                    titleID = "Popup_ZoneLockedPurchaseCar_Title_Superheavyweight";
                    msgID = "Popup_ZoneLockedPurchaseCar_Message_Superheavyweight";
                    break;
            }

            info.TitleId = titleID;
            info.MessageId = msgID;

            PopupSystem.ShowPopup("ZoneLockedPurchaseCar", MenuStateId.ZoneMap, popup =>
                {
                    var myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[0].onClick.AddListener(() =>
                        {
                            TaskManager.StartRoutine(Co_CrosslinkToCarDealer(neededWeightClass, string.Empty));
                        }
                    );

                    myPopup.Buttons[1].onClick.AddListener(myPopup.Close);
                }
            );
        }

        /// <summary>
        /// When the garage is unlocked, opens the car dealer filtered to the selected zone's weight
        /// class with no car preselected. Otherwise it shows the garage-locked popup.
        /// </summary>
        public void GoToGarage()
        {
            if(UnlockSystem.IsUnlocked(UnlockId.GarageUnlocked))
            { 
                TaskManager.StartRoutine(Co_CrosslinkToCarDealer(CurrentlySelectedZone.GetWeightClassType(), string.Empty));
            }
            else
            {
                ShowGarageLockedPopup();
            } 
        }

        /// <summary>
        /// Reuses the "GenericError" popup with garage texts and a single OK button that closes it.
        /// </summary>
        public void ShowGarageLockedPopup()
        {
            var info = PopupSystem.GetPredefinedPopupInfo("GenericError");

            info.TitleId         = "POPUP_GARAGELOCKED_TITLE";
            info.MessageId       = "POPUP_GARAGELOCKED_DESC";
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };


            PopupSystem.ShowPopup(
                info,
                MenuStateId.ZoneMap,
                popup =>
                {
                    var myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[0].onClick.AddListener(()=>
                        {
                            myPopup.Close();
                        });
                }
            );

        }

        /// <summary>
        /// Sets the CAR loca tag to the car's localized name before the popup is shown, so the
        /// message text can include it. Button 1 closes the popup, and button 0 opens the dealer
        /// with this weight class and car preselected.
        /// </summary>
        public void ShowCarRequirementNotFulfilledPopup(WeightClass neededWeightClass, string messageId, string carId)
        {
            var info = PopupSystem.GetPredefinedPopupInfo("ZoneSpecificPurchaseCar");
            LocaTagStorage.SetLocaTag("CAR", LocalizationSystem.GetLocalizedText(carId));
            info.MessageId = messageId;
            PopupSystem.ShowPopup(info, 
                MenuStateId.ZoneMap, 
                popup =>
            {
                var myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[1].onClick.AddListener(myPopup.Close);
                myPopup.Buttons[0].onClick.AddListener(()=> 
                    {
                        TaskManager.StartRoutine(Co_CrosslinkToCarDealer(neededWeightClass, carId));
                    }
                );
            });
        }

        /// <summary>
        /// If the car is already unlocked, seen or not, no popup appears. Any running tutorial is
        /// ended and the dealer opens with the car preselected. Otherwise the popup is shown with
        /// the selected zone's weight class.
        /// </summary>
        public void ShowCarRequirementNotFulfilledPopup(string messageId, string carId)
        {
            if (UserAccount.UnlockedCars.GetCarUnlockState(carId) == UnlockedCars.CarUnlockState.UNLOCKED_NOTSEEN || UserAccount.UnlockedCars.GetCarUnlockState(carId) == UnlockedCars.CarUnlockState.UNLOCKED_SEEN)
            {
                TutorialEntry.ForceTutorialToEnd();
                TaskManager.StartRoutine(Co_CrosslinkToCarDealer(CurrentlySelectedZone.GetWeightClassType(), carId));
                return;
            }
            ShowCarRequirementNotFulfilledPopup(CurrentlySelectedZone.GetWeightClassType(), messageId, carId);
        }

        [FractionFunction]
        public void ShowLocationRequirementNotFulfilledPopup()
        {
            ShowZoneRequirementNotFulfilledPopup(CurrentlySelectedZone.GetWeightClassType());
        }

        [FractionFunction]
        public void SelectZone(string zoneId)
        {
            ZoneMap.SelectZone(zoneId);
        }

        [FractionFunction]
        public void GoToHideout()
        {
            MessageHub.Publish(new GotoGSMState<HideoutStateId>(this, HideoutStateId.Overview, false));
        }
            
        /// <summary>
        /// Sets the buttons from the zone map state every frame, but only while no popup is open.
        /// While a popup is showing, the input lock and the button states stay as they were.
        /// </summary>
        public void Update()
        {
            if(PopupsOpen <= 0)
            {
                UpdateRaceBtn(ZoneMapGSM.CurrentStateId);
            }
        }

        #region Race selection

        /// <summary>
        /// Makes sure the very-hard-opponent warning is shown only once per selection. Init and
        /// every select or deselect call reset it, and EnterRace sets it when the warning is shown,
        /// so the next EnterRace call goes ahead.
        /// </summary>
        bool beenWarned = false;

        [FractionFunction]
        public void DeselectRace()
        {
            ZoneMap.SelectedRaceLocation = null;
            beenWarned = false;
        }

        [FractionFunction]
        public void SelectRace(string locationId)
        {
            // The "MainLocation" id is not forwarded to ZoneMap, but the warning flag is still
            // reset. SelectRaceCode forwards any id, including that one.
            if (!"MainLocation".Equals(locationId))
            {
                ZoneMap.TrySelectRaceLocation(locationId);
            }
            beenWarned = false;
        }

        public void SelectRaceCode(string locationId)
        {
            ZoneMap.TrySelectRaceLocation(locationId);
            beenWarned = false;
        }

        [FractionFunction]
        public void SelectRace(int index)
        {
            ZoneMap.TrySelectRaceLocation(index);
            beenWarned = false;
        }
        #endregion

        #region Button controls
        /// <summary>
        /// Runs as a TaskManager routine because the switch takes two steps that wait for each
        /// other.
        /// </summary>
        public void GoToUpgrades()
        {
            TaskManager.StartRoutine(Co_ChangeState_Upgrade());
        }

        /// <summary>
        /// Switches to the Hideout menu state, waits for that to succeed, waits one more frame, and
        /// only then requests the Upgrade hideout state.
        /// </summary>
        IEnumerator Co_ChangeState_Upgrade()
        {
            var msg = new GotoGSMState<MenuStateId>(this, MenuStateId.Hideout, false);
            MessageHub.Publish(msg);
            yield return msg.WaitForSuccess();
            yield return null;
            MessageHub.Publish(new GotoGSMState<HideoutStateId>(this, HideoutStateId.Upgrade));
        }

		public event System.Action<string> UnlockPurchasableCarTutorial = carId => { };
		[FractionFunction]
		public void PurchasableCarTutorialUnlock(string carId)
		{
			UnlockPurchasableCarTutorial(carId);
		}

        /// <summary>
        /// Set by EnterRace just before switching to Story, and cleared by ChangeStateFromStory.
        /// While it is true, ShowDailyChallengePopup and CheckLevelClaim do nothing.
        /// </summary>
        bool enteringRace = false;

        /// <summary>
        /// Records that UpdateRaceBtn or EnterRace's flow left input locked. UpdateRaceBtn then
        /// calls AllowInput only once on the way back to Loading or an allowed ZoneSelect, and the
        /// warning popup's buttons clear it when they unlock input themselves.
        /// </summary>
        bool WasLocked = false;

        UI_RateMe RateMe;

        [FractionFunction]
        public void EnterRace()
        {
            // Missing race data is allowed only for a selected Multiplayer location. For example,
            // a null location or a story location without race data logs a warning and stops here,
            // while a Multiplayer location without race data carries on.
            if (ZoneMap.SelectedRaceData == null || ZoneMap.SelectedRaceLocation == null)
            {
                if(ZoneMap.SelectedRaceLocation == null || ZoneMap.SelectedRaceLocation.Type != LocationData.LocationType.Multiplayer)
                {
                    Feedback.Warning(LOG_TAG, "Caught an error!");
                    return;
                }
            }

            if(ZoneMap.SelectedRaceData != null)
            {
                OpponentDifficulty difficulty = ZoneMap.SelectedRaceData.Opponent.GetDifficulty(ZoneMap.PlayerCurrentCarConfig);
                if (difficulty == OpponentDifficulty.VeryHard && !beenWarned)
                {
                    // True when any equipped powerup category is exactly "C1". In that case the
                    // popup's button 0 is made non-interactable.
                    bool alreadyOwnsBoostPowerup = UserAccount.EquippedPowerups.Keys.Any(Category => Category == "C1");
                    beenWarned = true;
                    // Captured by the button handlers and read by the popup's close callback: 0
                    // adds powerups through the top bar if one exists, 1 goes to upgrades, and -1
                    // (button 2 or any other close) does nothing more. Each button also unlocks
                    // input, unpauses and clears WasLocked.
                    int _buttonClicked = -1; 
                    var info = PopupSystem.GetPredefinedPopupInfo("NoWay");

                    PopupSystem.ShowPopup(info, MenuStateId.ZoneMap, popup =>
                        {
                            var myPopup = popup as UIPopupNoWay;
                            if(alreadyOwnsBoostPowerup)
                            {
                                myPopup.Buttons[0].interactable = false;
                            }
                            myPopup.Buttons[0].onClick.AddListener(() =>
                            {
                                _buttonClicked = 0;
                                myPopup.Close();
                                AllowInput();
                                Unpause();
                                WasLocked = false;
                            });
                            myPopup.Buttons[1].onClick.AddListener(()=>
                            {
                                _buttonClicked = 1;
                                myPopup.Close();
                                AllowInput();
                                Unpause(); 
                                WasLocked = false;
                            });
                            myPopup.Buttons[2].onClick.AddListener(()=>
                            {
                                myPopup.Close();
                                AllowInput();
                                Unpause(); 
                                WasLocked = false;
                            });

                        },
                        () => {
                            switch (_buttonClicked)
                            {
                                case 0:
								if (UI_Topbar.current != null){ 
									UI_Topbar.current.AddPups(0);
								}

                                    break;

                                case 1:
                                    GoToUpgrades();
                                    break;
                            }
                        }
                    );

                    // Showing the warning uses up this call. Since beenWarned is now true, the
                    // player's next EnterRace call skips the warning and goes on to the race.
                    return;
                }
            }

            // Only the ZoneSelect state starts anything. Pause is called before branching,
            // whichever branch follows.
            if(ZoneMapGSM.CurrentStateId == ZonemapStateId.ZoneSelect)
            {
                Pause();

                switch(CurrentRaceLocation.Type)
                {
                    case LocationData.LocationType.Multiplayer:
                        // The selected zone and race location are stored on ZoneMapState before
                        // the menu switches to Arena.
                        ZoneMapState.PreSelectedZoneId = ZoneMap.SelectedZone.ZoneId;
                        ZoneMapState.PreSelectedRaceLocation = CurrentRaceLocation;
                        SelectMultiplayerRace();
                        break;

                    default:
                        // enteringRace tells ChangeStateFromStory to select the race once the
                        // Story state finishes. A car that cannot race gets the car health popup
                        // instead.
                        if (ZoneMap.CurrentCarCanRace)
                        {
                            enteringRace = true;
                            MessageHub.Publish(new GotoGSMState<ZonemapStateId>(this, ZonemapStateId.Story));
                        }
                        else
                        {
                            OpenCarHealthPopup();
                        }
                        break;
                }
            }
            // This check runs on its own rather than as an else, and logs an error whenever the
            // zone map is in the Story state at this point.
            if (ZoneMapGSM.CurrentStateId == ZonemapStateId.Story)
            {
                Feedback.Error(LOG_TAG, "Cannot call Enter Race if Story Sequence is active");
            }

        }

        [FractionFunction]
        public void ShowCooldownNotFinishedPopup()
        {
            var info = PopupSystem.GetPredefinedPopupInfo("GenericError");

            info.TitleId         = COOLDOWN_POPUP_TITLE_ID;
            info.MessageId       = COOLDOWN_POPUP_MESSAGE_ID;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup
            (
                info,
                MenuStateId.ZoneMap,
                popup =>
                {
                    var myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[0].onClick.AddListener(() =>
                    {
                        myPopup.Close();
                    });

                }
            );
        }

        /// <summary>
        /// Fills the CAMPAIGN_EVENT loca tag with the account's multiplayer unlock value for the
        /// selected zone, so the given message can show it. A single OK button closes the popup.
        /// </summary>
        public void ShowMultiplayerRequirementsNotMetPopup(string messageId)
        {
            var info = PopupSystem.GetPredefinedPopupInfo("MultiplayerLocked");
			LocaTagStorage.SetLocaTag("CAMPAIGN_EVENT", this.UserAccount.GetRaceUnlockMultiplayer(this.CurrentlySelectedZone.ZoneId));
            info.MessageId = messageId;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup(info, MenuStateId.ZoneMap,
                popup =>
                {
                    var _popUp = popup as UIPopupButtonText;
                    _popUp.Buttons[0].onClick.AddListener(()=>
                    {
                        _popUp.Close();
                    });
                }
            );
        }

        /// <summary>
        /// Same as the multiplayer popup, but the CAMPAIGN_EVENT tag comes from the grinder unlock
        /// for the selected zone.
        /// </summary>
        public void ShowGrinderRequirementsNotMetPopup(string messageId, string locationId)
        {
            var info = PopupSystem.GetPredefinedPopupInfo("GrinderLocked");
			LocaTagStorage.SetLocaTag("CAMPAIGN_EVENT", this.UserAccount.GetRaceUnlockGrinder(this.CurrentlySelectedZone.ZoneId));
            info.MessageId = messageId;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup(info, MenuStateId.ZoneMap,
                popup =>
                {
                    var _popUp = popup as UIPopupButtonText;
                    _popUp.Buttons[0].onClick.AddListener(()=>
                    {
                        _popUp.Close();
                    });
                }
            );
        }
        /// <summary>
        /// Sets two loca tags before showing the popup: CAMPAIGN_EVENT from the owned-event unlock
        /// of the selected zone, and CAR from the localized car name.
        /// </summary>
        public void ShowSpecificRequirementsNotMetPopup(string messageId, string carId)
        {
            var info = PopupSystem.GetPredefinedPopupInfo("SpecificLocked");
            LocaTagStorage.SetLocaTag("CAMPAIGN_EVENT", this.UserAccount.GetRaceUnlockOwnedEvent(this.CurrentlySelectedZone.ZoneId));
            LocaTagStorage.SetLocaTag("CAR", LocalizationSystem.GetLocalizedText(carId));
            info.MessageId = messageId;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup(info, MenuStateId.ZoneMap,
                popup =>
                {
                    var _popUp = popup as UIPopupButtonText;
                    _popUp.Buttons[0].onClick.AddListener(()=>
                    {
                        _popUp.Close();
                    });
                }
            );
        }

        /// <summary>
        /// A generic error popup whose message key is chosen by the caller. The parameterless
        /// overload uses ZONE_PROGRESS_LOCKED_ID instead.
        /// </summary>
        public void ShowProgressRequirementsNotMetPopup(string messageId)
        {
            var info = PopupSystem.GetPredefinedPopupInfo("GenericError");
            info.MessageId = messageId;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup(
                info,
                MenuStateId.ZoneMap,
                popup => {
                    var myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[0].onClick.AddListener(myPopup.Close);
                }
            );
        }

        [FractionFunction]
        public void ShowProgressRequirementsNotMetPopup()
        {
            var info = PopupSystem.GetPredefinedPopupInfo("GenericError");
            info.MessageId = ZONE_PROGRESS_LOCKED_ID;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup(
                info,
                MenuStateId.ZoneMap,
                popup => {
                    var myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[0].onClick.AddListener(myPopup.Close);
                }
            );
        }

        [FractionFunction]
        public void SelectMultiplayerRace()
        {
            MessageHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Arena, false));
        }

        private void RemoveHealthAndEnterRace()
        {

        }

        #endregion

        #region Publish events

        /// <summary>
        /// A static event, so it is shared by every instance of this screen, and its subscribers
        /// are not tied to any one instance.
        /// </summary>
        [FractionEvent]
        static public event System.Action<ZoneInfo> OnShowZone = zone => { };
        void UpdateSelectedZone(ZoneInfo newSelectedZone)
        {
            OnShowZone(newSelectedZone);
        }

        bool raceLoadStarted = false;

        /// <summary>
        /// Locks input for the length of the request. Both the success and failure handlers call
        /// AllowInput. Unlike EnterRace, this path does not set enteringRace, so when the story
        /// finishes ChangeStateFromStory goes back to ZoneSelect instead of selecting a race.
        /// </summary>
        public void SelectCarAndGoToRace(string carId)
        {
            LockInput();
            ZoneMap.SelectedCarId = carId;
            // Make Crashers.Gamesparks.SelectCarMessage request
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectCarMsg, SelectCarMsg.Success, SelectCarMsg.Failure>(
                new SelectCarMsg(this, carId, UserAccount.GetCarConfig(carId).WeightClass),
                response => SelectCarSuccess(response),
                response => SelectCarFailure(response)));
        }

        void SelectCarFailure(SelectCarMsg.Failure response)
        {
            AllowInput();
        }

        /// <summary>
        /// After a successful car selection, the game pauses and switches to Story only if ZoneMap
        /// reports the car can race. Otherwise the car health popup opens.
        /// </summary>
        void SelectCarSuccess(SelectCarMsg.Success response)
        {
            AllowInput();
            if(ZoneMap.CurrentCarCanRace)
            {
                Pause();
                MessageHub.Publish(new GotoGSMState<ZonemapStateId>(this, ZonemapStateId.Story));
            }
            else
            {
                OpenCarHealthPopup();
            }
        }

        /// <summary>
        /// Keeps the screen paused only while the CarSelect transition is pending, and unpauses
        /// once it reports success.
        /// </summary>
        IEnumerator Co_GoToCarSelect()
        {
            var msg = new GotoGSMState<ZonemapStateId>(this, ZonemapStateId.CarSelect);
            Pause();
            MessageHub.Publish(msg);
            yield return msg.WaitForSuccess();
            Unpause();
        }

        /// <summary>
        /// Unlike the other popups, this one is registered under GameStateId.Menu rather than
        /// MenuStateId.ZoneMap.
        /// </summary>
        void OpenCarHealthPopup()
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CarHealthPopup");
            PopupSystem.ShowPopup(info, GameStateId.Menu);

        }

        void PublishSelectedRaceLocation(LocationData raceLocation)
        {
            OnSelectedRaceLocationChanged(raceLocation);
        }

        #endregion

        #region Indicators

        /// <summary>
        /// Each state decides whether input is locked, whether zone content is shown, and whether
        /// the three buttons are interactable. The Loading and ZoneSelect states release a lock
        /// only if WasLocked is set. The default case locks input but leaves the zone content
        /// visibility as it was.
        /// </summary>
        void UpdateRaceBtn(ZonemapStateId newState)
        {
            switch (newState)
            {
                case ZonemapStateId.Loading:

                    if(WasLocked)
                    {
                        AllowInput();
                        WasLocked = false;
                    }

                    OnShowZoneContentChanged(false);
                    OnRaceBtnInteractableChanged(false);
                    OnRaceBtnOverrideInteractableChanged(false);
                    OnDailyChallengeBtnInteractableChanged(false);

                    break;

                case ZonemapStateId.CarSelect:

                    // The screen stays locked but still shows the race buttons as interactable and
                    // marks the car's race readiness, so it reflects the zone map while the car
                    // selection is on top.
                    WasLocked = true;
                    LockInput();

                    //Block all interactions but reflect current state of Zonemap on Screen
                    OnShowZoneContentChanged(false);
                    OnRaceBtnInteractableChanged(true);
                    OnRaceBtnOverrideInteractableChanged(true);
                    OnDailyChallengeBtnInteractableChanged(true);
                    MarkButtonIfPlayerCannotRace();


                    break;

                case ZonemapStateId.ZoneSelect:

                    // Input comes back only when all of these hold: it was locked, a root
                    // transition out of ZoneSelect has activated the buttons, and no story overlay
                    // is scheduled for the race tutorial or currently shown.
                    if(WasLocked && buttonsHaveBeenActivated && !StoryOverlay.IsScheduledToBeLoadedForRaceTutorial && !StoryOverlay.isShown())
                    {
                        AllowInput();
                        WasLocked = false;
                    }

                    OnShowZoneContentChanged(true);
                    // The race button can be used only while a race location is selected.
                    OnRaceBtnInteractableChanged(CurrentRaceLocation != null);
                    OnRaceBtnOverrideInteractableChanged(false);
                    OnDailyChallengeBtnInteractableChanged(true);
                    break;

                case ZonemapStateId.Story:

                    WasLocked = true;
                    LockInput();

                    OnShowZoneContentChanged(false);
                    OnRaceBtnInteractableChanged(false);
                    OnRaceBtnOverrideInteractableChanged(false);
                    OnDailyChallengeBtnInteractableChanged(false);
                    break;

                default:
                    WasLocked = true;
                    LockInput();

                    OnRaceBtnInteractableChanged(false);
                    OnRaceBtnOverrideInteractableChanged(false);
                    OnDailyChallengeBtnInteractableChanged(false);
                    break;
            }
        }

        /// <summary>
        /// Passes ZoneMap.CurrentCarCanRace to OnPlayerCarHasNotEnoughHealthStateChanged unchanged,
        /// so the argument is true when the car can race.
        /// </summary>
        void MarkButtonIfPlayerCannotRace()
        {
            bool canRace = ZoneMap.CurrentCarCanRace;

            OnPlayerCarHasNotEnoughHealthStateChanged(canRace);
        }

        #endregion

        #region Notifiers for fractions

        /// <summary>
        /// Sets the account's ShopCategoryToJumpTo to Featured before publishing the Shop menu
        /// state change.
        /// </summary>
        public void OpenShopSpecials(){
			UserAccount.ShopCategoryToJumpTo = ShopCategories.Featured;
            ShowShop();
        }

        [FractionProperty]
        public bool HasNewDailyChallenges
        {
            get { return UserAccount.HasNewDailyChallenges; }
        }

        [FractionProperty]
        public List<DailyQuestData> DailyQuests
        {
            get { return UserAccount.DailyQuests; }
        }

        #endregion

		#region if this because I am lazy (if you see this sentence, just make it proper :) )
		[FractionEvent]
		public event System.Action OnUserAccountChanged = () => { };

		void RemoveUnUsedFractionEventWarning()
		{
			OnUserAccountChanged();
		}

		[FractionEvent]
		public event System.Action<RaceData> OnRaceDataChanged = raceData => { };

		/// <summary>
		/// Reads ZoneMap.SelectedZone on every access, so it always reflects the current selection
		/// rather than a cached value.
		/// </summary>
		[FractionProperty]
        public ZoneInfo CurrentlySelectedZone { get { return ZoneMap.SelectedZone; } }

        [FractionProperty]
        public Dictionary<string, ZoneInfo> AllZones { get { return ZoneMap.AllZones; } }

		[FractionEvent]
		public event System.Action<bool> OnShowZoneContentChanged = showZone => {};

		[FractionEvent]
		public event System.Action<bool> OnRaceBtnInteractableChanged = interactability => {};

		[FractionEvent]
		public event System.Action<bool> OnRaceBtnOverrideInteractableChanged = interactability => {};

		[FractionEvent]
		public event System.Action<bool> OnDailyChallengeBtnInteractableChanged = interactability => {};

		[FractionEvent]
		public event System.Action<bool> OnPlayerCarHasNotEnoughHealthStateChanged = newState => {};

		/// <summary>
		/// Does nothing while a race is being entered. Otherwise it fires the quest button's
		/// "Disabled" trigger and turns off the CanvasGroup before showing the DailyChallenges
		/// popup.
		/// </summary>
		public void ShowDailyChallengePopup()
		{
            if(enteringRace)
            {
                return;
            }

            QuestButton.animator.SetTrigger("Disabled");

            CanvasGroup.interactable = false;

            PopupSystem.ShowPopup(
                "DailyChallenges",
                MenuStateId.ZoneMap,
                null
            );
        }

		void ShowShop()
		{
            GotoGSMState<MenuStateId> msg = new GotoGSMState<MenuStateId>(this, MenuStateId.Shop);
			MessageHub.Publish(msg);
		}

        [FractionEvent]
        public static event System.Action<LocationData> OnSelectedRaceLocationChanged = raceLocation => { };

        [FractionProperty]
		public LocationData CurrentRaceLocation {get {return ZoneMap.SelectedRaceLocation;} }


        [FractionEvent]
        public event System.Action OnDailyQuestsReceived = () => {};

        /// <summary>
        /// An auto-property that this class never assigns. Its value is whatever outside code sets.
        /// </summary>
        [FractionProperty]
        public bool IsSpecialOfferAvailable { get; set; }
        #endregion

        #region ZoneBonus
        /// <summary>
        /// Ownership counts from the threshold upwards. For example, with OwnershipBonusThreshold
        /// 50, an ownership of 50 returns true. Control is checked on CurrentlySelectedZone, while
        /// the threshold is read for the zoneId argument.
        /// </summary>
        [FractionFunction]
        public bool GetZoneCashBonusAvailable(string zoneId, int curOwnership)
        {
            if (CurrentlySelectedZone.UnderPlayerControl && curOwnership >= BalanceDataProvider.ZoneBalanceData[zoneId].OwnershipBonusThreshold)
            {
                return true;
            }
            return false;
        }

        [FractionFunction]
        public float GetZoneCashBonusAmount(string zoneId)
        {
            return BalanceDataProvider.ZoneBalanceData[zoneId].OwnershipBonusValue;
        }
        #endregion

#region Level Claim

        /// <summary>
        /// Skipped while a race is being entered. The level-up popup opens only when a level can be
        /// claimed, ownership has been checked, and no tutorial blocks the map or is running. In
        /// every other case it goes straight to ShowRateMe.
        /// </summary>
        public void CheckLevelClaim()
        {
            if (enteringRace)
            {
                return;
            }

			if (UserAccount.ExperienceData.LevelCanClaim && CheckedOwnership && !ZoneMap.IsBlockedByTutorial  && !TutorialEntry.IsAnyTutorialRunning())
			{
				// Because of the early return above, enteringRace is false here, so
				// ChangeStateFromStory(null) publishes the ZoneSelect state. Setting
				// LevelUpClaimed before ShowRateMe is what lets that call show the dialogue.
				PopupSystem.ShowPopup("PlayerLevelup", MenuStateId.ZoneMap, null, () =>
					{
						ChangeStateFromStory(null);
                        LevelUpClaimed = true;
                        ShowRateMe();
					});
			}
			else
			{
                ShowRateMe();
			}

            
        }

        #endregion

        /// <summary>
        /// Set when the level-up popup closes, and consumed by ShowRateMe so the rate-me check runs
        /// at most once per claim.
        /// </summary>
        bool LevelUpClaimed = false;

        public void ShowRateMe()
        {
            if(ZoneMap.IsBlockedByTutorial  || TutorialEntry.IsAnyTutorialRunning())
            {
                return;
            }
            // Returns unless a level-up was just claimed. It also returns when the account's
            // "Light" zone has MainLocationProgress exactly 15, leaving LevelUpClaimed set for a
            // later call.
            if(!LevelUpClaimed || UserAccount.Zones["Light"].MainLocationProgress == 15)
            {
                return;
            }
            LevelUpClaimed = false;
            StartCoroutine( FrameDelayHack_RateMe() );
        }

        /// <summary>
        /// Waits one frame before asking RateMe whether to show its dialogue, passing 0 to
        /// ShouldShowRateMe.
        /// </summary>
        IEnumerator FrameDelayHack_RateMe()
        {
            yield return null;
            if(RateMe.ShouldShowRateMe(0))
            {
                RateMe.ShowRateMeDialogue();
            }
        }

        /// <summary>
        /// A Unity callback. Each time the application regains focus, the level claim is checked
        /// again, and that check can go on to the rate-me dialogue.
        /// </summary>
        void OnApplicationFocus(bool hasFocus) 
        {
            if (hasFocus)
                CheckLevelClaim();
        }
    }
}
