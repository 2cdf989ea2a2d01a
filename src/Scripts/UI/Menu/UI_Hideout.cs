/*
 * Exposes the hideout's current car and account data to the UI, and turns messenger-hub messages
 * into C# events. Show subscribes to purchase, reset, account-change, car-select and timed-offer
 * messages, keeping a token for each. It also hooks the HideoutCar stats event. Hide passes those
 * tokens back to unsubscribe, so the two calls are meant to alternate. Incoming messages are
 * relayed as OnCurrentCarChanged, OnCarStatsChanged, OnUpgradeSucceeded or OnTimedOffersReceived,
 * mostly by re-reading UserAccount.CurrentCar rather than the message payload. Opening the shop
 * publishes a menu state change instead of calling a state machine directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic; 
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using Happy.Messages;
using Happy.Logging;
using Zenject;
using System;
using Foundation;
using System.Linq;

namespace Crashers
{
    public class UI_Hideout : UIScreen
    {
        [Inject]
        IGameStateMachine<GameStateId> GSM;
        [Inject]
        IGameStateMachine<MenuStateId> MenuGSM;

        [Inject]
        IHappyMessengerHub MessengerHub;
        [Inject]
        CarProvider CarProvider;
        [Inject]
        UserAccount UserAccount;
        [Inject]
        GameSparksUtil GameSparksUtil;

        [Inject]
        HideoutCar HideoutCar;

        /// <summary>
        /// Starts as an empty lambda so Invoke never runs on a null delegate. Because it is a
        /// public field rather than an event, outside code can replace the whole delegate as well
        /// as add to it.
        /// </summary>
        public Action<GetTimedOffersMsg.Success> OnTimedOffersReceived = (GetTimedOffersMsg.Success msg) => { };
        /// <summary>
        /// Assigned in Show after the base show, so it refers to the most recently shown instance.
        /// </summary>
        public static UI_Hideout Instance;

        /// <summary>
        /// Each token comes from MessengerHub.Subscribe in ConnectEvents and is handed to
        /// Unsubscribe in DisconnectEvents. It must hold the token from the latest Show for Hide to
        /// remove that subscription.
        /// </summary>
        HappyMessageSubscriptionToken BuyUpgradeMessageSuccessToken;
        HappyMessageSubscriptionToken BuyPowerUpMessageSuccessToken;
        HappyMessageSubscriptionToken ResetAccountSuccessToken;
        HappyMessageSubscriptionToken UserAccountChangedToken;
        HappyMessageSubscriptionToken SelectCarToken;
        HappyMessageSubscriptionToken m_timedOffersReceivedToken;

        public event Action<CarStats> OnCarStatsChanged = (CarStats CarStats) => { };

        /// <summary>
        /// Static, so handlers attach to the type and are raised by whichever instance receives the
        /// purchase or account message.
        /// </summary>
        [FractionEvent]
        public static event Action OnUpgradeSucceeded = () => { };
        [FractionEvent]
        public static event Action<CarConfig> OnCurrentCarChanged = (CarConfig powerUps) => { };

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

        public bool ShowPreviewStatValues { get { return this.HideoutCar.ShowPreviewStatValues; } }

        public List<PowerUpInfo> GetUnlockedPowerups()
        {
            // ToList copies the active power-ups into a new list, so callers can add to or remove
            // from the returned list without changing the account's collection.
            var powerups = UserAccount.ActivePowerUps.ToList();
            return powerups;
        }

        public SponsorInfo GetActiveSponsor()
        {
            return UserAccount.ActiveSponsor;
        }

        /// <summary>
        /// Reads the stored config for CurrentCarId, whereas PreviewCarStats returns whatever
        /// HideoutCar reports as its active stats.
        /// </summary>
        public CarStats AccountCarStats
        {
            get { return UserAccount.GetCarConfig(UserAccount.CurrentCarId).Stats; }
        }

        public CarStats PreviewCarStats
        {
            get { return this.HideoutCar.ActiveCarStats; }
        }

        public override void Show()
        {
            // Subscriptions are connected before the base show, and Instance is set only after
            // both.
            ConnectEvents();
            base.Show();
            Instance = this;
        }

        void ConnectEvents()
        {
            this.HideoutCar.OnActiveCarStatsChanged += HideoutCar_OnActiveCarStatsChanged;

            BuyUpgradeMessageSuccessToken = MessengerHub.Subscribe<BuyUpgradeMsg.Success>(UpdateCarValues);
            BuyPowerUpMessageSuccessToken = MessengerHub.Subscribe<BuyPowerUpMsg.Success>((msg) =>
            {
                OnCurrentCarChanged.Invoke(UserAccount.CurrentCar);
            });
            ResetAccountSuccessToken = MessengerHub.Subscribe<ResetDummyUserMsg.Success>((msg) =>
            {
                OnCurrentCarChanged.Invoke(UserAccount.CurrentCar);
            });
            UserAccountChangedToken = MessengerHub.Subscribe<UserAccountChangedMsg>((msg) =>
            {
                UpdateAccountData();
            });
            SelectCarToken = MessengerHub.Subscribe<SelectCarMsg.Success>((msg) =>
            {
                // The payload is ignored; stats are read from UserAccount.CurrentCar at the moment
                // the success message arrives.
                OnCarStatsChanged.Invoke(ActiveCarStats());
            });
            m_timedOffersReceivedToken = MessengerHub.Subscribe<GetTimedOffersMsg.Success>(HandleTimedOffersReceived);
        }

        void HideoutCar_OnActiveCarStatsChanged(CarStats obj)
        {
            OnCarStatsChanged.Invoke(obj);
        }

        public override Foundation.Task Hide()
        {
            // Unsubscribing first means hub messages stop reaching this screen as soon as Hide is
            // called, not when the returned task completes.
            DisconnectEvents();
            return base.Hide();
        }

        void DisconnectEvents()
        {
            MessengerHub.Unsubscribe<BuyUpgradeMsg.Success>(BuyUpgradeMessageSuccessToken);
            MessengerHub.Unsubscribe<BuyPowerUpMsg.Success>(BuyPowerUpMessageSuccessToken);
            MessengerHub.Unsubscribe<ResetDummyUserMsg.Success>(ResetAccountSuccessToken);
            MessengerHub.Unsubscribe<UserAccountChangedMsg>(UserAccountChangedToken);
            MessengerHub.Unsubscribe<SelectCarMsg.Success>(SelectCarToken);
            MessengerHub.Unsubscribe<GetTimedOffersMsg.Success>(m_timedOffersReceivedToken);

            // A method group was added in ConnectEvents rather than a lambda, which is what lets
            // this removal match the same handler.
            this.HideoutCar.OnActiveCarStatsChanged -= HideoutCar_OnActiveCarStatsChanged;
        }

        private void HandleTimedOffersReceived(GetTimedOffersMsg.Success message)
        {
            OnTimedOffersReceived.Invoke(message);
        }

        public void OpenShopSpecials()
        {
            // The category is stored on the account before the state-change message is published,
            // so it is already set when the shop state is requested.
            UserAccount.ShopCategoryToJumpTo = ShopCategories.Featured;
            ShowShop();
        }

        void ShowShop()
        {
            var msg = new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true);
            MessengerHub.Publish<GotoGSMState<MenuStateId>>(msg);
        }

        void UpdateAccountData()
        {
            OnCurrentCarChanged.Invoke(UserAccount.CurrentCar);
        }

        void UpdateCarValues(BuyUpgradeMsg.Success message)
        {
            OnUpgradeSucceeded.Invoke();
        }  
    }
}
