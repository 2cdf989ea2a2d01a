/*
 * Runs the car-health popup. It shows current, full and overdrive health, a regeneration countdown
 * and the price of each way to restore health, then sends the chosen purchase to the server. Init
 * wires the health bar's animation-finished event and fills buttons, texts, icon, bar, timer and
 * the confirm and not-enough-currency sub-popups; Update then refreshes the countdown and bar
 * every frame. Standard repair, overdrive, material instant repair and rewarded adverts each
 * record HPBeforeBuy, set Locked and publish a message through GameSparksUtil. On success the bar
 * animates from HPBeforeBuy to the new value, and Locked stays set until that animation ends or
 * the request fails.
 */
#define FEEDBACK_LOG_ENABLED

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Crashers;
using Foundation;
using Happy.AudioToolkit;
using Happy.Feedback_;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;


namespace Crashers
{
    public class UIPopoup_CarHealth : UIPopupBase
    {
        #region Fields

        /// <summary>
        /// Pure red (alpha defaults to 1). It is applied to the standard-repair price text when
        /// hard currency is short.
        /// </summary>
        private Color COLOR_NOTENOUGH_CURRENCY = new Color(1, 0, 0);

        [SerializeField]
        private HappyButton CloseButton;

        [SerializeField]
        private Animator ConfirmPopupAnimator;

        [SerializeField]
        private HappyText ConfirmPopupText;

        /// <summary>
        /// Index 0 is the confirm button, rebound for each purchase; indices 1 and 2 only hide the
        /// confirm popup. SetupPopups and the buy methods index up to 2, so the list needs at least
        /// three entries.
        /// </summary>
        [SerializeField]
        private List<HappyButton> ConfirmPurchasePopupButtons;

        [SerializeField]
        private Animator NotEnoughCurrencyPopupAnimator;

        /// <summary>
        /// Index 0 sends the player to the gold shop; indices 1 and 2 only hide the panel. At least
        /// three entries are required.
        /// </summary>
        [SerializeField]
        private List<HappyButton> NotEnoughCurrencyPopupButtons;

        [SerializeField]
        private Animator NoAdAvailableAnimator;

        public Animator HealthAnimator;
        public UIHealthBarHandler HealthBarHandler;
        public HappyText TxtHealth;
        public HappyText HPRegenTimer;
        public HappySpriteSelector MaterialSelector;

        public Animator InstantRepairBtnAnimator;
        public HappyButton BtnInstantRepair;
        public HappyText TxtBtnInstantLabel;

        public HappyText TxtHPOverdriveValue;
        public Animator OverdriveButtonAnimator;
        public HappyButton BtnHPOverdrive;
        public HappyText TxtBtnHPOverdriveLabel;

        [SerializeField]
        private HappyText FullHealthValueText;

        [SerializeField]
        private HappyButton StandardRepairButton;

        [SerializeField]
        private HappyText StandardRepairButtonText;

        public GameObject LoadingIndicator;

        /// <summary>
        /// Backing field for Locked. It is true while a purchase or advert request is running and
        /// until the resulting bar fill animation finishes.
        /// </summary>
        private bool _Locked = false;
        /// <summary>
        /// Updated health captured just before a request is sent. The success handlers use it as
        /// the start value of the bar fill animation.
        /// </summary>
        private float HPBeforeBuy;
        #endregion Fields

        #region Events

        /// <summary>
        /// Both events start with an empty handler, so invoking them when nobody has subscribed
        /// does not throw.
        /// </summary>
        [FractionEvent]
        public event Action OnOverchargePurchaseSuccess = () => { };

        [FractionEvent]
        public event Action OnStandardRepairPurchaseSuccess = () => { };

        #endregion Events

        #region Properties

        /// <summary>
        /// All lock changes go through this setter, so the close button's state always follows the
        /// lock.
        /// </summary>
        bool Locked
        {
            get
            {
                return _Locked;
            }

            set
            {
                _Locked = value;
                CloseButton.SetButtonState(!_Locked); // button gets disabled by UIPopup if PopupInfo.LockUI is true, therefore we have to undo this to ensure that the button is active after theunlock
            }
        }

        /// <summary>
        /// Looks up balance data keyed by the string form of the current car's weight class.
        /// </summary>
        public WeightclassBalanceData CurrentWeightClassData
        {
            get
            {
                return BalanceDataProvider.WeightclassBalanceData[UserAccount.CurrentCar.WeightClass.ToString()];
            }
        }

        /// <summary>
        /// Picks the material cost entry for the last unlocked zone in the enumeration order of
        /// UserAccount.Zones. For zones [unlocked, unlocked, locked] the loop ends with index 1;
        /// with none unlocked it stays 0. This is the same loop as HighestUnlockedZoneIndex.
        /// </summary>
        PlayerHealthBalanceData.MaterialHealthRepairInfo CurrentRepairMaterialCost
        {
            get
            {
                int highestZone = 0;
                int count = 0;
                foreach (KeyValuePair<string, ZoneInfo> keyvalue in UserAccount.Zones)
                {
                    if (keyvalue.Value.IsUnlocked)
                    {
                        highestZone = count;
                    }
                    count++;
                }

                return BalanceDataProvider.PlayerHealthBalanceData.HealthMaterialCost[highestZone];
            }
        }

        /// <summary>
        /// Uses UpdatedCurrentHealth, whereas CanBuyStandardRepair and CanBuyOverdrive compare
        /// CurrentHealth.
        /// </summary>
        private bool CanBuyInstantRepair
        {
            get
            {
                return UserAccount.PlayerHealth.UpdatedCurrentHealth < UserAccount.PlayerHealth.FullHealth;
            }
        }

        /// <summary>
        /// Rounds the material count up, so a partial chunk of missing health still costs a whole
        /// unit. Each unit restores Value * 100 health. With Value 0.5 (50 HP per unit), 120
        /// missing gives 2.4 with remainder 20, so 3 units; 100 missing gives exactly 2; 0 missing
        /// gives 0.
        /// </summary>
        public int MaterialCosts
        {
            get
            {
                float exactCosts = MissingHealthTillFull / (SingleMaterialRepairAmount * 100);
                float exactness = MissingHealthTillFull % (SingleMaterialRepairAmount * 100);

                if (exactness != 0)
                {
                    return ((int)Math.Floor(exactCosts) + 1);
                }
                else
                {
                    return (int)exactCosts;
                }
            }
        }

        public string RepairMaterialImgId
        {
            get
            {
                return CurrentRepairMaterialCost.ImgId;
            }
        }

        public string RepairMaterialId
        {
            get
            {
                return CurrentRepairMaterialCost.Id;
            }
        }

        public float SingleMaterialRepairAmount
        {
            get
            {
                return CurrentRepairMaterialCost.Value;
            }
        }

        /// <summary>
        /// Indexes Materials directly. BuyInstantRepair therefore checks ContainsKey before reading
        /// this.
        /// </summary>
        private bool HasEnoughMaterials
        {
            get
            {
                return UserAccount.Materials[RepairMaterialId].Amount >= MaterialCosts;
            }
        }

        private bool HasEnoughCurrencyForStandardRepair
        {
            get
            {
                return UserAccount.Currency.HardCurrency >= CurrentStandardRepairCost;
            }
        }

        private bool HasEnoughCurrencyForOvercharge
        {
            get
            {
                return UserAccount.Currency.HardCurrency >= CurrentOverchargeCost;
            }
        }

        private bool CanBuyStandardRepair
        {
            get
            {
                return UserAccount.PlayerHealth.CurrentHealth < UserAccount.PlayerHealth.FullHealth;
            }
        }

        private bool CanBuyOverdrive
        {
            get
            {
                return UserAccount.PlayerHealth.CurrentHealth < UserAccount.PlayerHealth.OverdriveHealth;
            }
        }

        /// <summary>
        /// The advert is offered only when the full reward still fits under full health. With full
        /// health 100 and a reward of 30, updated health must be 70 or less.
        /// </summary>
        private bool CanTryToWatchAdvert
        {
            get
            {
                return CurrentPlayerUpdatedHealth <= BalanceDataProvider.PlayerHealthBalanceData.FullHealth - BalanceDataProvider.PlayerHealthBalanceData.AdvertReward;
            }
        }

        /// <summary>
        /// Returns the position of the last unlocked zone in UserAccount.Zones enumeration order,
        /// or 0 if none is unlocked. Both cost tables below are indexed by it.
        /// </summary>
        private int HighestUnlockedZoneIndex
        {
            get
            {
                int highestZone = 0;
                int count = 0;
                foreach (KeyValuePair<string, ZoneInfo> keyvalue in UserAccount.Zones)
                {
                    if (keyvalue.Value.IsUnlocked)
                    {
                        highestZone = count;
                    }
                    count++;
                }

                return highestZone;
            }
        }

        /// <summary>
        /// The OverchargeCosts table needs an entry at every index HighestUnlockedZoneIndex can
        /// return.
        /// </summary>
        private int CurrentOverchargeCost
        {
            get
            {
                return BalanceDataProvider.PlayerHealthBalanceData.OverchargeCosts[HighestUnlockedZoneIndex].HardCurrency;
            }
        }

        /// <summary>
        /// StandardRepairCosts is indexed the same way as the overcharge table, one entry per zone
        /// position.
        /// </summary>
        private int CurrentStandardRepairCost
        {
            get
            {
                return BalanceDataProvider.PlayerHealthBalanceData.StandardRepairCosts[HighestUnlockedZoneIndex].HardCurrency;
            }
        }

        public float CurrentPlayerHealth
        {
            get
            {
                return UserAccount.PlayerHealth.CurrentHealth;
            }
        }

        public float CurrentPlayerUpdatedHealth
        {
            get
            {
                return UserAccount.PlayerHealth.UpdatedCurrentHealth;
            }
        }

        public float CurrentPlayerFullHealth
        {
            get
            {
                return UserAccount.PlayerHealth.FullHealth;
            }
        }

        public float CurrentPlayerOverdriveHealth
        {
            get
            {
                return UserAccount.PlayerHealth.OverdriveHealth;
            }
        }

        /// <summary>
        /// Health above full, for example after an overdrive, also clamps to 0 here, so costs and
        /// timers never go negative from this value.
        /// </summary>
        public float MissingHealthTillFull
        {
            get
            {
                float missingHealth = UserAccount.PlayerHealth.FullHealth - CurrentPlayerHealth;
                // we might got sligthly less than zero due to floating point precision errors
                if (missingHealth < 0)
                {
                    missingHealth = 0;
                }
                return missingHealth;
            }
        }

        public float HealthRegenTime
        {
            get
            {
                return BalanceDataProvider.PlayerHealthBalanceData.HealthRegenDuration;
            }
        }

        /// <summary>
        /// Computed as the current Unix time minus PlayerHealthData.LastUpdateTime. The result
        /// grows the longer it has been since health was last updated.
        /// </summary>
        public long SecondsUntilNextHP
        {
            get
            {
                long currentTimestamp = TimeProvider.UnixTimeUTC;
                long secondsUntilNextHP = currentTimestamp - UserAccount.PlayerHealthData.LastUpdateTime;
                return secondsUntilNextHP;
            }
        }

        /// <summary>
        /// Multiplies missing health by the per-point regen duration, floors it, then subtracts
        /// SecondsUntilNextHP. With 3 HP missing, a duration of 60 and 40 from SecondsUntilNextHP,
        /// the result is 180 - 40 = 140.
        /// </summary>
        public long TimeUntilFullHealth
        {
            get
            {
                return (long)Math.Floor(MissingHealthTillFull * HealthRegenTime) - SecondsUntilNextHP;
            }
        }

        /// <summary>
        /// True only in the window after the car-health intro has started and before it is marked
        /// done. In that window the buy methods skip the currency check and the confirmation step.
        /// </summary>
        private bool IsInTutorialMode
        {
            get
            {
                if (!UnlockSystem.IsUnlocked(UnlockId.CarHealthIntroStarted) ||
                    UnlockSystem.IsUnlocked(UnlockId.CarHealthIntroDone))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion Properties

        #region Injections

        [Inject] private FyberHandler Fyber;
        [Inject] private ILocalizationService LocalizationService;
        [Inject] private ILocaTagStorage LocaTagStorage;
        [Inject] private UserAccount UserAccount;
        [Inject] private ITimeProvider LocalTimeProvider;
        [Inject] private IBalanceDataProvider BalanceDataProvider;
        [Inject] private GameSparksUtil GameSparksUtil;
        [Inject] private IPopupSystem PopupSystem;
        [Inject] private IAudioController AudioController;
        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem;

        #endregion Injections

        #region Methods

        /// <summary>
        /// Unhooks from the health bar so its animation event no longer calls into a destroyed
        /// popup.
        /// </summary>
        void OnDestroy()
        {
            DisconnectEvents();
        }

        #region Public

        /// <summary>
        /// Until the intro is done, writes current costs, health values and the advert reward into
        /// loca tags. This runs before base.Show so localized texts that use these tags see current
        /// numbers.
        /// </summary>
        public override void Show()
        {
            Feedback.Log("UIPopoup_CarHealth", "Showing car health popup!");

            if (!UnlockSystem.IsUnlocked(UnlockId.CarHealthIntroDone))
            {
                LocaTagStorage.SetLocaTag("STANDARD_REPAIR_COST", CurrentStandardRepairCost.ToString());
                LocaTagStorage.SetLocaTag("HEALTH_STANDARD_VALUE", CurrentPlayerFullHealth.ToString());
                LocaTagStorage.SetLocaTag("OVERCHARGE_REPAIR_COST", CurrentOverchargeCost.ToString());
                LocaTagStorage.SetLocaTag("OVERCHARGE_VALUE", CurrentPlayerOverdriveHealth.ToString());
                LocaTagStorage.SetLocaTag("ADVERT_REWARD", BalanceDataProvider.PlayerHealthBalanceData.AdvertReward.ToString());
            }

            base.Show();
        }

        /// <summary>
        /// Every view is filled before base.Init runs. UnlockPopup is connected first, so a later
        /// bar animation can release the lock.
        /// </summary>
        public override void Init(PopupInfo popupInfo)
        {
            ConnectEvents();
            SetupButtons();
            SetupTexts();
            SetupImages();
            SetupHealthBar();
            SetupRegenTimer();
            SetupPopups();

            base.Init(popupInfo);
        }

        private void ConnectEvents()
        {
            HealthBarHandler.OnAnimationFinished += UnlockPopup;
        }

        private void DisconnectEvents()
        {
            HealthBarHandler.OnAnimationFinished -= UnlockPopup;
        }

        /// <summary>
        /// Success handlers leave Locked set. This callback, fired when the bar fill animation
        /// ends, is what releases it.
        /// </summary>
        private void UnlockPopup()
        {
            Locked = false;
        }

        /// <summary>
        /// Runs every frame. While health is still regenerating, it shows the countdown and
        /// recomputes whether the advert button is usable. At full health the timer reads
        /// "00:00:00". The bar follows updated health in both cases.
        /// </summary>
        void Update()
        {
            long secondsUntilFullHealth = UserAccount.PlayerHealth.SecondsUntilFullHealthReached;
            if (secondsUntilFullHealth > 0)
            {
                string CurrentPlayerHealthTimestamp = ConvertLongToTimeStamp(secondsUntilFullHealth);
                HPRegenTimer.text = CurrentPlayerHealthTimestamp;

                BtnHPOverdrive.interactable = CanTryToWatchAdvert;
            }
            else
            {
                HPRegenTimer.text = "00:00:00";
            }

            HealthBarHandler.UpdateHealthBar(CurrentPlayerUpdatedHealth);
        }

        /// <summary>
        /// Re-runs only the parts that depend on changing values. Images, the bar setup and popup
        /// listeners are not redone here; SetupPopups adds listeners, so calling it again would
        /// stack duplicate handlers.
        /// </summary>
        public void UpdateUIElements()
        {
            SetupButtons();
            SetupTexts();
            SetupRegenTimer();
        }

        /// <summary>
        /// Ignored while Locked, so an in-flight purchase or advert cannot be abandoned by closing
        /// the popup.
        /// </summary>
        public override void Close()
        {
            if (!Locked)
            {
                base.Close();
            }
        }

        /// <summary>
        /// Hides the no-ad panel that Co_ShowVideo opens when no advert is available.
        /// </summary>
        public void CloseNoAdsAvailable()
        {
            NoAdAvailableAnimator.SetBool("In", false);
        }

        #endregion Public

        #region Setup

        /// <summary>
        /// Button states are derived from the current balance data. The instant repair button's
        /// highlight follows hard currency for the standard repair, not the material stock. The
        /// close button is highlighted once updated health reaches full.
        /// </summary>
        public void SetupButtons()
        {
            StandardRepairButtonText.text = CurrentStandardRepairCost.ToString();
            StandardRepairButton.interactable = CanBuyStandardRepair;
            BtnHPOverdrive.interactable = CanTryToWatchAdvert;

            if (!HasEnoughCurrencyForStandardRepair)
            {
                StandardRepairButtonText.color = COLOR_NOTENOUGH_CURRENCY;
                BtnInstantRepair.Unhighlight();
            }
            else
            {
                BtnInstantRepair.Highlight(true);
            }

            if (CurrentPlayerUpdatedHealth >= CurrentPlayerFullHealth)
            {
                CloseButton.Highlight(true);
            }
        }

        /// <summary>
        /// The overdrive value label shows the advert reward amount.
        /// </summary>
        private void SetupTexts()
        {
            int miscalculatedUnusedHealthPart = UserAccount.PlayerHealth.OverdriveHealth - UserAccount.PlayerHealth.FullHealth;
            TxtHPOverdriveValue.text = BalanceDataProvider.PlayerHealthBalanceData.AdvertReward.ToString();
        }

        private void SetupImages()
        {
            MaterialSelector.IconId = RepairMaterialImgId;
        }

        private void SetupHealthBar()
        {
            // Passes updated health, full health, the shared low-health threshold and overdrive
            // health. Update and StartFillAnimation then move the bar within these bounds.
            HealthBarHandler.Setup(CurrentPlayerUpdatedHealth, CurrentPlayerFullHealth, PlayerHealth.LOW_HEALTH_THRESHOLD, CurrentPlayerOverdriveHealth);
        }

        /// <summary>
        /// Shows TimeUntilFullHealth formatted by ConvertLongToTimeStamp.
        /// </summary>
        public void SetupRegenTimer()
        {
            string MissingHealthTimestamp = ConvertLongToTimeStamp(TimeUntilFullHealth);
            HPRegenTimer.text = MissingHealthTimestamp;
        }

        /// <summary>
        /// Converts the number with TimeProvider.UnixToDateTime, then formats only the Hour, Minute
        /// and Second of the result. Each part is padded to two digits, e.g. 1:2:5 becomes
        /// "01:02:05".
        /// </summary>
        public string ConvertLongToTimeStamp(long longTime)
        {
            DateTime DateTimeStamp = TimeProvider.UnixToDateTime(longTime);
            string TimeStamp = DateTimeStamp.Hour.ToString("00") + ":" + DateTimeStamp.Minute.ToString("00") + ":" + DateTimeStamp.Second.ToString("00");
            return TimeStamp;
        }

        /// <summary>
        /// Registers the fixed handlers on the sub-popup buttons. Confirm button 0 is left out here
        /// because each buy method rebinds it.
        /// </summary>
        public void SetupPopups()
        {
            ConfirmPurchasePopupButtons[1].onClick.AddListener(() =>
            {
                ConfirmPopupAnimator.SetBool("In", false);
            });

            ConfirmPurchasePopupButtons[2].onClick.AddListener(() =>
            {
                ConfirmPopupAnimator.SetBool("In", false);
            });


            // Sets the shop category before closing and publishing HealthPopupClosedMessage, so
            // whoever reacts to the message already sees the gold category.
            NotEnoughCurrencyPopupButtons[0].onClick.AddListener(() =>
            {
                NotEnoughCurrencyPopupAnimator.SetBool("In", false);
                UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;
                Close();
                MessengerHub.Publish(new HealthPopupClosedMessage(this));
            });

            NotEnoughCurrencyPopupButtons[1].onClick.AddListener(() =>
            {
                NotEnoughCurrencyPopupAnimator.SetBool("In", false);
            });

            NotEnoughCurrencyPopupButtons[2].onClick.AddListener(() =>
            {
                NotEnoughCurrencyPopupAnimator.SetBool("In", false);
            });
        }

        #endregion Setup

        /// <summary>
        /// Standard repair flow. While unlocked, the player must have enough hard currency unless
        /// the tutorial is running. The purchase either goes out immediately in tutorial mode or
        /// waits behind the confirm popup.
        /// </summary>
        public void BuyStandardRepair()
        {
            if (!Locked)
            {
                // In tutorial mode the currency check is skipped, so the tutorial purchase can go
                // through with any balance.
                if (!HasEnoughCurrencyForStandardRepair && !IsInTutorialMode)
                {
                    AudioController.Play(AudioItems.UI_Invalid);
                    NotEnoughCurrencyPopupAnimator.SetBool("In", true);

                    return;
                }

                // The tutorial path sends the request without confirmation and raises
                // OnStandardRepairPurchaseSuccess when it succeeds.
                if (IsInTutorialMode)
                {
                    AudioController.Play(AudioItems.UI_Spend_Gold);
                    HPBeforeBuy = CurrentPlayerUpdatedHealth;
                    LoadingIndicator.SetActive(true);
                    BuyStandardRepairMsg msg = new BuyStandardRepairMsg(this);
                    // Locked is set before the request starts, so further taps and Close are
                    // rejected until the bar animation ends or the request fails.
                    Locked = true; TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyStandardRepairMsg,
                                                           BuyStandardRepairMsg.Success,
                                                           BuyStandardRepairMsg.Failure>(msg,
                                                           (response) => { HandleBuyStandardRepairSuccess(); LoadingIndicator.SetActive(false); OnStandardRepairPurchaseSuccess(); },
                                                           (response) => { HandleBuyStandardRepairFailure(); LoadingIndicator.SetActive(false); }
                        ));
                }
                else
                {
                    ConfirmPopupAnimator.SetBool("In", true);
                    // Clearing the listeners first means confirm runs only the most recently
                    // requested purchase, not one queued by an earlier tap on standard or
                    // overdrive.
                    ConfirmPurchasePopupButtons[0].onClick.RemoveAllListeners();
                    ConfirmPurchasePopupButtons[0].onClick.AddListener(() =>
                    {
                        ConfirmPopupAnimator.SetBool("In", false);
                        AudioController.Play(AudioItems.UI_Spend_Gold);
                        HPBeforeBuy = CurrentPlayerUpdatedHealth;
                        LoadingIndicator.SetActive(true);
                        BuyStandardRepairMsg msg = new BuyStandardRepairMsg(this);
                        Locked = true; TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyStandardRepairMsg,
                                                               BuyStandardRepairMsg.Success,
                                                               BuyStandardRepairMsg.Failure>(msg,
                                                               (response) => { HandleBuyStandardRepairSuccess(); LoadingIndicator.SetActive(false); },
                                                               (response) => { HandleBuyStandardRepairFailure(); LoadingIndicator.SetActive(false); }
                            ));
                    });

                    // Fills the [AMOUNT] placeholder of the localized confirmation text with the
                    // repair cost. A text "Repair for [AMOUNT]" with cost 50 becomes "Repair for
                    // 50".
                    string default_invalid_username = LocalizationService.GetLocalizedText("UI_Purchase_Confirmation_Standard_Repair");
                    StringBuilder sb = new StringBuilder(default_invalid_username);
                    default_invalid_username = sb.Replace("[AMOUNT]", CurrentStandardRepairCost.ToString()).ToString();
                    ConfirmPopupText.text = default_invalid_username;
                }
            }
        }

        /// <summary>
        /// Repairs the car to full health with materials (the instant repair button): MaterialCosts of the repair material.
        /// </summary>
        public void BuyInstantRepair()
        {
            // Nothing happens while a request is running or when updated health is already at
            // full.
            if (Locked || !CanBuyInstantRepair)
            {
                return;
            }

            // The key check must come first because HasEnoughMaterials indexes Materials directly.
            // A missing material or too few units just plays the invalid sound.
            if (!UserAccount.Materials.ContainsKey(RepairMaterialId) || !HasEnoughMaterials)
            {
                AudioController.Play(AudioItems.UI_Invalid);
                return;
            }

            AudioController.Play(AudioItems.UI_Claim_Material);
            HPBeforeBuy = CurrentPlayerUpdatedHealth;
            LoadingIndicator.SetActive(true);
            InstantRepairMsg msg = new InstantRepairMsg(this, UserAccount.CurrentCar);
            // Uses the standard repair handlers, so success animates the bar up to the new
            // CurrentHealth and failure unlocks the popup.
            Locked = true; TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<InstantRepairMsg,
                                                   InstantRepairMsg.Success,
                                                   InstantRepairMsg.Failure>(msg,
                                                   (response) => { HandleBuyStandardRepairSuccess(); LoadingIndicator.SetActive(false); },
                                                   (response) => { HandleBuyStandardRepairFailure(); LoadingIndicator.SetActive(false); }
                ));
        }

        /// <summary>
        /// Refreshes buttons, texts and timer, then animates the bar from HPBeforeBuy to
        /// CurrentHealth. The advert path passes a speedModifier of 10; the purchase paths use the
        /// default 1. Locked stays set here and is cleared by UnlockPopup when the animation ends.
        /// </summary>
        private void HandleBuyStandardRepairSuccess(float speedModifier = 1)
        {
            AudioController.Play(AudioItems.UI_Overcharge);
            UpdateUIElements();
            HealthBarHandler.StartFillAnimation(HPBeforeBuy, UserAccount.PlayerHealth.CurrentHealth, 100, speedModifier);
        }

        /// <summary>
        /// No animation follows a failure, so the lock is released here directly.
        /// </summary>
        private void HandleBuyStandardRepairFailure()
        {
            Locked = false;
            UpdateUIElements();
        }

        /// <summary>
        /// Starts the advert coroutine only when RequestVideoAdvert returns true. The coroutine is
        /// wrapped in a Task and started explicitly.
        /// </summary>
        public void PlayFyberAdVideo()
        {
            if (Fyber.RequestVideoAdvert())
            {
                Task task = Task.StartCoroutineAsTask(Co_ShowVideo());
                task.Start();
            }
        }

        /// <summary>
        /// Locks the popup and moves the loading indicator onto the overdrive button's world
        /// position. Its old local position is restored on every exit path: no ad, no reward,
        /// request success and request failure.
        /// </summary>
        private IEnumerator Co_ShowVideo()
        {

            Locked = true;
            Vector3 oldpos =  LoadingIndicator.transform.localPosition;
            LoadingIndicator.transform.position = BtnHPOverdrive.transform.position;
            LoadingIndicator.SetActive(true);

            // Yields one frame at a time until the advert request completes.
            while (Fyber.Requesting)
            {
                yield return null;
            }

            if (Fyber.AdIsAvailable())
            {
                // Music is paused over 0.5 for playback and resumed the same way once Playing
                // turns false.
                Happy.AudioToolkit.AudioController.PauseMusic(0.5f);
                Fyber.ShowVideo();

                while (Fyber.Playing)
                {
                    yield return null;
                }

                Happy.AudioToolkit.AudioController.UnpauseMusic(0.5f);

                // The reward is claimed and sent to the server only when playback made one
                // available. Otherwise the lock and indicator are reset at once.
                if (Fyber.RewardAvailable)
                {
                    Fyber.ClaimReward();
                    AdvertRewardMsg msg = new AdvertRewardMsg(this);
                    HPBeforeBuy = CurrentPlayerUpdatedHealth;
                    // Locked is still set from the start of the coroutine. It is released by the
                    // bar animation on success or by HandleBuyStandardRepairFailure on failure.
                    TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<AdvertRewardMsg,
                                                     AdvertRewardMsg.Success,
                                                     AdvertRewardMsg.Failure>(msg,
                        (response) => {
                            // Passes a speedModifier of 10 to the fill animation, then raises
                            // OnStandardRepairPurchaseSuccess.
                            HandleBuyStandardRepairSuccess(10); LoadingIndicator.SetActive(false);LoadingIndicator.transform.localPosition = oldpos; OnStandardRepairPurchaseSuccess();
                        },
                        (response) => { HandleBuyStandardRepairFailure(); LoadingIndicator.SetActive(false); LoadingIndicator.transform.localPosition = oldpos; }));
                }
                else
                {
                    Locked = false;
                    LoadingIndicator.SetActive(false);
                    LoadingIndicator.transform.localPosition = oldpos;
                }
            }
            else
            {
                // When no ad is available, shows the no-ad panel, which CloseNoAdsAvailable later
                // hides, and releases the lock.
                AudioController.Play(AudioItems.UI_Invalid);
                NoAdAvailableAnimator.SetBool("In", true);
                Locked = false;
                LoadingIndicator.SetActive(false);
                LoadingIndicator.transform.localPosition = oldpos;
            }
        }

        /// <summary>
        /// Ignored while a request or advert is already running.
        /// </summary>
        public void WatchAdvert()
        {
            if( !Locked)
            {
                PlayFyberAdVideo();
            }
        }

        /// <summary>
        /// Overdrive flow. Unlike BuyStandardRepair, the currency check runs before the Locked
        /// check, so a short balance shows the not-enough-currency panel even while locked. Both
        /// paths raise OnOverchargePurchaseSuccess on success.
        /// </summary>
        public void BuyHPOverdrive()
        {
            if (!HasEnoughCurrencyForOvercharge && !IsInTutorialMode)
            {
                AudioController.Play(AudioItems.UI_Invalid);
                NotEnoughCurrencyPopupAnimator.SetBool("In", true);
                return;
            }

            if (!Locked)
            {
                if (IsInTutorialMode)
                {
                    AudioController.Play(AudioItems.UI_Spend_Gold);
                    HPBeforeBuy = CurrentPlayerUpdatedHealth;
                    LoadingIndicator.SetActive(true);
                    BuyHPOverdriveMsg msg = new BuyHPOverdriveMsg(this, UserAccount.CurrentCar);
                    Locked = true; TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyHPOverdriveMsg,
                                                           BuyHPOverdriveMsg.Success,
                                                           BuyHPOverdriveMsg.Failure>(msg,
                                                           (response) => { HandleBuyOverderiveSuccess(); LoadingIndicator.SetActive(false); OnOverchargePurchaseSuccess(); },
                                                           (response) => { HandleBuyOverderiveFailure(); LoadingIndicator.SetActive(false); }
                        ));
                }
                else
                {
                    ConfirmPopupAnimator.SetBool("In", true);
                    ConfirmPurchasePopupButtons[0].onClick.RemoveAllListeners();
                    ConfirmPurchasePopupButtons[0].onClick.AddListener(() =>
                    {
                        ConfirmPopupAnimator.SetBool("In", false);
                        AudioController.Play(AudioItems.UI_Spend_Gold);
                        HPBeforeBuy = CurrentPlayerUpdatedHealth;
                        LoadingIndicator.SetActive(true);
                        BuyHPOverdriveMsg msg = new BuyHPOverdriveMsg(this, UserAccount.CurrentCar);
                        Locked = true; TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyHPOverdriveMsg,
                                                               BuyHPOverdriveMsg.Success,
                                                               BuyHPOverdriveMsg.Failure>(msg,
                                                               (response) => { HandleBuyOverderiveSuccess(); LoadingIndicator.SetActive(false); OnOverchargePurchaseSuccess(); },
                                                               (response) => { HandleBuyOverderiveFailure(); LoadingIndicator.SetActive(false); }
                            ));
                    });

                    // The same StringBuilder is modified in place twice. The final text has both
                    // [AMOUNT] (cost) and [OVERCHARGE_AMOUNT] (overdrive health) filled in.
                    string default_invalid_username = LocalizationService.GetLocalizedText("UI_Purchase_Confirmation_Health_OverCharge");
                    StringBuilder sb = new StringBuilder(default_invalid_username);
                    default_invalid_username = sb.Replace("[AMOUNT]", CurrentOverchargeCost.ToString()).ToString();
                    default_invalid_username = sb.Replace("[OVERCHARGE_AMOUNT]", CurrentPlayerOverdriveHealth.ToString()).ToString();
                    ConfirmPopupText.text = default_invalid_username;
                }
            }
        }

        /// <summary>
        /// Fires the "Overcharge" animator trigger and animates the bar from HPBeforeBuy up to
        /// OverdriveHealth. Locked is cleared when that animation ends.
        /// </summary>
        private void HandleBuyOverderiveSuccess()
        {
            HealthAnimator.SetTrigger("Overcharge");
            AudioController.Play(AudioItems.UI_Overcharge);
            UpdateUIElements();
            HealthBarHandler.StartFillAnimation(HPBeforeBuy, UserAccount.PlayerHealth.OverdriveHealth, 100, 1);
        }

        /// <summary>
        /// Mirrors the standard repair failure: unlocks immediately and refreshes the views.
        /// </summary>
        private void HandleBuyOverderiveFailure()
        {
            Locked = false;
            UpdateUIElements();
        }
       
        #endregion Methods
    }
}
