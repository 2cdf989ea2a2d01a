/*
 * Upgrade screen of the hideout. Load fetches its UI and then announces the state with an
 * UpgradeStateEnteredMessage. Enter subscribes to successful upgrade purchases, and Leave drops
 * that subscription. Each purchase refreshes the shown car and marks the results upgrade reminder
 * as done. EnterComplete may show the level-up popup, followed by a delayed rate-me check.
 */
namespace Crashers.GameStates.Menu
{
    using System.Collections;
    using System.Collections.Generic;
    using Foundation;
    using Happy.Messages;

    public class HideoutUpgradeState : IGameState<HideoutStateId>
    {
        private const string LOADER_ID = "State://Menu/Hideout/Upgrade";

        private IAssetProvider AssetProvider;
        private IHappyMessengerHub MessengerHub;
        private HideoutCar HideoutCar;
        private UserAccount UserAccount;
        private IPopupSystem PopupSystem;
        public IUnlockSystem<UnlockId> UnlockSystem;
        private UI_RateMe RateMe;
        private HappyMessageSubscriptionToken UpgradeMessageSubscriptionToken;

        public HideoutUpgradeState(IAssetProvider assetProvider, HideoutCar hideoutCar, IHappyMessengerHub messengerHub, UserAccount userAccount, IPopupSystem popupSystem, IUnlockSystem<UnlockId> UnlockSystem)
        {
            this.AssetProvider = assetProvider;
            this.HideoutCar = hideoutCar;
            this.MessengerHub = messengerHub;
            this.UserAccount = userAccount;
            this.PopupSystem = popupSystem;
            this.UnlockSystem = UnlockSystem;
            RateMe = new UI_RateMe(PopupSystem, this.UserAccount, MessengerHub);
        }

        public HideoutStateId Id
        {
            get { return HideoutStateId.Upgrade; }
        }

        public string LoaderId
        {
            get { return LOADER_ID; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public Task
        Load()
        {
            return Task.StartCoroutineAsTask(Co_Load(), string.Empty);
        }

        private IEnumerator Co_Load()
        {
            var assetList = new List<string>
            {
                "UI_Hideout_Upgrade"
            };

            yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID).WaitInCoroutine();

            // Published at the end of loading, once the assets are ready, rather than in Enter.
            MessengerHub.Publish(new UpgradeStateEnteredMessage(this, LoaderId));
        }

        public Task
        Enter(HideoutStateId oldStateId)
        {
            UpgradeMessageSubscriptionToken = MessengerHub.Subscribe<BuyUpgradeMsg.Success>(UpdateHideoutCar);
            return Task.EmptyTask;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public Task
        Leave()
        {
            MessengerHub.Unsubscribe(UpgradeMessageSubscriptionToken);

            return Task.EmptyTask;
        }

        /// <summary>
        /// Runs for each BuyUpgradeMsg.Success. The unlock is written only while it is still
        /// locked, so later purchases do not reset it to UnlockedNew. The car is then upgraded from
        /// the account's current car.
        /// </summary>
        private void UpdateHideoutCar(BuyUpgradeMsg.Success obj)
        {
            if (UnlockSystem.IsLocked(UnlockId.ResultsUpgradeReminderDone))
            {
                UserAccount.SetPersistentUnlock(UnlockId.ResultsUpgradeReminderDone, UnlockState.UnlockedNew);
            }
            HideoutCar.UpgradeCar(UserAccount.CurrentCar);
        }

        public void Exit()
        {
            AssetProvider.UnloadByLoaderId(LOADER_ID);
        }

        public void
        EnterComplete()
        {
            // Same level-up condition as the overview screen, but closing the popup triggers only
            // the rate-me check, with no virtual-goods check.
            if (UserAccount.ExperienceData.LevelCanClaim && !TutorialEntry.IsAnyTutorialRunning())
            {
                PopupSystem.ShowPopup("PlayerLevelup",
                    GameStateId.Menu,
                    null,
                    () =>
                    {
                        ShowRateMe();
                        
                    });
            }
        }

        public void ShowRateMe()
        {
            Task.StartCoroutineAsTask(FrameDelayHack_RateMe(), string.Empty);
        }

        /// <summary>
        /// Yields once before checking, and always passes 0 to ShouldShowRateMe because this screen
        /// never shows the daily-bonus popup.
        /// </summary>
        private IEnumerator FrameDelayHack_RateMe()
        {
            yield return null;
            if (RateMe.ShouldShowRateMe(0))
            {
                RateMe.ShowRateMeDialogue();
            }
        }
    }
}
