/*
 * Drives the hideout's main screen. It loads the screen's UI, keeps the displayed car in step with
 * the account, and orders the popups that can appear on arrival. Enter syncs the car, subscribes
 * to account and daily-bonus messages, and either requests a daily-bonus refresh or shows the
 * cached bonus popup again. EnterComplete then checks for a level-up reward. Closing either popup
 * leads to the virtual-goods check and a delayed rate-me prompt, and FromDaily records which popup
 * it was. The bonus timing and the cached message are static, so they persist across instances.
 */
namespace Crashers.GameStates.Menu
{
    using System.Collections;
    using System.Collections.Generic;
    using Crashers.Telemetry;
    using Foundation;
    using Happy.Messages;
    using UnityEngine;

    public class HideoutOverviewState : IGameState<HideoutStateId>
    {
        private const string LOADER_ID = "State://Menu/Hideout/Overview";

        private IAssetProvider AssetProvider;
        private UserAccount UserAccount;
        private HideoutCar HideoutCar;
        private IHappyMessengerHub MessengerHub;
        private HappyMessageSubscriptionToken UserAccountUpdateToken;
        private HappyMessageSubscriptionToken DailyBonusUpdateSubscription;
        private IPopupSystem PopupSystem;
        private INudge Nudge;
        private IUnlockSystem<UnlockId> UnlockSystem;
        private UI_RateMe RateMe;
        /// <summary>
        /// Set to 1 when the daily-bonus popup closes and to 0 when the level-up popup closes, then
        /// passed to RateMe.ShouldShowRateMe.
        /// </summary>
        private int FromDaily;

        private readonly List<string> AssetList = new List<string>
        {
            "UI_Hideout_Overview"
        };

        public HideoutOverviewState(IAssetProvider assetProvider, UserAccount userAccount, HideoutCar hideoutCar, IHappyMessengerHub messengerHub, IPopupSystem popupSystem, INudge nudge, IUnlockSystem<UnlockId> unlockSystem)
        {
            this.AssetProvider = assetProvider;
            this.UserAccount = userAccount;
            this.HideoutCar = hideoutCar;
            this.MessengerHub = messengerHub;
            this.PopupSystem = popupSystem;
            this.Nudge = nudge;
            this.UnlockSystem = unlockSystem;
            RateMe = new UI_RateMe(PopupSystem, this.UserAccount, MessengerHub);
        }

        public HideoutStateId Id
        {
            get { return HideoutStateId.Overview; }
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
            yield return AssetProvider.LoadAssetsAsync(AssetList, LOADER_ID).WaitInCoroutine();
        }

        /// <summary>
        /// Tick value after which Enter requests a fresh daily-bonus update. It starts at 0, so the
        /// first qualifying Enter always publishes a request.
        /// </summary>
        private static long TimeOfNextDailyBonusUpdate = 0;
        /// <summary>
        /// Holds the last Success message whose bonus was claimable, so an Enter before the refresh
        /// time can show the popup again. The claim-success handler clears it.
        /// </summary>
        private static DailyBonusUpdateMsg.Success PreviousDailyBonusMessge;
        private static HappyMessageSubscriptionToken ClaimSuccessSubscription = null;
        public Task
        Enter(HideoutStateId oldStateId)
        {
            // While WaitingForGameSparksSelectCar is set, the displayed config is left alone.
            // Otherwise it is reset to the account's current car.
            if (!HideoutCar.WaitingForGameSparksSelectCar)
            {
                HideoutCar.ActiveConfig = UserAccount.CurrentCar;
            }

            UserAccountUpdateToken = MessengerHub.Subscribe<UserAccountChangedMsg>(UpdateHideoutCar);
            DailyBonusUpdateSubscription = MessengerHub.Subscribe<DailyBonusUpdateMsg.Success>(HandleDailyBonusUpdate);
            // Static and checked for null, so the claim handler is registered once and outlives
            // Leave, which removes only the two per-instance tokens.
            if (ClaimSuccessSubscription == null)
            {
                ClaimSuccessSubscription = MessengerHub.Subscribe<DailyBonusClaimMsg.Success>(( msg) => {
                    PreviousDailyBonusMessge = null;
                });
            }
            // Runs only after the upgrade tutorial is done. If the refresh time has passed, a new
            // request is published. If it has not passed and a claimable message is cached, the
            // popup is shown without a request. If neither holds, nothing happens.
            if (UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone))
            {
                if(TimeOfNextDailyBonusUpdate == 0 || System.DateTime.Now.Ticks > TimeOfNextDailyBonusUpdate)
                {
                    MessengerHub.Publish(new DailyBonusUpdateMsg(this));
                }else if( PreviousDailyBonusMessge != null)
                {
                    PopupSystem.ShowPopup("DailyBonus", GameStateId.Menu,null,DailyBonusPopupClosed);
                }
            }
            MessengerHub.Publish(new HideoutStateEnteredMessage(this, LOADER_ID));
            Nudge.TrackEvent(CustomParamters.owned_cars_amount, UserAccount.OwnedCars.Count);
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
            // Enter overwrites both tokens each time it runs, so Leave must come before the next
            // Enter or the earlier tokens are never unsubscribed.
            MessengerHub.Unsubscribe(DailyBonusUpdateSubscription);
            MessengerHub.Unsubscribe(UserAccountUpdateToken);
            return Task.EmptyTask;
        }

        private void UpdateHideoutCar(UserAccountChangedMsg obj)
        {
            CarConfig newCar = obj.UserAccount.CurrentCar;
            HideoutCar.ActiveConfig = newCar;
        }

        public void Exit()
        {
            AssetProvider.UnloadByLoaderId(LOADER_ID);
        }


        public void
        EnterComplete()
        {
            CheckLevelClaim();
        }

        private void HandleDailyBonusUpdate(DailyBonusUpdateMsg.Success msg)
        {

            // Multiplying by 10000 converts milliseconds to DateTime ticks of 100 ns. For example,
            // timeToNext = 60000 gives 600,000,000 ticks, so the next refresh is due 60 seconds
            // from now.
            TimeOfNextDailyBonusUpdate = System.DateTime.Now.Ticks + (msg.timeToNext*10000);
            // Only a claimable bonus is cached and shown. A non-claimable one goes straight to the
            // virtual-goods check.
            if (msg.DailyBonusData.CanClaim)
            {
                PopupSystem.ShowPopup("DailyBonus", GameStateId.Menu, null, DailyBonusPopupClosed);
                PreviousDailyBonusMessge = msg;
            }
            else
            {
                CheckVirtualGoodsToUse();
            }
        }

        /// <summary>
        /// Suppressed while any tutorial runs. Its close callback follows the same chain as the
        /// daily-bonus popup, but with FromDaily = 0.
        /// </summary>
        private void CheckLevelClaim()
        {
            if (UserAccount.ExperienceData.LevelCanClaim && !TutorialEntry.IsAnyTutorialRunning())
            {
                PopupSystem.ShowPopup("PlayerLevelup",
                                      GameStateId.Menu,
                                      null,
                                      () =>
                                      {
                                          CheckVirtualGoodsToUse();
                                          FromDaily = 0;
                                          ShowRateMe();
                                      });
            }
        }

        public void ShowRateMe()
        {
            Task.StartCoroutineAsTask(FrameDelayHack_RateMe(), string.Empty);
        }

        /// <summary>
        /// Yields once before deciding, so the rate-me check runs on a later step than the
        /// popup-close callback that started it.
        /// </summary>
        private IEnumerator FrameDelayHack_RateMe()
        {
            yield return null;
            if (RateMe.ShouldShowRateMe(FromDaily))
            {
                RateMe.ShowRateMeDialogue();
            }
        }

        private void CheckVirtualGoodsToUse()
        {
            if (!TutorialEntry.IsAnyTutorialRunning() && UserAccount.VirtualGoodsToConsume)
            {
                MessengerHub.Publish(new UseVirtualGoodsMsg(this));
            }
        }

        private void DailyBonusPopupClosed()
        {
            CheckVirtualGoodsToUse();
            FromDaily = 1;
            ShowRateMe();
        }
    }
}
