/*
 * Runs the car dealer screen. It takes the offer list from UI_CarDealer, rebuilds
 * DisplayedCarOffers, fills the row of nav slots and shows price, lock state and action buttons
 * for the selected car. UI_CarDealer events (list received, purchase result, preselected weight
 * class or car), nav slot clicks and page swipes all lead to SelectCar or UpdateCarNavBar. Both of
 * these end in ShowInfoOfSelectedCar, which redraws the info panel. ShowInfoOfSelectedCar also
 * caches unlock and zone flags for the car it shows, and the two buy methods read those flags, so
 * a buy acts on the state of the last car drawn.
 */
namespace Crashers
{
    using System.Collections.Generic;
    using Happy;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    using Happy.UI;
    using System.Linq;
    using Happy.Localization;
    using Happy.Messages;

public class UICarDealer_Fraction : MonoBehaviour
    {

    /// <summary>
    /// Added to a car's AssetId to form its nav slot sprite key. For example, AssetId "X" gives
    /// "X_S".
    /// </summary>
    private const string ASSET_ID_POSTFIX = "_S";

    string LOG_TAG = "UI_CarDealer_Fraction";

		#region prefab stuff

        [SerializeField]
        private Animator HardCurrencyPurchaseButtonAnimator;
        [SerializeField]
        private HappyButton HardCurrencyPurchaseButton;
        [SerializeField]
        private HappyButton SoftCurrencyPurchaseButton;
        [SerializeField]
        private HappyButton GetInButton;
        [SerializeField]
        private HappyButton UpgradeButton;
        [SerializeField]
        private HappyButton DoneButton;
        [SerializeField]
        private GameObject SoftCurrencyLockImage, HardCurrencyLockImage, UpgradeHighlightStar;
        public Text TxtCarName, TxtWeightClassName, TxtCostSoft, TxtCostHard;
        /// <summary>
        /// Fixed-size row of slots. Slot i shows DisplayedCarOffers[i] and is wired to SelectCar(i)
        /// in ConnectEvents.
        /// </summary>
        public UICarDealer_PurchasableCar_Fraction[] PurchasableCarUIs;
        public Color CanAffordPriceColor, CantAffordPriceColor;
        public HappySpriteSelector ManufacturerImage;
        public UI_CarDealer UI_CarDealer;
        public CarIconMapper IconMapper;
        public CanvasGroup HighlightArrow;
        public UI_PageDragSnap WeightClassDragPanel;
        public HappyText InfoPanelTitle;
		#endregion

        [Inject]
        private HideoutCar hideoutCar;

        [Inject]
        private UserAccount UserAccount;

        [Inject]
        private IAssetProvider AssetProvider;

        [Inject]
        private IAudioController AudioController;

        [Inject]
        private ILocalizationService LocalizationService;

        [Inject]
        private IBalanceDataProvider BalanceDataProvider;
        [Inject]
        private IUnlockSystem<UnlockId> UnlockSystem;

        [Inject]
        private IHappyMessengerHub MessengerHub;


        /// <summary>
        /// Full offer list last delivered by UI_CarDealer. ReceiveList replaces it by reference.
        /// </summary>
        private	List<UI_CarDealer.CarOffer> CarOffers	= new List<UI_CarDealer.CarOffer>();

        /// <summary>
        /// Offers actually shown, rebuilt by UpdateCarNavBar. Every index field in this class
        /// points into this list.
        /// </summary>
        private	List<UI_CarDealer.CarOffer>	DisplayedCarOffers	= new List<UI_CarDealer.CarOffer>();

        /// <summary>
        /// Index of the previewed car in DisplayedCarOffers. It starts at 0 and is reset to 0 when
        /// a rebuild leaves it out of range.
        /// </summary>
        private	int		CurrentlySelectedCarIndex;

        /// <summary>
        /// Written by ShowInfoOfSelectedCar for the shown car, then read by the lock images and the
        /// buy methods.
        /// </summary>
        private	bool	CurrentCarHardUnlocked,	CurrentCarSoftUnlocked;

        public int SelectedCarIndex { get { return CurrentlySelectedCarIndex; } }

        /// <summary>
        /// A balance equal to the price counts as affordable, for example 500 against a cost of
        /// 500. Both properties index DisplayedCarOffers, so they need a non-empty list.
        /// </summary>
        public bool CanAffordCarWithSoftCurrency { get { return UserAccount.Currency.SoftCurrency >= DisplayedCarOffers[CurrentlySelectedCarIndex].Car.Costs.SoftCurrency; } }
        public bool CanAffordCarWithHardCurrency { get { return UserAccount.Currency.HardCurrency >= DisplayedCarOffers[CurrentlySelectedCarIndex].Car.Costs.HardCurrency; } }


        // Inject from UI_CarDealer
        [PostInject]
        private void Init()
        {
            // Events are hooked before the first rebuild, so a list that arrives later reaches
            // ReceiveList. The rebuild below uses whatever CarOffers holds now, which may be
            // empty.
            ConnectEvents();
            hideoutCar.ShowPreviewStatValues = true;

            // We use the car icons for both enabled/disabled so they
            // dont pop or flicker unexpectedly
            GameObject iconsPrefab	= null;
            // The instantiated icon asset belongs to this component and is released in OnDestroy
            // with the same type.
            iconsPrefab = AssetProvider.Instantiate("CarIcons", GetType());
            IconMapper = iconsPrefab.GetComponent<CarIconMapper>();

            UpdateWeightclass(UserAccount.SelectedCarDealerWeightclass);

            WeightClassDragPanel.OnSnapToPage += SnapToPage;
        }
        void Start()
        {
            // The tutorial car locks swiping. Any other car restores the page saved on the account
            // by UpdateWeightclass.
            if(UserAccount.CurrentCarId != "TutorialCar")
            {
                WeightClassDragPanel.SetCurrentPage((int)UserAccount.SelectedCarDealerWeightclass, true);
            }
            else
            {
                WeightClassDragPanel.AllowChangingPages = false;
            }
        }
        /// <summary>
        /// Set once the player's car is found. Later rebuilds skip the search, so only PressGetIn
        /// and CarBought move indexOfCarIAmIn after that.
        /// </summary>
        bool FoundCarPlayerIsIn = false;
        /// <summary>
        /// Index of the car the player sits in. It stays 0 if that car is not found.
        /// </summary>
        private int indexOfCarIAmIn;
        private void FindCarPlayerIsIn()
        {
            if (FoundCarPlayerIsIn) return;

            // Stops at the first matching id and marks that slot as equipped.
            for (int i = 0; i < DisplayedCarOffers.Count; i++)
            {
                if (UserAccount.CurrentCarId == DisplayedCarOffers[i].Car.CarId)
                {
                    indexOfCarIAmIn = i;
                    PurchasableCarUIs[i].SetEquipped(true);
                    FoundCarPlayerIsIn = true;
                    break;
                }
            }
        }

        void OnDestroy()
        {
            // Releases the icons created in Init, then switches off the preview stats enabled
            // there.
            if(IconMapper != null && IconMapper.gameObject != null)
				AssetProvider.Release(IconMapper.gameObject, GetType());

            hideoutCar.ShowPreviewStatValues = false;
            DisconnectEvents();
        }

        /// <summary>
        /// Chooses a car after a swipe. It takes the car the player sits in if that car belongs to
        /// the page's class, then the account's current car of that class, then the first displayed
        /// car of that class. The page number is cast directly to WeightClass, so page order must
        /// match the enum values.
        /// </summary>
        private void SnapToPage(int page)
        {
            UpdateWeightclass((WeightClass)page);

            if (DisplayedCarOffers.Count > 0)
            {
                // When the player's car was never found, indexOfCarIAmIn is 0, so this tests the
                // first displayed car.
                if (DisplayedCarOffers[indexOfCarIAmIn].Car.WeightClass == (WeightClass)page)
                {
                    SelectCar(indexOfCarIAmIn);
                }
                else
                {
                    if (UserAccount.HasCurrentCarOfWeightClass((WeightClass)page))
                    {
                        CarConfig currentCar = UserAccount.GetCurrentCarOfWeightClass((WeightClass)page);
                        // If the account's car for this class is not in the list, no car is
                        // selected and the previous selection stays.
                        for (int i = 0; i < DisplayedCarOffers.Count; i++)
                        {
                            if (DisplayedCarOffers[i].Car.CarId == currentCar.CarId)
                            {
                                SelectCar(i);
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < DisplayedCarOffers.Count; i++)
                        {
                            if (DisplayedCarOffers[i].Car.WeightClass == (WeightClass)page)
                            {
                                SelectCar(i);
                                break;
                            }
                        }
                    }
                }
            }
        }

        void ConnectEvents()
        {
            UI_CarDealer.OnListReceived		+= ReceiveList;
            UI_CarDealer.OnReceiveListFailed	+= ReceiveListFailed;
            UI_CarDealer.OnBuyCarSuccess	+= CarBought;
            UI_CarDealer.OnBuyCarFail		+= BuyCarFailReceived;
            UI_CarDealer.OnPreSelectWeightclass	+= SelectWeightclass;
            UI_CarDealer.OnPreSelectCar		+= SelectCar;

            for (int i = 0; i < PurchasableCarUIs.Length; i++)
            {
                // A per-iteration copy, so each listener keeps its own slot index instead of the
                // final value of i.
                int index = i;
                PurchasableCarUIs[i].Button.onClick.AddListener( () => { SelectCar(index); } );
            }
        }

        void DisconnectEvents()
        {
            // Removes the six UI_CarDealer subscriptions made in ConnectEvents.
            UI_CarDealer.OnListReceived		-= ReceiveList;
            UI_CarDealer.OnReceiveListFailed	-= ReceiveListFailed;
            UI_CarDealer.OnBuyCarSuccess	-= CarBought;
            UI_CarDealer.OnBuyCarFail	-= BuyCarFailReceived;
            UI_CarDealer.OnPreSelectWeightclass	-= SelectWeightclass;
            UI_CarDealer.OnPreSelectCar		-= SelectCar;
        }


        /// <summary>
        /// After a purchase, re-enables the top bar, hides the tutorial arrow and makes the bought
        /// car the one the player sits in. CurrentlySelectedCarIndex is not changed, so the redraw
        /// is for whichever car is selected.
        /// </summary>
        private void CarBought(string newCarId)
        {
            Happy.Feedback_.Feedback.Log(LOG_TAG, string.Format("{0} successfull bought", newCarId));
            
            UI_Topbar topBar = UI_Topbar.current;
            if (topBar != null)
            {
                topBar.EnableTopBar();
                HighlightArrow.alpha = 0f;
            }

            // If the bought id is not displayed, indexOfCarIAmIn stays as it was and nothing is
            // redrawn.
            for (int i = 0; i < DisplayedCarOffers.Count; i++)
            {
                if (DisplayedCarOffers[i].Car.CarId == newCarId)
                {
                    indexOfCarIAmIn = i;
                    ShowInfoOfSelectedCar();
                    break;
                }
            }
        }

        private void BuyCarFailReceived(string message)
        {
            Happy.Feedback_.Feedback.Log(LOG_TAG, string.Format("Failed to buy: Car! Message {0}", message));
        }


        /// <summary>
        /// Fills each slot from the offer at the same index, and Setup(null) hides slots past the
        /// end of the list. Offers beyond the slot count get no slot; for example, 6 offers with 5
        /// slots leave the sixth without a button.
        /// </summary>
        private void UpdateNavBar()
        {
            for (int i = 0; i < PurchasableCarUIs.Length; i++)
            {
                if (DisplayedCarOffers.Count > i)
                {
                    PurchasableCarUIs[i].Setup(DisplayedCarOffers[i]);
                    PurchasableCarUIs[i].CarImageSelector.SetInstant(DisplayedCarOffers[i].Car.AssetId + ASSET_ID_POSTFIX);
                }
                else
                {
                    PurchasableCarUIs[i].Setup(null);
                }
            }
        }

        /// <summary>
        /// Rebuilds only while weightClassSelected is true. That field starts true and no code
        /// shown here sets it false.
        /// </summary>
        void ReceiveList(List<UI_CarDealer.CarOffer> cars)
        {
            CarOffers = cars;
            if (weightClassSelected)
            {
                UpdateCarNavBar();
            }
        }

        void ReceiveListFailed(string message)
        {
            Debug.LogWarning("CarDealerUI sends: " + message);
        }

        /// <summary>
        /// Puts the selected offer's car on the hideout preview. It reads
        /// CurrentlySelectedCarIndex, so callers must set that index first.
        /// </summary>
        void ChangeCarModel(int oldIndex, int newIndex)
        {
            hideoutCar.ActiveConfig = DisplayedCarOffers[CurrentlySelectedCarIndex].Car;
        }

        /// <summary>
        /// Compares only the soft cost of upgrades of the car the player sits in. For example, a
        /// balance of 300 with upgrade costs 500 and 300 returns true.
        /// </summary>
        public bool CanAffordNewUpgrade()
        {
            CarConfig car = DisplayedCarOffers[indexOfCarIAmIn].Car;

            return (car.AvailableUpgrades.Values.Count(x => x.Cost.SoftCurrency <= UserAccount.Currency.SoftCurrency) > 0);
        }

        /// <summary>
        /// Zone state of the last drawn car, cached here for the buy methods.
        /// </summary>
        bool _isZoneUnlocked = true;
        bool _isZoneDominated = false;
        bool _isZoneUnlockedByDefault = false;
        /// <summary>
        /// Redraws the whole panel for the selected car. A currency is unlocked only when
        /// domination is met or not required, race progress in the weight class zone reaches that
        /// currency's unlock race number, the zone is unlocked or unlocked by default, and no
        /// earlier car is still unbought.
        /// </summary>
        private void ShowInfoOfSelectedCar()
        {
            // With an empty list only the name changes, and all other widgets keep their previous
            // state.
            if (DisplayedCarOffers.Count <= 0)
            {
                TxtCarName.text = "No cars in List";
                return;
            }

            // Define buttons to initialize the info area
            CurrentCarHardUnlocked = false;
            CurrentCarSoftUnlocked = false;

            CarConfig currentCarToShow = DisplayedCarOffers[CurrentlySelectedCarIndex].Car;
            TxtCarName.text = LocalizationService.GetLocalizedText(currentCarToShow.CarId);

            // Show base buying price
            int baseHardCost = currentCarToShow.Costs.HardCurrency;

            // Current race progress in Zone
            CarBaseValues carBalacing = BalanceDataProvider.CarBaseValues[currentCarToShow.CarId];

            // Race progress comes from the zone keyed by the weight class name. Domination comes
            // from the zone id in the unlock data.
            int currentRaceProgress = (int)UserAccount.Zones[carBalacing.WeightClass.ToString()].MainLocationProgress;

            // Check if weightclass is unlocked
            // and locked by default
            _isZoneUnlocked = true;
            _isZoneDominated = false;
            // A non-null earlier unbought car blocks both currencies. The name is stored on
            // UI_CarDealer for its popup.
            UI_CarDealer.prevCarName = UserAccount.UnlockedCars.GetPreviousUnboughtCar(carBalacing);
            prevCarsAreBought = (UI_CarDealer.prevCarName == null);

            _isZoneUnlockedByDefault = UserAccount.Zones[carBalacing.WeightClass.ToString()].BalanceData.IsUnlockedByDefault;
            // For the tutorial car the zone counts as unlocked and not dominated.
            if(UserAccount.CurrentCarId != "TutorialCar")
            {
                _isZoneUnlocked = UserAccount.Zones[carBalacing.WeightClass.ToString()].IsUnlocked;
                _isZoneDominated = UserAccount.Zones[carBalacing.UnlockData.ZoneId].UnderPlayerControl;
            }

            // Check if current is dominated if needed
            // Check  if race number matches
            // Check if unlocked
            if( (carBalacing.UnlockData.DominationRequired && _isZoneDominated)
                ||
                 !carBalacing.UnlockData.DominationRequired)
            {
                // For example, with an unlock race number of 3, progress 3 unlocks the car and
                // progress 2 keeps it locked.
                if (carBalacing.UnlockData.SoftCurrencyUnlockRaceNumber <= currentRaceProgress)
                {                    
                    if (_isZoneUnlocked || _isZoneUnlockedByDefault)
                    {
                        if(prevCarsAreBought)
                            CurrentCarSoftUnlocked = true;
                    }
                }
                if (carBalacing.UnlockData.HardCurrencyUnlockRaceNumber <= currentRaceProgress)
                {
                    if (_isZoneUnlocked || _isZoneUnlockedByDefault)
                    {
                        if(prevCarsAreBought)
                            CurrentCarHardUnlocked = true;
                    }
                }
            }




            // Initialize buttons
            TxtCostSoft.text = currentCarToShow.Costs.SoftCurrency.ToString();
            TxtCostHard.text = baseHardCost.ToString();

            // show lock image if needed
            SoftCurrencyLockImage.SetActive(!CurrentCarSoftUnlocked);
            HardCurrencyLockImage.SetActive(!CurrentCarHardUnlocked);

            // A locked price always uses the cannot-afford color, whatever the balance.
            if (CurrentCarSoftUnlocked)
            {
                TxtCostSoft.color = (CanAffordCarWithSoftCurrency ? CanAffordPriceColor : CantAffordPriceColor);
                if (CanAffordCarWithSoftCurrency)
                {
                    SoftCurrencyPurchaseButton.Highlight(true);
                }
                else
                {
                    SoftCurrencyPurchaseButton.Unhighlight();
                }
            }
            else
            {
                TxtCostSoft.color = CantAffordPriceColor;
                SoftCurrencyPurchaseButton.Unhighlight();
            }
            if (CurrentCarHardUnlocked)
            {
                TxtCostHard.color = (CanAffordCarWithHardCurrency ? CanAffordPriceColor : CantAffordPriceColor);
                if (CanAffordCarWithHardCurrency)
                {
                    HardCurrencyPurchaseButton.Highlight(true);
                }
                else
                {
                    HardCurrencyPurchaseButton.Unhighlight();
                }
            }
            else
            {
                TxtCostHard.color = CantAffordPriceColor;
                HardCurrencyPurchaseButton.Unhighlight();
            }





            // Change navigation button visibility
            for (int i = 0; i < PurchasableCarUIs.Length; i++)
            {
                // Inactive slots keep their selected state. Equipped is set on every slot, and
                // only once the player's car has been found.
                if (PurchasableCarUIs[i].gameObject.activeInHierarchy)
                {
                    PurchasableCarUIs[i].SetSelected(i == CurrentlySelectedCarIndex);
                }
                PurchasableCarUIs[i].SetEquipped(i == indexOfCarIAmIn && FoundCarPlayerIsIn);
            }



            // Change manufacturer icon
            ManufacturerImage.SetInstant(currentCarToShow.ManufacturerId);

            // Change UI animation
            UI_CarDealer.MainAnimator.SetBool("BuyCar", !DisplayedCarOffers[CurrentlySelectedCarIndex].Locked);

            // Set Buy/Get In / Up-grade buttons active
            if (DisplayedCarOffers[CurrentlySelectedCarIndex].Purchased)
            {
                InfoPanelTitle.text = LocalizationService.GetLocalizedText("UI_BTN_OWNED");
                HardCurrencyPurchaseButton.gameObject.SetActive(false);
                SoftCurrencyPurchaseButton.gameObject.SetActive(false);
                // The car the player sits in shows Upgrade and Done and turns the hard purchase
                // button back on. Any other owned car shows Get In and reuses the soft price text
                // as its label.
                if (CurrentlySelectedCarIndex == indexOfCarIAmIn)
                {
                    HardCurrencyPurchaseButton.gameObject.SetActive(true);
                    UpgradeButton.gameObject.SetActive(true);
                    DoneButton.gameObject.SetActive(true);
                    GetInButton.gameObject.SetActive(false);

                    bool newUpgradeAvailable = CanAffordNewUpgrade();
                    if (newUpgradeAvailable)
                    {
                        UpgradeButton.Highlight(newUpgradeAvailable);
                    }
                    else
                    {
                        UpgradeButton.Unhighlight();
                    }
                    UpgradeHighlightStar.SetActive(newUpgradeAvailable);
                }
                else
                {
                    HardCurrencyPurchaseButton.gameObject.SetActive(false);
                    TxtCostSoft.text = LocalizationService.GetLocalizedText("UI_GARAGE_GETIN");

                    UpgradeButton.gameObject.SetActive(false);
                    DoneButton.gameObject.SetActive(false);
                    GetInButton.gameObject.SetActive(true);

                    GetInButton.Highlight(true);
                }
            }
            else
            {
                HardCurrencyPurchaseButton.gameObject.SetActive(true);
                SoftCurrencyPurchaseButton.gameObject.SetActive(true);
                InfoPanelTitle.text = LocalizationService.GetLocalizedText("UI_CarDealer_BuyCar");

                UpgradeButton.gameObject.SetActive(false);
                DoneButton.gameObject.SetActive(false);
                GetInButton.gameObject.SetActive(false);
            }

            //Block dealer in tutorial
            if (UserAccount.CurrentCarId == "TutorialCar" || UserAccount.CurrentCarId == null)
            {
                UI_Topbar topBar = UI_Topbar.current;
                if (topBar != null)
                {
                    topBar.DisableTopBar();
                }
                HardCurrencyPurchaseButton.interactable = false;
                HardCurrencyPurchaseButtonAnimator.SetTrigger("Disabled");
                TxtCostHard.color = CanAffordPriceColor;
                SoftCurrencyPurchaseButton.Highlight(true);
                HighlightArrow.alpha = 1f;
            }
        }

        /// <summary>
        /// Choosing the index already selected does nothing, so a forced redraw must call
        /// ShowInfoOfSelectedCar directly. Indices are clamped; for example, 9 with 4 offers
        /// becomes 3. The method expects a non-empty list.
        /// </summary>
        public void SelectCar(int carIndex)
        {
            if (CurrentlySelectedCarIndex == carIndex)
                return;

            int oldIndex = CurrentlySelectedCarIndex;

            CurrentlySelectedCarIndex = Mathf.Clamp(carIndex, 0, DisplayedCarOffers.Count - 1);
            ShowInfoOfSelectedCar();

            // Update Selectethje Car
            ChangeCarModel(oldIndex, CurrentlySelectedCarIndex);

            CarConfig currentCarToShow = DisplayedCarOffers[CurrentlySelectedCarIndex].Car;
            ManufacturerImage.SetInstant(currentCarToShow.ManufacturerId);
        }

        /// <summary>
        /// Selects the first displayed offer with this id, and setting i to Count ends the loop. An
        /// unknown id leaves the selection unchanged.
        /// </summary>
        public void SelectCar(string carId)
        {
            for (int i = 0; i < DisplayedCarOffers.Count; i++)
            {
                if (carId == DisplayedCarOffers[i].Car.CarId)
                {
                    SelectCar(i);
                    i = DisplayedCarOffers.Count;
                }
            }
        }

        /// <summary>
        /// Checks run in order: earlier car unbought, domination, zone unlock, hard unlock, then
        /// funds. The first check that fails plays the invalid sound and opens its popup. Here
        /// domination is tested before zone unlock, while BuyCarWithSoftCurrency tests them the
        /// other way round.
        /// </summary>
        public void BuyCarWithHardCurrency()
        {
            string carId = DisplayedCarOffers[CurrentlySelectedCarIndex].Car.CarId;

            if (prevCarsAreBought == false)
            {
                AudioController.Play(AudioItems.UI_Invalid);
                UI_CarDealer.ShowPrevCarPopup(carId, false);
                return;
            }

            if (_isZoneDominated == true || UI_CarDealer.BalanceData.CarBaseValues[carId].UnlockData.DominationRequired == false)
            {
                if (_isZoneUnlocked)
                {
                    if (CurrentCarHardUnlocked)
                    {
                        if (CanAffordCarWithHardCurrency)
                        {
                            AudioController.Play(AudioItems.UI_Spend_Gold);
                            UI_CarDealer.BuyCarWithConfirmPopup(DisplayedCarOffers[CurrentlySelectedCarIndex].Car.CarId, CurrencyId.HardCurrency);
                        }
                        else
                        {
                            AudioController.Play(AudioItems.UI_Invalid);
                            UI_CarDealer.ShowMissingFundPopup(CurrencyId.HardCurrency, false);
                        }
                    }
                    else
                    {
                        AudioController.Play(AudioItems.UI_Invalid);
                        UI_CarDealer.ShowHardLockedPopup(carId, false);
                    }
                }
                else
                {
                    AudioController.Play(AudioItems.UI_Invalid);
                    UI_CarDealer.ShowCarNotUnlockedForDominationPopupPopup(UI_CarDealer.BalanceData.CarBaseValues[carId].UnlockData.ZoneId, false, false);
                }
            }
            else
            {
                AudioController.Play(AudioItems.UI_Invalid);
                UI_CarDealer.ShowCarNotUnlockedForZonePopup(carId, false);
            }
        }

        /// <summary>
        /// Moves the equipped marker to the selected slot and redraws the panel. UI_CarDealer is
        /// asked to switch cars only when the id differs from the account's current car. Pressing
        /// on the car already sat in does nothing.
        /// </summary>
        public void PressGetIn()
        {
            if (indexOfCarIAmIn != CurrentlySelectedCarIndex)
            {
                // Change navigation button visibility
                PurchasableCarUIs[indexOfCarIAmIn].SetEquipped(false);
                PurchasableCarUIs[CurrentlySelectedCarIndex].SetEquipped(true);
                indexOfCarIAmIn = CurrentlySelectedCarIndex;

                ShowInfoOfSelectedCar();
                string changeCarIdTo =  DisplayedCarOffers[indexOfCarIAmIn].Car.CarId;
                if (changeCarIdTo != UserAccount.CurrentCarId)
                {
                    UI_CarDealer.SelectCar(changeCarIdTo, DisplayedCarOffers[indexOfCarIAmIn].Car.WeightClass);
                }
            }
        }

        /// <summary>
        /// Returns to the previous game state through the messenger.
        /// </summary>
        public void PressDone()
        {
            AudioController.Play(AudioItems.UI_Back);
            MessengerHub.Publish(new GotoLastGSMState(this));
        }

        public void PressUpgrade()
        {
            // Switches the hideout state to Upgrade.
            MessengerHub.Publish(new GotoGSMState<Crashers.GameStates.Menu.HideoutStateId>(this, Crashers.GameStates.Menu.HideoutStateId.Upgrade));
        }

        /// <summary>
        /// Same check chain as the hard currency path, with zone unlock tested first. The car with
        /// id "Hawk" is bought directly, and every other car goes through the confirm popup.
        /// </summary>
        public void BuyCarWithSoftCurrency()
        {
            string carId = DisplayedCarOffers[CurrentlySelectedCarIndex].Car.CarId;

            // Check if locked cars before this is bought
            if (prevCarsAreBought == false)
            {
                AudioController.Play(AudioItems.UI_Invalid);
                UI_CarDealer.ShowPrevCarPopup(carId, false);
                return;
            }


            if (_isZoneUnlocked)
            {
                if (_isZoneDominated == true || UI_CarDealer.BalanceData.CarBaseValues[carId].UnlockData.DominationRequired == false)
                {
                    if (CurrentCarSoftUnlocked)
                    {
                        if (CanAffordCarWithSoftCurrency)
                        {
                            AudioController.Play(AudioItems.UI_Spend_Credits);
                            if (carId == "Hawk")
                            {
                                UI_CarDealer.BuyCar(carId, CurrencyId.SoftCurrency, true);
                            }
                            else
                            {
                                UI_CarDealer.BuyCarWithConfirmPopup(carId, CurrencyId.SoftCurrency);
                            }
                        }
                        else
                        {
                            AudioController.Play(AudioItems.UI_Invalid);
                            UI_CarDealer.ShowMissingFundPopup(CurrencyId.SoftCurrency, false);
                        }

                    }
                    else
                    {
                        AudioController.Play(AudioItems.UI_Invalid);
                        UI_CarDealer.ShowSoftLockedPopup(carId, false);
                    }
                }
                else
                {
                    AudioController.Play(AudioItems.UI_Invalid);
                    UI_CarDealer.ShowCarNotUnlockedForDominationPopupPopup(UI_CarDealer.BalanceData.CarBaseValues[carId].UnlockData.ZoneId, false, true);
                }
            }
            else
            {
                AudioController.Play(AudioItems.UI_Invalid);
                UI_CarDealer.ShowCarNotUnlockedForZonePopup(carId, false);
            }
        }

        /// <summary>
        /// Handles a preselection from UI_CarDealer by moving the drag panel to the page whose
        /// number equals the enum value.
        /// </summary>
        void SelectWeightclass(WeightClass weightclass)
        {
            WeightClassDragPanel.SetCurrentPage((int)weightclass, true);
        }

        /// <summary>
        /// Clearing loadedInitialCar makes the next rebuild jump to the car the player sits in. The
        /// class is saved on the account, and Start reads it back.
        /// </summary>
        void UpdateWeightclass(WeightClass weightclass)
        {
            loadedInitialCar = false;
            UserAccount.SelectedCarDealerWeightclass = weightclass;
            UpdateCarNavBar();


            TxtWeightClassName.text = LocalizationService.GetLocalizedText(UserAccount.SelectedCarDealerWeightclass.ToString());
        }

        /// <summary>
        /// Gates the rebuild in ReceiveList.
        /// </summary>
        bool weightClassSelected = true;

        /// <summary>
        /// False until the first non-empty rebuild after a weight class change.
        /// </summary>
        private bool loadedInitialCar = false;

        void GetDisplayedCarOffers(WeightClass weightClass)
        {
            // Appends rather than replaces, and keeps CarOffers order within each class.
            List<UI_CarDealer.CarOffer> cars = CarOffers.FindAll(x => x.Car.WeightClass == weightClass);
            DisplayedCarOffers.AddRange(cars);
        }

        private bool prevCarsAreBought;
        /// <summary>
        /// Lists all four classes in the fixed order Light, Middle, Cruiser, Heavy, so every page
        /// shares one list and the weight class only changes which entry is selected. Offers of any
        /// other class are not shown.
        /// </summary>
        void UpdateCarNavBar()
        {
            DisplayedCarOffers.Clear();
            GetDisplayedCarOffers(WeightClass.Light);
            GetDisplayedCarOffers(WeightClass.Middle);
            GetDisplayedCarOffers(WeightClass.Cruiser);
            GetDisplayedCarOffers(WeightClass.Heavy);

            FindCarPlayerIsIn();

            UI_CarDealer.MainAnimator.SetBool("CarStats", DisplayedCarOffers.Count > 0);



            // Resets an index left beyond a shorter list; for example, index 5 with 3 offers
            // becomes 0.
            if (CurrentlySelectedCarIndex > DisplayedCarOffers.Count - 1)
            {
                CurrentlySelectedCarIndex = 0;
            }

            UpdateNavBar();

            // With no offers, the slots are hidden and CarStats is off, while the info panel keeps
            // its last state.
            if (DisplayedCarOffers.Count == 0) return;

            if (!loadedInitialCar) // Select the current car, but don't update the Equipped Garage info
            {
                loadedInitialCar = true;
                // Set directly instead of through SelectCar, so the same-index early return cannot
                // skip setting the preview model.
                CurrentlySelectedCarIndex = indexOfCarIAmIn;
                ChangeCarModel(CurrentlySelectedCarIndex, CurrentlySelectedCarIndex);
            }

            ShowInfoOfSelectedCar();
        }

        public void BackButtonPressed()
        {
            // Hands leaving the dealer back to UI_CarDealer.
            UI_CarDealer.BackToHideOut();
        }
    }
}
