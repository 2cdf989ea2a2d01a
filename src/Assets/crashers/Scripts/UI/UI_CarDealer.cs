using System;
using System.Collections.Generic;
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Feedback_;
using Happy.Localization;
using Happy.Messages;
using Zenject;

namespace Crashers
{
    // The car dealer screen (asset UI_CarDealer); UICarDealer_Fraction is its view half.
    // It asks for the cars on offer, buys and selects cars and shows the dealer's popups.
    public class UI_CarDealer : UIScreen
    {
        private const string LOG_TAG = "UI_CarDealer";

        // A car as the dealer offers it to the player.
        public class CarOffer
        {
            public CarConfig Car;
            public bool Locked;
            public bool Purchased;
            public bool CanAfford;
        }

        public delegate void CarIdDelegate(string carId);

        [Inject]
        public IBalanceDataProvider BalanceData;

        [Inject]
        private IHappyMessengerHub MessengerHub;
        [Inject]
        private UserAccount UserAccount;
        [Inject]
        private GameSparksUtil GameSparksUtil;
        [Inject]
        private IPopupSystem PopupSystem;
        [Inject]
        private ILocalizationService LocalizationService;
        [Inject]
        private ILocaTagStorage LocaTagStorage;

        [FractionEvent(Category = "Crashers/UI_API")]
        public event CarIdDelegate OnBuyCarSuccess = carId => { };
        public event Action<string> OnBuyCarFail = message => { };
        public event Action<List<CarOffer>> OnListReceived = offers => { };
        public event Action<string> OnReceiveListFailed = message => { };
        public event Action<WeightClass> OnPreSelectWeightclass = weightClass => { };
        public event Action<string> OnPreSelectCar = carId => { };

        // The car to buy before the one shown (set by the view half, null when all earlier cars are bought).
        public string prevCarName { get; set; }

        private HappyMessageSubscriptionToken PreSelectToken;

        [PostInject]
        private void Init()
        {
            PreSelectToken = MessengerHub.Subscribe<PreSelectCarDealerMessage>(PreSelect);
        }

        private void OnDestroy()
        {
            MessengerHub.Unsubscribe<PreSelectCarDealerMessage>(PreSelectToken);
        }

        public override void Show()
        {
            base.Show();
            RequestCarList();
        }

        [FractionFunction]
        public bool isLightweightClass()
        {
            return UserAccount.SelectedCarDealerWeightclass == WeightClass.Light;
        }

        public void BackToHideOut()
        {
            MessengerHub.Publish(new GotoLastGSMState(this, LoadingScreenId.None));
        }

        public void SelectCar(string carId, WeightClass weightClass)
        {
            LockInput();
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectCarMsg, SelectCarMsg.Success, SelectCarMsg.Failure>(
                new SelectCarMsg(this, carId, weightClass),
                response => AllowInput(),
                response => AllowInput()));
        }

        public void BuyCarWithConfirmPopup(string carId, CurrencyId currencyId)
        {
            Price price = BalanceData.CarBaseValues[carId].Cost.GetPriceForPaymentMethod(currencyId);
            int amount = currencyId == CurrencyId.HardCurrency ? price.HardCurrency : price.SoftCurrency;

            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ConfirmPurchase");
            info.TitleId = "UI_Purchase_Confirmation_Title";
            info.MessageId = "UI_Purchase_Confirmation_Car_Text";
            LocaTagStorage.SetLocaTag("CAR", LocalizationService.GetLocalizedText(carId));
            LocaTagStorage.SetLocaTag("AMOUNT", string.Format("{0:#,#.}", amount));
            LocaTagStorage.SetLocaTag("CURRENCY", LocalizationService.GetLocalizedText(currencyId == CurrencyId.HardCurrency ? "UI_Gold" : "UI_Cash"));

            PopupSystem.ShowPopup(info, MenuStateId.Hideout, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    BuyCar(carId, currencyId, true);
                });
                myPopup.Buttons[1].onClick.AddListener(myPopup.Close);
            });
        }

        public void BuyCar(string carId, CurrencyId currencyId, bool isPurchaseConfirmed)
        {
            LockInput();
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyCarMsg, BuyCarMsg.Success, BuyCarMsg.Failure>(
                new BuyCarMsg(this, carId, currencyId, isPurchaseConfirmed),
                BuyCarSucceeded,
                BuyCarFailed));
        }

        public void ShowMissingFundPopup(CurrencyId currencyId, bool inTutorial)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = currencyId == CurrencyId.HardCurrency ? "UI_MissingGold_Title" : "UI_MissingCredits_Title";
            info.MessageId = currencyId == CurrencyId.HardCurrency ? "UI_MissingGold_Msg" : "UI_MissingCredits_Msg";

            PopupSystem.ShowPopup(info, MenuStateId.Hideout, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();
                    if (!inTutorial)
                    {
                        UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;
                        MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true));
                    }
                });
                myPopup.Buttons[1].onClick.AddListener(myPopup.Close);
            });
        }

        public void ShowPrevCarPopup(string carId, bool inTutorial)
        {
            LocaTagStorage.SetLocaTag("PREVCAR", LocalizationService.GetLocalizedText(prevCarName));
            ShowLockedPopup("UI_CarDealer_Locked_Title", "UI_CarDealer_PrevCar_Msg", carId);
        }

        public void ShowSoftLockedPopup(string carId, bool inTutorial)
        {
            ShowLockedPopup("UI_CarDealer_Locked_Title", "UI_CarDealer_SoftLocked_Msg", carId);
        }

        public void ShowHardLockedPopup(string carId, bool inTutorial)
        {
            ShowLockedPopup("UI_CarDealer_Locked_Title", "UI_CarDealer_HardLocked_Msg", carId);
        }

        public void ShowCarNotUnlockedForZonePopup(string carId, bool inTutorial)
        {
            ShowLockedPopup("UI_CarDealer_Locked_Title", "UI_CarDealer_ZoneLocked_Msg", carId);
        }

        public void ShowCarNotUnlockedForDominationPopupPopup(string zoneId, bool inTutorial, bool softCurrency)
        {
            LocaTagStorage.SetLocaTag("ZONE", LocalizationService.GetLocalizedText(zoneId));
            ShowLockedPopup("UI_CarDealer_Locked_Title", softCurrency ? "UI_CarDealer_Domination_Credits_Msg" : "UI_CarDealer_Domination_Gold_Msg", null);
        }

        private void ShowLockedPopup(string titleId, string messageId, string carId)
        {
            if (carId != null)
            {
                LocaTagStorage.SetLocaTag("CAR", LocalizationService.GetLocalizedText(carId));
            }

            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("GenericError");
            info.TitleId = titleId;
            info.MessageId = messageId;
            info.PopupButtonTextIds = new List<string>() { "UI_OK" };

            PopupSystem.ShowPopup(info, MenuStateId.Hideout, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(myPopup.Close);
            });
        }

        private void RequestCarList()
        {
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetListOfAvailableCarsMsg, GetListOfAvailableCarsMsg.Success, GetListOfAvailableCarsMsg.Failure>(
                new GetListOfAvailableCarsMsg(this),
                ReceiveCarList,
                response => OnReceiveListFailed("Getting the list of available cars failed")));
        }

        private void ReceiveCarList(GetListOfAvailableCarsMsg.Success response)
        {
            List<CarConfig> cars = new List<CarConfig>(response.ListOfAvailableCars);
            cars.Sort((a, b) => a.CarDealerPriority.CompareTo(b.CarDealerPriority));

            List<CarOffer> offers = new List<CarOffer>();
            foreach (CarConfig car in cars)
            {
                if (!car.CarDealerVisibility)
                {
                    continue;
                }

                offers.Add(new CarOffer
                {
                    Car = car,
                    Locked = !car.Unlocked,
                    Purchased = UserAccount.OwnedCars.ContainsKey(car.CarId),
                    CanAfford = UserAccount.Currency.SoftCurrency >= car.Costs.SoftCurrency
                });
            }

            OnListReceived(offers);
        }

        private void BuyCarSucceeded(BuyCarMsg.Success response)
        {
            AllowInput();
            Feedback.Log(LOG_TAG, "Bought car {0}", response.NewCar.CarId);
            OnBuyCarSuccess(response.NewCar.CarId);
            RequestCarList();
        }

        private void BuyCarFailed(BuyCarMsg.Failure response)
        {
            AllowInput();
            Feedback.Log(LOG_TAG, "Buying car {0} failed: {1}", response.CarId, response.Message);
            OnBuyCarFail(response.Message);

            if (response.Message == "INSUFFICIENT_FUNDS")
            {
                ShowMissingFundPopup(response.CurrencyId, false);
            }
        }

        private void PreSelect(PreSelectCarDealerMessage msg)
        {
            OnPreSelectWeightclass(msg.WeightClass);
            if (!string.IsNullOrEmpty(msg.CarId))
            {
                OnPreSelectCar(msg.CarId);
            }
        }
    }
}
