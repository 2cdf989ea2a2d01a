/*
 * Drives the hideout's main menu screen: navigation, upgrade and power-up purchases, car cycling,
 * and the level-up and rate-me popups. Purchases and car selection are requests published on the
 * messenger hub. Their outcome comes back as Success or Failure messages that ConnectEvents routes
 * into C# events for the presenter, so no method here waits for a result. Show subscribes and
 * starts the music, and Hide unsubscribes with the stored tokens. Most navigation methods pause
 * the screen, hide the special-offer banner and publish a state change. The zone map route instead
 * waits for the player car to finish loading and animates it out first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic; 
using System.Linq;
using System.Collections;
using Crashers.GameStates.Menu;
using Crashers.GameStates;
using Happy.Messages;
using Happy.Logging;
using Zenject;
using System;
using Foundation;

namespace Crashers
{
    public class UI_Hideout_Overview : UIScreen
    {
        [Inject]
        IGameStateMachine<GameStateId> GSM;
        [Inject]
        IGameStateMachine<MenuStateId> MenuGSM;
        [Inject]
        IGameStateMachine<HideoutStateId> HideoutGSM;
        [Inject]
        PopupSystemUtils PopupUtils;

        [Inject]
        IHappyMessengerHub MessengerHub;
        [Inject]
        CarProvider CarProvider;
        [Inject]
        UserAccount UserAccount;
        [Inject]
        GameSparksUtil GameSparksUtil;

        [SerializeField]
        private Button RaceButton;

        [Inject]
        IAudioController AudioController;
        [Inject]
        IUnlockSystem<UnlockId> UnlockSystem;
        [Inject]
        IPopupSystem PopupSystem;
        public UI_SponsorDisplay Sponsor;

        /// <summary>
        /// Public delegate field, raised just before OnCurrentCarChanged in UpdateAccountData.
        /// </summary>
        public Action OnAccountChanged = () => { };

        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action<CarUpgrade.SlotType, CarUpgrade> OnSelectedSlotChanged = (CarUpgrade.SlotType newSlotId, CarUpgrade carUpgrade) => { };

        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action OnUpgradeSucceeded = () => { };
        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action<string> OnUpgradeFailed = (string message) => { };

        [FractionEvent(Category = "Crashers/UI_API")]
        public event Action<CarConfig> OnCurrentCarChanged = (CarConfig powerUps) => { };
        [FractionEvent]
        public event Action<string> OnBuyPowerUpFailed = (string message) => { };

        HappyMessageSubscriptionToken BuyUpgradeMessageSuccessToken;
        HappyMessageSubscriptionToken BuyUpgradeMessageFailureToken;
        HappyMessageSubscriptionToken BuyPowerUpMessageSuccessToken;
        HappyMessageSubscriptionToken BuyPowerUpMessageFailureToken;
        HappyMessageSubscriptionToken ResetAccountSuccessToken;
        HappyMessageSubscriptionToken UserAccountChangedToken;

        UI_RateMe RateMe;
        /// <summary>
        /// Set only by ChangeSelectedUpgradeSlot. Until then it holds the enum's default value,
        /// which UpgradeCar uses as is.
        /// </summary>
        CarUpgrade.SlotType SelectedSlot;

        [FractionFunction]
        public WeightClass ActiveCarWeightClass()
        {
            return UserAccount.CurrentCar.WeightClass;
        }

        [FractionFunction]
        public CarStats ActiveCarStats()
        {
            return UserAccount.CurrentCar.Stats;
        }

        [FractionFunction]
        public void GoToUpgrades()
        {
            // Each of these navigation methods pauses the screen and publishes
            // HideShopSpecialOfferMsg with true before requesting the new state. Show publishes
            // the same message with false.
            Pause();
            MessengerHub.Publish<HideShopSpecialOfferMsg>(new HideShopSpecialOfferMsg(this, true));
            MessengerHub.Publish<GotoGSMState<HideoutStateId>>(new GotoGSMState<HideoutStateId>(this, HideoutStateId.Upgrade, true));
        }

        [FractionFunction]
        public void GoToDarkWeb()
        {
            Pause();
            AudioController.FadeOutMusic(0.2f);
            MessengerHub.Publish<HideShopSpecialOfferMsg>(new HideShopSpecialOfferMsg(this, true));
            MessengerHub.Publish<GotoGSMState<MenuStateId>>(new GotoGSMState<MenuStateId>(this, MenuStateId.DarkWeb, true));
        }

        [FractionFunction]
        public void GoToSponsorsShops()
        {
            // With no top bar present this method does nothing at all, not even the pause.
            if (UI_Topbar.current != null)
            {
                Pause();
                MessengerHub.Publish<HideShopSpecialOfferMsg>(new HideShopSpecialOfferMsg(this, true));
                UI_Topbar.current.AddSponsors(0);
            }
        }

        [FractionFunction]
        public void GoToCarDealer()
        {
            Pause();
            MessengerHub.Publish<HideShopSpecialOfferMsg>(new HideShopSpecialOfferMsg(this, true));
            MessengerHub.Publish<GotoGSMState<HideoutStateId>>(new GotoGSMState<HideoutStateId>(this, HideoutStateId.CarDealer, true));
        }

        [FractionFunction]
        public void GoToZoneMap()
        {
            // Unlike the other routes, this one locks input instead of pausing and hands the
            // transition to a coroutine.
            if (UI_Topbar.current != null)
            {
                UI_Topbar.current.DisableTopBar();
            }

            LockInput();
            TaskManager.StartRoutine(Co_GoToZoneMap());
        }

        /// <summary>
        /// Polls at each end of frame until three things hold: no preview car exists, a player car
        /// exists, and its asset id equals UserAccount.CurrentCar's. For example, while an earlier
        /// player car is still loaded, its asset id differs and the loop keeps waiting. Only then
        /// is the out animation played.
        /// </summary>
        IEnumerator Co_GoToZoneMap()
        {
            // wait for car to load
            while (CarProvider.HasCar(CarProvider.CarRole.PreviewPlayer) || !CarProvider.HasCar(CarProvider.CarRole.Player) || CarProvider.GetCar(CarProvider.CarRole.Player).Model.Config.AssetId != UserAccount.CurrentCar.AssetId)
            {
                yield return new WaitForEndOfFrame();
            }
            
            Car activeCar = CarProvider.GetCar(CarProvider.CarRole.Player);
            Task outAnimation = activeCar.AnimationController.PlayHideoutOutAnimation();
            // The continuation is attached before Start, and publishes the ZoneMap state change
            // with false after the animation task finishes.
            outAnimation.ContinueWith((t) =>
            {
                MessengerHub.Publish<GotoGSMState<MenuStateId>>(new GotoGSMState<MenuStateId>(this, MenuStateId.ZoneMap, false));
            });
            outAnimation.Start();
        }

        [PostInject]
        public void Init()
        {
            // Runs after injection, so PopupSystem, UserAccount and MessengerHub are already set
            // when RateMe is built.
            RateMe = new UI_RateMe(PopupSystem, UserAccount, MessengerHub);
        }

        public void CheckLevelClaim()
        {
			// Skipped while any tutorial is running. Here the rate-me check is reached only
			// through the callback passed as the popup's last argument.
			if (UserAccount.ExperienceData.LevelCanClaim && TutorialEntry.IsAnyTutorialRunning() == false)
            {
                PopupSystem.ShowPopup<GameStateId>("PlayerLevelup", GameStateId.Menu, null, () =>
                {
                    ShowRateMe();
                });
            }
        }

        public void ShowRateMe()
        {
			StartCoroutine (FrameDelayHack_RateMe ());          
		}

        IEnumerator FrameDelayHack_RateMe()
        {
            // Waits one frame before asking RateMe whether to show its dialogue.
            yield return null;
            if (RateMe.ShouldShowRateMe(0))
            {
                // show dialog
                RateMe.ShowRateMeDialogue();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Re-checks the level claim each time the application regains focus, not when it loses
            // it.
            if (hasFocus)
            {
                CheckLevelClaim();
            }
        }

        public void OnEnable()
        {
            // Both this and AllowInput act only while FirstInstall is still locked. Once it is
            // unlocked, OnEnable leaves interactable untouched and AllowInput does not call the
            // base.
            if (!UnlockSystem.IsUnlocked(UnlockId.FirstInstall))
            {
                gameObject.GetComponent<CanvasGroup>().interactable = true;
            }
        }

        public override void AllowInput()
        {
            if (!UnlockSystem.IsUnlocked(UnlockId.FirstInstall))
            {
                base.AllowInput();
            }
        }

        #region Interface for Presenter

        public void ChangeSelectedUpgradeSlot(string slotType)
        {
            // Enum.Parse expects a SlotType member name, matched case-sensitively, and throws on
            // any other string. The slot is stored before the event fires, so later UpgradeCar
            // calls use it.
            SelectedSlot = (CarUpgrade.SlotType)Enum.Parse(typeof(CarUpgrade.SlotType), slotType);
            OnSelectedSlotChanged.Invoke(SelectedSlot, UserAccount.CurrentCar.AvailableUpgrades[SelectedSlot]);
        }

        public void UpgradeCarGold()
        {
            UpgradeCar(CurrencyId.HardCurrency);
        }

        public void UpgradeCarCredits()
        {
            UpgradeCar(CurrencyId.SoftCurrency);
        }

        public void UpgradeCarManufacture()
        {
            Debug.Log("Upgrade Car Manufacture - Not Implemented!");
        }

        void UpgradeCar(CurrencyId currencyId)
        {
            // When no upgrade is available for the selected slot nothing is published, so neither
            // OnUpgradeSucceeded nor OnUpgradeFailed fires.
            if (UserAccount.CurrentCar.IsUpgradeAvailable(SelectedSlot))
            {
                CarUpgrade upgrade = UserAccount.CurrentCar.AvailableUpgrades[SelectedSlot];
                MessengerHub.Publish<BuyUpgradeMsg>(new BuyUpgradeMsg(this, upgrade, currencyId));
            }
        }

        public void BuyPowerUp(PowerUpInfo powerUp, CurrencyId currencyId)
        {
            // The result arrives later on the hub. Success raises OnCurrentCarChanged, and Failure
            // raises OnBuyPowerUpFailed.
            MessengerHub.Publish<BuyPowerUpMsg>(new BuyPowerUpMsg(this, powerUp, currencyId, 1));
        }

        public void QuitApplication()
        {
            PopupUtils.ShowQuitPopup();
        }

        [FractionFunction]
        public CarConfig GetSelectedCar()
        {
            return UserAccount.CurrentCar;
        }
        #endregion

        public override void Show()
        {
            ConnectEvents();
            StartMusic();
            base.Show();
            Sponsor.Init(true);
            // Publishes false, reversing the true sent by the navigation methods, after the base
            // show and sponsor setup.
            MessengerHub.Publish<HideShopSpecialOfferMsg>(new HideShopSpecialOfferMsg(this, false));
        }

        void StartMusic()
        {
            AudioController.PlayMusic(AudioItems.Crashers_Menu_DaveUnlimited, false);
        }

        /// <summary>
        /// Every Subscribe token is kept so DisconnectEvents can remove the same subscription. Show
        /// and Hide are expected to alternate.
        /// </summary>
        void ConnectEvents()
        {
            BuyUpgradeMessageSuccessToken = MessengerHub.Subscribe<BuyUpgradeMsg.Success>(UpdateCarValues);
            BuyUpgradeMessageFailureToken = MessengerHub.Subscribe<BuyUpgradeMsg.Failure>(ShowBuyUpgradeErrorMessage);
            BuyPowerUpMessageSuccessToken = MessengerHub.Subscribe<BuyPowerUpMsg.Success>((msg) =>
            {
                OnCurrentCarChanged.Invoke(UserAccount.CurrentCar);
            });
            BuyPowerUpMessageFailureToken = MessengerHub.Subscribe<BuyPowerUpMsg.Failure>(ShowBuyPowerUpErrorMessage);
            ResetAccountSuccessToken = MessengerHub.Subscribe<ResetDummyUserMsg.Success>((msg) =>
            {
                OnCurrentCarChanged.Invoke(UserAccount.CurrentCar);
            });
            UserAccountChangedToken = MessengerHub.Subscribe<UserAccountChangedMsg>((msg) =>
            {
                UpdateAccountData();
            });
        }

        public override Foundation.Task Hide()
        {
            DisconnectEvents();
            return base.Hide();
        }

        void DisconnectEvents()
        {
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Success>(BuyUpgradeMessageSuccessToken);
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Failure>(BuyUpgradeMessageFailureToken);
            MessengerHub.Unsubscribe<BuyPowerUpMsg.Success>(BuyPowerUpMessageSuccessToken);
            MessengerHub.Unsubscribe<BuyPowerUpMsg.Failure>(BuyPowerUpMessageFailureToken);
            MessengerHub.Unsubscribe<ResetDummyUserMsg.Success>(ResetAccountSuccessToken);
            MessengerHub.Unsubscribe<UserAccountChangedMsg>(UserAccountChangedToken);
        }

        void UpdateAccountData()
        {
            OnAccountChanged();
            OnCurrentCarChanged.Invoke(UserAccount.CurrentCar);
        }

        void UpdateCarValues(BuyUpgradeMsg.Success message)
        {
            OnUpgradeSucceeded();
        }

        void ShowBuyUpgradeErrorMessage(BuyUpgradeMsg.Failure message)
        {
            // The failure payload is not read; listeners always receive the same fixed text.
            OnUpgradeFailed("Cannot upgrade");
        }

        void ShowBuyPowerUpErrorMessage(BuyPowerUpMsg.Failure message)
        {
            OnBuyPowerUpFailed("Failed to buy power up!");
        }

        public void OpenShopSpecials()
        {
            UserAccount.ShopCategoryToJumpTo = ShopCategories.Featured;
            ShowShop();
        }

        void ShowShop()
        {
            var msg = new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true);
            MessengerHub.Publish<GotoGSMState<MenuStateId>>(msg);
        }

        Task EnterRaceState()
        {
            // Returns Task.EmptyTask right after publishing, without waiting for the race state to
            // be entered.
            MessengerHub.Publish<GotoGSMState<GameStateId>>(new GotoGSMState<GameStateId>(this, GameStateId.Race, false));

            return Task.EmptyTask;
        }

        public void NextCar()
        {
            // Car order follows OwnedCars.Keys. With keys [a, b, c] and current c at index 2, (2 +
            // 1) % 3 = 0 wraps to a. With one owned car the same car is selected again. A current
            // id missing from the list gives -1 + 1 = 0, the first car.
            var allCarIds = UserAccount.OwnedCars.Keys.ToList();
            int currentCarIndex = allCarIds.IndexOf(UserAccount.CurrentCar.CarId);
            int loopedCarIndex = (currentCarIndex + 1) % allCarIds.Count;
            string loopedCarId = allCarIds[loopedCarIndex];
            // This only publishes the request. The current car changes when the message is
            // handled, and UI_Hideout raises OnCarStatsChanged on SelectCarMsg.Success.
            MessengerHub.Publish<SelectCarMsg>(new SelectCarMsg(this, loopedCarId, UserAccount.GetCarConfig(loopedCarId).WeightClass));
        }
    }
}
