/*
 * Runs a dialog that spends the first listed material to get the second, shown with an amount of
 * 1. Init picks normal or discount pricing, switches to error controls when the player owns too
 * little, and publishes loca tags for the texts. TradeMaterial sends an ExchangeMaterialsMsg
 * through GameSparksUtil and waits for a success or failure reply. The hub subscriptions made in
 * Init refresh the amounts and the trade button when a success message arrives. A named UI timer
 * counts down a discount offer, and Update writes it into a loca tag each frame. Close removes
 * both subscriptions and that timer.
 */
using System;
using Foundation;
using Happy;
using Happy.Feedback_;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TimeSpan = System.TimeSpan;

namespace Crashers
{
    public class UIPopupTradeMaterialDialog : UIPopupButtonTextMaterial
    {
        private const string LOG_TAG = "UIPopupTradeMaterialDialog";
        
        [SerializeField]
        private GameObject LoadingIndicator;

        [SerializeField]
        private HappyText ErrorMessageText;
        [SerializeField]
        private HappyText ErrorMessageButtonText;
        [SerializeField]
        private GameObject NormalControls;
        [SerializeField]
        private GameObject ErrorControls;
        [SerializeField]
        private GameObject DiscountOfferControls;
        
        [Inject]
        private IAudioController AudioController;
        [Inject]
        private IHappyMessengerHub MessageHub;
        [Inject]
        private UserAccount UserAccount;
        [Inject]
        private GameSparksUtil GameSparksUtil;
        [Inject]
        private ILocaTagStorage LocaStorage;
        [Inject]
        private ILocalizationService LocalizationService;
        [Inject]
        private UI_TimerHandler UI_Timer;
        [Inject]
        private IBalanceDataProvider BalanceDataProvider;

        private SingleMaterialInfo MaterialToExchange;

        [FractionEvent]
        public event Action OnCraftingSuccess = () => { };

        private HappyMessageSubscriptionToken ExchangeMaterialSuccessToken;
        private HappyMessageSubscriptionToken ExchangeMaterialFailedToken;

        private DarkwebMaterialOfferData m_discountOffer;

        private void Update()
        {
            // Runs each frame while the discount controls are visible, formatting the offer
            // timer's remaining seconds as HH:MM:SS.
            if (DiscountOfferControls.activeSelf)
            {
                var length = TimeSpan.FromSeconds(UI_Timer.GetRemainingSeconds("popup_offer_timer"));
                var timer = string.Format("{0:D2}:{1:D2}:{2:D2}", length.Hours, length.Minutes, length.Seconds);
                LocaStorage.SetLocaTag("Craft_Offer_Time", timer);
            }
        }
        
        public override void Init(PopupInfo popupInfo)
        {
            // Only the first material is ever exchanged. MaterialsData needs at least two entries
            // for the loca tags below.
            MaterialToExchange = popupInfo.MaterialsData[0];

            RegisterEventMessages();
            base.Init(popupInfo);

            AudioController.Play(AudioItems.UI_DW_Select_Material_Window);

            m_discountOffer = popupInfo.MaterialOfferData;
            if (m_discountOffer == null)
            {
                SetNormalControls();
                // Normal price is the material's UpgradeCost.
                m_materialCost = popupInfo.MaterialsData[0].UpgradeCost;
            }
            else
            {
                SetDiscountOfferControls();
                m_materialCost = m_discountOffer.DiscountCost;
                // This timer name is shared with Update and Close, which read and remove it.
                UI_Timer.AddTimer("popup_offer_timer", m_discountOffer.RemainingDurationInSeconds);
            }

            // Materials must contain a display with the exchanged material's Id; otherwise Find
            // returns null and reading Amount throws.
            var owned = Materials.Find(x => x.Id == MaterialToExchange.Id).Amount;
            // Owning too little switches to error controls, which also hides the trade button.
            if (owned < m_materialCost)
            {
                SetErrorControls();
            }

            LocaStorage.SetLocaTag("Amount_Mat_1", m_materialCost.ToString());
            LocaStorage.SetLocaTag("Mat_1", popupInfo.MaterialsData[0].LocaId);
            LocaStorage.SetLocaTag("Amount_Mat_2", "1");
            LocaStorage.SetLocaTag("Mat_2", popupInfo.MaterialsData[1].LocaId);

            LocaStorage.SetLocaTag("Amount_Mat_1_Normal", popupInfo.MaterialsData[0].UpgradeCost.ToString());
            LocaStorage.SetLocaTag("Amount_Mat_1_Offer", m_materialCost.ToString());
            LocaStorage.SetLocaTag("Amount_Mat_1_Owned", owned.ToString());
            // The difference can be negative: cost 3 with 5 owned gives -2, which is written as
            // is.
            LocaStorage.SetLocaTag("Amount_Mat_1_Missing", (m_materialCost - owned).ToString());

            // Clears the offer from the PopupInfo, so a later opening with the same info uses the
            // normal price.
            popupInfo.MaterialOfferData = null;
            MessageHub.Publish(new DarkWebCraftingPopupOpenedMsg(this, this));
        }

        private void RegisterEventMessages()
        {
            ExchangeMaterialSuccessToken = MessageHub.Subscribe<ExchangeMaterialsMsg.Success>(UpdatePopupUI);
            ExchangeMaterialFailedToken = MessageHub.Subscribe<ExchangeMaterialsMsg.Failure>(ShowErrorMessage);
        }

        /// <summary>
        /// After a success message, refreshes every material display. It disables the trade button
        /// once the first material no longer covers another trade.
        /// </summary>
        private void UpdatePopupUI(ExchangeMaterialsMsg.Success msg)
        {
            LoadingIndicator.SetActive(false);
            foreach (var materialDisplay in Materials)
            {
                materialDisplay.UpdateAmountUI();
                materialDisplay.UpdateIconColor();
            }

            if (Materials[0].Amount < m_materialCost)
            {
                Buttons[0].interactable = false;
            }
        }

        private void ShowErrorMessage(ExchangeMaterialsMsg.Failure msg)
        {
            // Only hides the loader and logs; the popup stays in its current state.
            LoadingIndicator.SetActive(false);
            Feedback.Error(LOG_TAG, "Failed to exchange materials!");
        }


        public override void Close()
        {
            // Unsubscribes and drops the offer timer before the base close. The timer is removed
            // even when no offer was shown.
            UnregisterEventMEssages();
            UI_Timer.RemoveTimer("popup_offer_timer");
            
            base.Close();
        }

        private void UnregisterEventMEssages()
        {
            // The null checks and the cleared tokens make a second call do nothing.
            if (ExchangeMaterialSuccessToken != null)
            {
                MessageHub.Unsubscribe<ExchangeMaterialsMsg.Success>(ExchangeMaterialSuccessToken);
                ExchangeMaterialSuccessToken = null;
            }
            if (ExchangeMaterialFailedToken != null)
            {
                MessageHub.Unsubscribe<ExchangeMaterialsMsg.Failure>(ExchangeMaterialFailedToken);
                ExchangeMaterialFailedToken = null;
            }
        }

        public void TradeMaterial()
        {
            // Converts the material's string id to its integer id through the frontend data. It
            // then starts a coroutine that publishes the message and waits for the matching reply.
            // Both reply paths hide the loading indicator, and only the success path raises
            // OnCraftingSuccess.
            LoadingIndicator.SetActive(true);
            string matId = BalanceDataProvider.MaterialFrontendData.GetIntIdFromStringId(MaterialToExchange.Id);
            ExchangeMaterialsMsg msg = new ExchangeMaterialsMsg(this, matId);

            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse(msg, (ExchangeMaterialsMsg.Success response) =>
            {
                HandleCraftSuccess();
                LoadingIndicator.SetActive(false);
                OnCraftingSuccess();
            }, (ExchangeMaterialsMsg.Failure response) =>
            {
                HandleCraftFailure();
                LoadingIndicator.SetActive(false);
            }));

            
        }

        /// <summary>
        /// Fallback price that Init always overwrites, from the material or from the offer.
        /// </summary>
        private int m_materialCost = 3;

        public void SetNormalControls()
        {
            // The three control groups are exclusive; each setter turns one group on and the other
            // two off.
            NormalControls.SetActive(true);
            DiscountOfferControls.SetActive(false);
            ErrorControls.SetActive(false);
        }

        public void SetDiscountOfferControls()
        {
            DiscountOfferControls.SetActive(true);
            NormalControls.SetActive(false);
            ErrorControls.SetActive(false);
        }

        public void SetErrorControls()
        {
            ErrorControls.SetActive(true);
            DiscountOfferControls.SetActive(false);
            NormalControls.SetActive(false);
            // The trade button stays hidden for the rest of this opening. The OK label belongs to
            // the error controls.
            Buttons[0].gameObject.SetActive(false);
            ErrorMessageButtonText.text = LocalizationService.GetLocalizedText("UI_OK");
        }

        private void HandleCraftSuccess()
        {
        }

        private void HandleCraftFailure()
        {
        }

        [FractionFunction]
        public void CloseCraftingPopup()
        {
            Close();
        }
    }
}
