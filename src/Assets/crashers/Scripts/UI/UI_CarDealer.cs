/*
 * Car dealer screen that works only through messages. Show subscribes to the list, buy and
 * preselect messages and asks for the car list; Hide ends those subscriptions. Each list answer is
 * filtered and sorted into CarOffer entries for OnListReceived. A successful purchase asks for the
 * list again, so ownership and affordability are recomputed. A failed purchase raises OnBuyCarFail
 * at once and shows its popup once the loading popup is gone. The rest is popups, which all show
 * in the CarDealer state and can return to the last state, plus SelectCar, which waits on the
 * server in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Messages;
using Zenject;
using Crashers.GameStates.Menu;

namespace Crashers
{
    /// <summary>
    /// The car dealer screen (asset UI_CarDealer): it asks for the cars on offer, buys cars and gets the player into
    /// them through the server, and shows the dealer's popups. UICarDealer_Fraction is its view half.
    /// </summary>
    public class UI_CarDealer : UIScreen
    {
        private const string LOG_TAG = "UI_CarDealer";

        public delegate void CarIdDelegate(string carId);

        // A car as the dealer offers it to the player.
        public class CarOffer
        {
            public CarConfig Car;
            public bool Locked;
            public bool Purchased;
            public bool CanAfford;
        }

        public event Action<List<CarOffer>> OnListReceived = cars => { };
        public event Action<string> OnReceiveListFailed = message => { };
        public event CarIdDelegate OnBuyCarSuccess = carId => { };
        public event Action<string> OnBuyCarFail = message => { };
        public event Action<WeightClass> OnPreSelectWeightclass = weightClass => { };
        public event Action<string> OnPreSelectCar = carId => { };

        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private IPopupSystem PopupSystem;
        [Inject] private PopupSystemUtils PopupUtils;
        [Inject] private UserAccount UserAccount;
        [Inject] private GameSparksUtil GameSparksUtil;
        [Inject] public IBalanceDataProvider BalanceData;

        // The car the player has to buy before the one chosen (null: none).
        public string prevCarName { get; set; }

        /// <summary>
        /// Show sets these tokens and Hide hands them back, so each Show needs its Hide before the
        /// next Show.
        /// </summary>
        private HappyMessageSubscriptionToken ListToken, ListFailedToken, BuyToken, BuyFailedToken, PreSelectToken;

        public override void Show()
        {
            // Subscribing before RequestCarList means the handler is already in place whenever the
            // answer arrives.
            ListToken = MessengerHub.Subscribe<GetListOfAvailableCarsMsg.Success>(ReceiveList);
            ListFailedToken = MessengerHub.Subscribe<GetListOfAvailableCarsMsg.Failure>(msg => OnReceiveListFailed("GetListOfAvailableCars failed"));
            // After a purchase the list is requested again, so Purchased and CanAfford are
            // recomputed; the new car's id then goes to OnBuyCarSuccess.
            BuyToken = MessengerHub.Subscribe<BuyCarMsg.Success>(msg => { RequestCarList(); OnBuyCarSuccess(msg.NewCar.CarId); });
            BuyFailedToken = MessengerHub.Subscribe<BuyCarMsg.Failure>(BuyCarFailed);
            PreSelectToken = MessengerHub.Subscribe<PreSelectCarDealerMessage>(PreSelect);
            RequestCarList();
            base.Show();
        }

        public override Task Hide()
        {
            MessengerHub.Unsubscribe<GetListOfAvailableCarsMsg.Success>(ListToken);
            MessengerHub.Unsubscribe<GetListOfAvailableCarsMsg.Failure>(ListFailedToken);
            MessengerHub.Unsubscribe<BuyCarMsg.Success>(BuyToken);
            MessengerHub.Unsubscribe<BuyCarMsg.Failure>(BuyFailedToken);
            MessengerHub.Unsubscribe<PreSelectCarDealerMessage>(PreSelectToken);
            return base.Hide();
        }

        private void RequestCarList()
        {
            MessengerHub.Publish(new GetListOfAvailableCarsMsg(this));
        }

        private void ReceiveList(GetListOfAvailableCarsMsg.Success msg)
        {
            List<CarOffer> offers = new List<CarOffer>();
            foreach (CarConfig car in msg.ListOfAvailableCars)
            {
                // Cars not flagged for the dealer are left out of the offers entirely.
                if (!car.CarDealerVisibility)
                    continue;
                // Locked is the reverse of the car's Unlocked flag. Purchased checks OwnedCars by
                // car id. CanAfford looks only at soft currency and counts an equal amount, so
                // 1500 credits against a cost of 1500 is affordable.
                offers.Add(new CarOffer
                {
                    Car = car,
                    Locked = !car.Unlocked,
                    Purchased = UserAccount.OwnedCars.ContainsKey(car.CarId),
                    CanAfford = UserAccount.Currency.SoftCurrency >= car.Costs.SoftCurrency
                });
            }
            // Sorted by ascending dealer priority. List.Sort is not stable, so cars with equal
            // priority may come in any order.
            offers.Sort((a, b) => a.Car.CarDealerPriority.CompareTo(b.Car.CarDealerPriority));
            OnListReceived(offers);
        }

        // The server refused the purchase: once the purchase's loading popup is gone, the player is told why (its error).
        private void BuyCarFailed(BuyCarMsg.Failure msg)
        {
            // The view hears of the failure at once, while the popup waits until the loading popup
            // closes.
            OnBuyCarFail(msg.Message);
            PopupUtils.SetLoadingPopupClosedAction(() => ShowBuyCarFailedPopup(msg.Message));
        }

        private void ShowBuyCarFailedPopup(string messageId)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("GenericError");
            info.TitleId = "ERROR";
            // The server's message is used as a text id, and a null or empty one falls back to
            // SERVER_ERROR_MESSAGE.
            info.MessageId = string.IsNullOrEmpty(messageId) ? "SERVER_ERROR_MESSAGE" : messageId;
            info.PopupButtonTextIds = new List<string> { "UI_OK" };
            PopupSystem.ShowPopup<HideoutStateId>(info, HideoutStateId.CarDealer, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() => myPopup.Close());
            });
        }

        // Whether the dealer shows the lightweight class (the first class, where a new player buys cars).
        public bool isLightweightClass()
        {
            return UserAccount.SelectedCarDealerWeightclass == WeightClass.Light;
        }

        private void PreSelect(PreSelectCarDealerMessage msg)
        {
            // The weight class is always passed on; a car follows only when the message names one.
            OnPreSelectWeightclass(msg.WeightClass);
            if (!string.IsNullOrEmpty(msg.CarId))
                OnPreSelectCar(msg.CarId);
        }

        public void BuyCar(string carId, CurrencyId currencyId, bool isPurchaseConfirmed)
        {
            // BuyCarWithConfirmPopup calls this with isPurchaseConfirmed true after the player
            // presses its buy button.
            MessengerHub.Publish(new BuyCarMsg(this, carId, currencyId, isPurchaseConfirmed));
        }

        public void BuyCarWithConfirmPopup(string carId, CurrencyId currencyId)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ConfirmationPurchase");
            info.TitleId = "Popup_CarDealer_Confirm_Title";
            // Hard currency gets the gold message; any other currency gets the credits message.
            info.MessageId = currencyId == CurrencyId.HardCurrency ? "Popup_CarDealer_Confirm_Gold_Msg" : "Popup_CarDealer_Confirm_Credits_Msg";
            info.PopupButtonTextIds = new List<string> { "UI_BTN_BUY", "UI_NAH" };
            PopupSystem.ShowPopup<HideoutStateId>(info, HideoutStateId.CarDealer, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    BuyCar(carId, currencyId, true);
                });
                myPopup.Buttons[1].onClick.AddListener(() => myPopup.Close());
            });
        }

        public void ShowPrevCarPopup(string carId, bool backToHideout)
        {
            ShowInfoPopup("SpecificLocked", "Popup_CarDealer_PrevCar_Title", "Popup_CarDealer_PrevCar_Msg", backToHideout);
        }

        public void ShowMissingFundPopup(CurrencyId currencyId, bool backToHideout)
        {
            // The title and message follow the currency. The first button closes the popup and
            // goes to the shop; the second closes it and returns to the last state only when
            // backToHideout is set.
            bool gold = currencyId == CurrencyId.HardCurrency;
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = gold ? "UI_MissingGold_Title" : "UI_MissingCredits_Title";
            info.MessageId = gold ? "UI_MissingGold_Msg" : "UI_MissingCredits_Msg";
            PopupSystem.ShowPopup<HideoutStateId>(info, HideoutStateId.CarDealer, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop));
                });
                myPopup.Buttons[1].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    if (backToHideout)
                        BackToHideOut();
                });
            });
        }

        public void ShowCarNotUnlockedForDominationPopupPopup(string zoneId, bool backToHideout, bool softCurrency)
        {
            // softCurrency picks the credits message, and otherwise the gold one is shown.
            ShowInfoPopup("SpecificLocked", "Popup_CarDealer_Domination_Title",
                softCurrency ? "Popup_CarDealer_Domination_Credits_Msg" : "Popup_CarDealer_Domination_Gold_Msg", backToHideout);
        }

        public void ShowCarNotUnlockedForZonePopup(string carId, bool backToHideout)
        {
            ShowInfoPopup("SpecificLocked", "Popup_CarDealer_ZoneLocked_Title", "Popup_CarDealer_ZoneLocked_Msg", backToHideout);
        }

        public void ShowHardLockedPopup(string carId, bool backToHideout)
        {
            ShowInfoPopup("SpecificLocked", "Popup_CarDealer_Locked_Title", "Popup_CarDealer_HardLocked_Msg", backToHideout);
        }

        public void ShowSoftLockedPopup(string carId, bool backToHideout)
        {
            ShowInfoPopup("SpecificLocked", "Popup_CarDealer_Locked_Title", "Popup_CarDealer_SoftLocked_Msg", backToHideout);
        }

        // A popup with one button that closes it (and leaves the dealer, if asked).
        private void ShowInfoPopup(string popupId, string titleId, string messageId, bool backToHideout)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo(popupId);
            info.TitleId = titleId;
            info.MessageId = messageId;
            info.PopupButtonTextIds = new List<string> { "UI_OK" };
            // Only one button is wired, and its handler closes the popup before any return to the
            // last state.
            PopupSystem.ShowPopup<HideoutStateId>(info, HideoutStateId.CarDealer, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    if (backToHideout)
                        BackToHideOut();
                });
            });
        }

        public void SelectCar(string carId, WeightClass weightClass)
        {
            // The request runs as a coroutine that publishes SelectCarMsg and waits for its
            // success or failure. Both outcomes are only logged, and the screen raises no event
            // for either.
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectCarMsg, SelectCarMsg.Success, SelectCarMsg.Failure>(
                new SelectCarMsg(this, carId, weightClass),
                response => Happy.Feedback_.Feedback.Log(LOG_TAG, "Got into " + carId),
                response => Happy.Feedback_.Feedback.Log(LOG_TAG, "Could not get into " + carId)), string.Empty);
        }

        public void BackToHideOut()
        {
            // Returns to the previous game state without a loading screen.
            MessengerHub.Publish(new GotoLastGSMState(this, LoadingScreenId.None));
        }
    }
}
