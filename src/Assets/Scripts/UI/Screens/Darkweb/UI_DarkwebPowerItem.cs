/*
 * Drives one power item card in the dark web shop. Setup takes an item description and works out a
 * display state from the account, the unlock system, the balance data and the tutorial flag.
 * RefreshState then turns that state into visible buttons, prices, an icon and texts. A purchase
 * click either opens a confirmation popup or goes straight to the buy request event, and either
 * way the card switches to Processing and refreshes again. Setup must run before any other call,
 * because RefreshState reads m_itemInfo without a check.
 */
namespace Crashers
{
    using System;
    using System.Collections.Generic;
    using Crashers.GameStates.Menu;
    using Happy.Localization;
    using Happy.UI;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    
    public class UI_DarkwebPowerItem : MonoBehaviour, IDisposable
    {
        [SerializeField]
        private LocalizedText ItemNameText;
        [SerializeField]
        private LocalizedText ItemDescriptionText;
        [SerializeField]
        private HappyText ItemDurationText;
        [SerializeField]
        private HappyText SpecialOfferText;
        [SerializeField]
        protected  HappyButton   HardCurrencyPurchaseButton;
        [SerializeField]
        private HappyText HardCurrencyPurchaseText;
        [SerializeField]
        protected HappyButton   SoftCurrencyPurchaseButton;
        [SerializeField]
        private HappyText SoftCurrencyPurchaseText;
        [SerializeField]
        protected HappyButton   NotPurchasableButton;
        [SerializeField]
        protected HappyText NotPurchasableText;
        [SerializeField]
        protected HappySpriteSelector Icon;
        [SerializeField]
        protected CanvasGroup HightlightArrow;
        [SerializeField]
        protected GameObject TutorialHighlight;

        [Inject]
        private UserAccount UserAccount;
        [Inject]
        private ILocalizationService LocalizationService;
        [Inject]
        private IUnlockSystem<UnlockId> UnlockSystem;
        [Inject]
        private IBalanceDataProvider BalanceDataProvider;
        [Inject]
        private IPopupSystem PopupSystem;
        [Inject]
        private ILocaTagStorage LocaStorage;

        /// <summary>
        /// True while the dark web intro unlock is still locked. RefreshState and the click
        /// handlers read it live, so the tutorial ending between refreshes changes which branch
        /// runs.
        /// </summary>
        protected bool DarkwebTutorialInProgress { get{return this.UnlockSystem.IsLocked( UnlockId.DarkwebIntroDone );}}

        /// <summary>
        /// Set by Setup and read by every other method that uses item data.
        /// </summary>
        protected IPowerItemInfo m_itemInfo;
        /// <summary>
        /// Filled from the balance power-up table in Setup. When it holds at least one effect, the
        /// card shows a stat effect text instead of a duration and is made Purchasable even if
        /// already active.
        /// </summary>
        public List<PowerUpStatusEffect> PowerUpEffects;


        /// <summary>
        /// Starts as a no-op lambda, so the click handlers can invoke it with no subscriber
        /// attached. Removing every subscriber through the event still leaves that no-op in place.
        /// </summary>
        private Action<IPowerItemInfo, CurrencyId> m_buyRequest = (itemInfo, currencyId) => { };
        public event Action<IPowerItemInfo, CurrencyId> OnSendBuyRequest
        {
            add
            {
                m_buyRequest += value;
            }
            remove
            {
                m_buyRequest -= value;
            }
        }

        /// <summary>
        /// Chosen by Setup, switched to Processing by clicks and SetAsProcessing, and read only by
        /// RefreshState to decide which buttons show.
        /// </summary>
        protected DarkWebPowerItemState m_itemState = DarkWebPowerItemState.Locked;
        
        /// <summary>
        /// Called on every card of a tab once any purchase is sent. The tutorial arrow is hidden
        /// first, even on Active cards, and an Active card keeps its state so its Active label
        /// stays.
        /// </summary>
        public void SetAsProcessing()
        {
            if( DarkwebTutorialInProgress )
            {
                this.HightlightArrow.alpha = 0f;
            }

            if( m_itemState == DarkWebPowerItemState.Active )
            {
                return;
            }
            m_itemState = DarkWebPowerItemState.Processing;
            RefreshState();
        }

        #region Public methods
        public virtual void Setup(IPowerItemInfo itemInfo)
        {
            m_itemInfo = itemInfo;    

            // The item's own active flag leads to Active and the category flag to CategoryLocked,
            // but both are used only when the item has no power-up effects.
            bool isActive = UserAccount.IsPowerItemActive(itemInfo);
            bool isCategoryActive = UserAccount.IsPowerItemCategoryActive(itemInfo.Category);
            // Going by the code, this flag ends true when the item passes its unlock check, which
            // leads to Purchasable below; it also stays true when no zone is given.
            bool isLocked = true;

            List<string> campaigns = this.BalanceDataProvider.CampaignData.GetCampaignFromWeightClass(itemInfo.UnlockInZone);
            // Index of the last campaign in the item's zone, one higher for Middle. Example: four
            // Light campaigns give 3, so an item with UnlockAfterRace 3 is tied to the zone's main
            // unlock instead of race progress.
            int weightClassItems = campaigns.Count - 1;

            if( m_itemInfo.UnlockInZone != null && m_itemInfo.UnlockInZone != string.Empty )
            {
                if( m_itemInfo.UnlockInZone == "Middle" )
                {
                    weightClassItems +=1;
                }
            }
            
            if( m_itemInfo.UnlockInZone != null && m_itemInfo.UnlockInZone != string.Empty )
            {
                // Items at the zone's last race are checked against that zone's main unlock, and a
                // zone name outside the three cases leaves the flag true.
                if( m_itemInfo.UnlockAfterRace == weightClassItems  )
                {
                    switch( m_itemInfo.UnlockInZone )
                    {
                        case "Light":
                            isLocked = !this.UnlockSystem.IsLocked( UnlockId.LightMainUnlocked );
                        break;
                        case "Middle":
                            isLocked = !this.UnlockSystem.IsLocked( UnlockId.MiddleMainUnlocked );
                        break;
                        case "Cruiser":
                            isLocked = !this.UnlockSystem.IsLocked( UnlockId.CruiserMainUnlocked );
                        break;
                        default:
                        break;
                    }
                    
                }
                                else
                {
                
                    // Other items pass once the zone's main location progress is past their race:
                    // UnlockAfterRace 2 with progress 5 gives true, with progress 2 gives false.
                    isLocked = itemInfo.UnlockAfterRace < UserAccount.Zones[itemInfo.UnlockInZone].MainLocationProgress;
                }
            }
            if(BalanceDataProvider.PowerUps.ContainsKey(m_itemInfo.Id)){

                PowerUpEffects = BalanceDataProvider.PowerUps[m_itemInfo.Id].PowerUpEffects;
            }
            


            // Order matters: an active item wins over an active category, which wins over the
            // unlock check.
            if((PowerUpEffects==null) || (PowerUpEffects.Count==0)){
                if(isActive)
                {
                    m_itemState = DarkWebPowerItemState.Active;
                }
                else if(isCategoryActive)
                {
                    m_itemState = DarkWebPowerItemState.CategoryLocked;
                }
                else if(!isLocked)
                {
                    m_itemState = DarkWebPowerItemState.Locked;
                }
                else
                {
                    m_itemState = DarkWebPowerItemState.Purchasable;
                }
            }
            else{
                m_itemState = DarkWebPowerItemState.Purchasable; // Powerups should be always purchasable, even when active.
            }

            // During the intro only the two tutorial items can be bought and get the highlight
            // arrow; every other card is forced to Locked, whatever was decided above.
            if( DarkwebTutorialInProgress )
            {
                if( m_itemInfo.Id == "Armadildo" || m_itemInfo.Id == "PipsqueakInvestmentsInc" )
                {
                    if( m_itemState != DarkWebPowerItemState.Active )
                    {
                        this.HightlightArrow.alpha = 1f;
                        m_itemState = DarkWebPowerItemState.Purchasable;
                    }
                    else
                    {
                        this.HightlightArrow.alpha = 0f;
                    }
                }
                else
                {
                    m_itemState = DarkWebPowerItemState.Locked;
                }
                
            }


            // Missing ids are only logged; the empty ids are still assigned to the texts below.
            if (string.IsNullOrEmpty(itemInfo.LocalizedTitleId))
                Debug.LogError("The title localization id is empty for the item " + itemInfo.Id + ". Please validate the JSON for the item.");
            
            if (string.IsNullOrEmpty(itemInfo.LocalizedDescriptionId))
                Debug.LogError("The description localization id is empty for the item " + itemInfo.Id + ". Please validate the JSON for the item.");
            
            ItemNameText.TextID = m_itemInfo.LocalizedTitleId;
            ItemDescriptionText.TextID = m_itemInfo.LocalizedDescriptionId;

            

            RefreshState();
        }

        /// <summary>
        /// Drops every click listener from the three buttons so a released card keeps no handlers;
        /// RefreshState also clears the same listeners before adding new ones.
        /// </summary>
        public virtual void Dispose()
        {
            HardCurrencyPurchaseButton.onClick.RemoveAllListeners();
            SoftCurrencyPurchaseButton.onClick.RemoveAllListeners();
            NotPurchasableButton.onClick.RemoveAllListeners();
        }
        #endregion

        #region Private methods
        private void RefreshState()
        {
            // Price per currency; -1 means the item has no price in that currency, shown below as
            // N/A.
            int _softCurrencyPrice = m_itemInfo.Cost.SoftCurrency;
            int _hardCurrencyPrice = m_itemInfo.Cost.HardCurrency;

            // A discount is a fraction of the cost, and the result is floored: soft cost 999 with
            // DiscountPercentage 0.25 gives floor(749.25) = 749.
            if (m_itemInfo.DiscountOfferData != null)
            {
                _softCurrencyPrice = Mathf.FloorToInt(m_itemInfo.Cost.SoftCurrency * (1 - m_itemInfo.DiscountOfferData.DiscountPercentage));
                _hardCurrencyPrice = Mathf.FloorToInt(m_itemInfo.Cost.HardCurrency * (1 - m_itemInfo.DiscountOfferData.DiscountPercentage));
            }

            // Cleared on every refresh so that repeated refreshes never stack handlers on the same
            // buttons.
            SoftCurrencyPurchaseButton.onClick.RemoveAllListeners();
            HardCurrencyPurchaseButton.onClick.RemoveAllListeners();
            NotPurchasableButton.onClick.RemoveAllListeners();

            // Buttons for currencies the item cannot be bought with are hidden here; the
            // Purchasable branch re-shows only the allowed ones.
            if (!m_itemInfo.IsSoftCurrencyPurchasable)
            {
                SoftCurrencyPurchaseButton.gameObject.SetActive(false);
            }
            if (!m_itemInfo.IsHardCurrencyPurchasable)
            {
                HardCurrencyPurchaseButton.gameObject.SetActive(false);
            }

            switch (m_itemState)
            {
                case DarkWebPowerItemState.Purchasable:
                    bool isSoftPurchaseActive = false;
                    bool isHardPurchaseActive = false;

                    if(m_itemInfo.IsSoftCurrencyPurchasable)
                    {
                        SoftCurrencyPurchaseButton.gameObject.SetActive(true);
                    }

                    if(m_itemInfo.IsHardCurrencyPurchasable)
                    {
                        HardCurrencyPurchaseButton.gameObject.SetActive(true);
                        
                    }
                
                    NotPurchasableButton.gameObject.SetActive(false);
                    Icon.IconId = m_itemInfo.IconId + "_Inactive";
                
                    // In the tutorial both labels read free, only the hard currency button is
                    // clickable and highlighted, and its click skips the confirmation popup.
                    if(DarkwebTutorialInProgress){
                        
                        HardCurrencyPurchaseText.text = LocalizationService.GetLocalizedText("UI_SHOP_FREE");
                        this.HardCurrencyPurchaseButton.animator.SetTrigger( "Highlight" );
                        TutorialHighlight.SetActive(true);

                        SoftCurrencyPurchaseText.text = LocalizationService.GetLocalizedText("UI_SHOP_FREE");
                        isHardPurchaseActive = true;
                        isSoftPurchaseActive = false;
                        this.HardCurrencyPurchaseButton.interactable = true;
                        this.SoftCurrencyPurchaseButton.interactable = false;
                    }
                    else
                    {
                        SoftCurrencyPurchaseText.text = _softCurrencyPrice != -1 ? _softCurrencyPrice.ToString() : "N/A";
                        HardCurrencyPurchaseText.text = _hardCurrencyPrice != -1 ? _hardCurrencyPrice.ToString() : "N/A";
                        TutorialHighlight.SetActive(false);
                        // A button is clickable and gets a listener only if its price is set and
                        // the item allows that currency.
                        isSoftPurchaseActive = _softCurrencyPrice != -1 && m_itemInfo.IsSoftCurrencyPurchasable;
                        isHardPurchaseActive = _hardCurrencyPrice != -1 && m_itemInfo.IsHardCurrencyPurchasable;

                        this.SoftCurrencyPurchaseButton.interactable = isSoftPurchaseActive;
                        this.HardCurrencyPurchaseButton.interactable = isHardPurchaseActive;
                    }
                    
                    
                    // The discounted price is captured when the listener is added. With enough
                    // currency the player confirms in a popup; with too little, the request goes
                    // straight to subscribers and the card turns Processing at once.
                    if(isSoftPurchaseActive)
                        SoftCurrencyPurchaseButton.onClick.AddListener(() =>
                        {
                            if (UserAccount.Currency.SoftCurrency >= _softCurrencyPrice)
                            {       
                                ShowPurchaseConfirmationPopup(_softCurrencyPrice, CurrencyId.SoftCurrency);
                            }
                            else
                            {
                                m_buyRequest(m_itemInfo, CurrencyId.SoftCurrency);
                                m_itemState = DarkWebPowerItemState.Processing;
                                RefreshState();
                            }
                        });
                    if(isHardPurchaseActive)
                        HardCurrencyPurchaseButton.onClick.AddListener(() =>
                        {
                            
                            // Same as the soft path, except that during the tutorial the click
                            // always takes the direct request route.
                            if (UserAccount.Currency.HardCurrency >= _hardCurrencyPrice && !DarkwebTutorialInProgress)
                            {
                                ShowPurchaseConfirmationPopup(_hardCurrencyPrice, CurrencyId.HardCurrency);
                            }
                            else
                            {
                                m_buyRequest(m_itemInfo, CurrencyId.HardCurrency);
                                m_itemState = DarkWebPowerItemState.Processing;
                                RefreshState();
                            }
                        });
                    
                    break;
                    
                // Processing and Active show only the not-purchasable button with a label; they
                // differ in icon suffix and text.
                case DarkWebPowerItemState.Processing:
                    SoftCurrencyPurchaseButton.gameObject.SetActive(false);
                    HardCurrencyPurchaseButton.gameObject.SetActive(false);
                    NotPurchasableButton.gameObject.SetActive(true);
                    
                    Icon.IconId = m_itemInfo.IconId + "_Inactive";
                    
                    NotPurchasableText.text = LocalizationService.GetLocalizedText("UI_Processing");
                    break;
                case DarkWebPowerItemState.Active:
                    SoftCurrencyPurchaseButton.gameObject.SetActive(false);
                    HardCurrencyPurchaseButton.gameObject.SetActive(false);
                    NotPurchasableButton.gameObject.SetActive(true);
                    
                    Icon.IconId = m_itemInfo.IconId + "_Active";
                    
                    NotPurchasableText.text = LocalizationService.GetLocalizedText("UI_BTN_Active");
                    break;
                case DarkWebPowerItemState.Locked:
                case DarkWebPowerItemState.CategoryLocked:
                    SoftCurrencyPurchaseButton.gameObject.SetActive(false);
                    HardCurrencyPurchaseButton.gameObject.SetActive(false);
                    NotPurchasableButton.gameObject.SetActive(true);
                    // Only the tutorial makes the locked button non-interactive; otherwise it
                    // keeps its current interactable setting.
                    if( DarkwebTutorialInProgress )
                    {
                        this.NotPurchasableButton.interactable = false;
                    }
                    Icon.IconId = m_itemInfo.IconId + "_Inactive";
                    
                    NotPurchasableText.text = LocalizationService.GetLocalizedText("UI_Locked");
                    // Clicking a locked card still sends a buy request in hard currency, leaving
                    // it to subscribers to react.
                    NotPurchasableButton.onClick.AddListener(() =>
                    {
                        m_buyRequest(m_itemInfo, CurrencyId.HardCurrency);
                    });
                    break;
            }
            // Only show effects if we have to.
            if( PowerUpEffects!=null && PowerUpEffects.Count!=0)
            {
                SetItemEffect();
            }
            else
            {
                // Without power-up effects, the card shows the item's remaining charges as a time
                // through UpdateItemDuration.
                float itemCharges = UserAccount.GetItemCharges(m_itemInfo);
                
                UpdateItemDuration(itemCharges);
            }

            // The offer text shows the discount as a whole percent: 0.25 becomes 25 in place of
            // [DISCOUNTAMOUNT].
            if(m_itemInfo.IsOfferAvailable){
                 SpecialOfferText.gameObject.SetActive(true);
                int discountAmount = Mathf.RoundToInt(m_itemInfo.DiscountOfferData.DiscountPercentage * 100);
                string localized = LocalizationService.GetLocalizedText("UI_DWeb_Discount");
                        localized = localized.Replace("[DISCOUNTAMOUNT]", discountAmount.ToString());
                SpecialOfferText.text = localized;
            }
            
        }

        /// <summary>
        /// Builds the stat effect text from the first power-up effect only, measured against the
        /// car the account currently uses.
        /// </summary>
        private void SetItemEffect()
        {
            if((PowerUpEffects==null) || (PowerUpEffects.Count==0))
            {
                return;
            }
            if(PowerUpEffects.Count>1)
            {
                Debug.LogError("Actually we expect only one power up effect");
            }
            string stats=string.Empty;
            
            CarStats old_cs = UserAccount.CurrentCar.Stats;
            
            
            
			// Walks the stat modifiers and stops at the first one whose stat id has a text case;
			// ids without a case leave the text empty and the loop goes on.
			for( int i = 0; i < PowerUpEffects[0].StatMods.Count; i++  )
            {
                var item = PowerUpEffects[0].StatMods[ i ];
                switch(item.StatId){
                   case StatId.BaseIF:
                      
                      
                        stats = LocalizationService.GetLocalizedText( "UI_DWEB_POWERUPS_EFFECT_IF" );

                        // The current stat is rounded, then raised by the modifier taken as a
                        // percent: base 200 with modifier 15 gives 200 + 2 × 15 = 230.
                        float oldIf = (int)Math.Round (old_cs.Stats[ StatId.BaseIF ].Value);
                        float newIf = (int)Math.Round ( oldIf + ( ( oldIf / 100.0f ) ) * ( PowerUpEffects[0].StatMods[ i ].Value ) );
                        
                        stats = string.Format( stats , PowerUpEffects[0].StatMods[ i ].Value, oldIf , newIf );
                    break;
                    
                    case StatId.Armor:
                        
                        stats = LocalizationService.GetLocalizedText("UI_DWEB_POWERUPS_EFFECT_ARMOR");

                        float oldArmor = ( int )Math.Round(old_cs.Stats[ StatId.Armor ].Value);
                        float newArmor = ( int )Math.Round( oldArmor + ( ( oldArmor / 100.0f ) ) *  ( PowerUpEffects[0].StatMods[ i ].Value ) );

                        stats = string.Format(stats, PowerUpEffects[0].StatMods[ i ].Value, oldArmor, newArmor );

                        
                    break;
                    
                    case StatId.Ped:
                        stats = LocalizationService.GetLocalizedText("UI_DWEB_POWERUPS_EFFECT_PED");
                        // Shows the modifier scaled to a percent, so 0.1 is formatted as 10.
                        stats = string.Format(stats, (PowerUpEffects[0].StatMods[ i ].Value * 100.0f));
                    break;
                    
					case StatId.Tranny:

						stats = LocalizationService.GetLocalizedText( "UI_DWEB_POWERUPS_EFFECT_GSHIFT" );
						float oldTri;
						try {
							// Works out to 50 times the modifier: 0.4 gives 100 / 5 = 20.
							oldTri = 100 / ( 2f / PowerUpEffects[ 0 ].StatMods[ i ].Value );
						}
                        catch( DivideByZeroException ) {
							oldTri = 100;
						}					
						
						stats = string.Format( stats , oldTri );
					break;
                    
                    case StatId.LaneshiftDurationMultiplier:
                        stats = LocalizationService.GetLocalizedText("UI_DWEB_POWERUPS_EFFECT_LSHIFT");
                        stats = string.Format(stats, PowerUpEffects[0].StatMods[ i ].Value );
                    break;
                }
                if( !stats.Equals( string.Empty ) )
                {
                    break;
                }
            }

            // If no modifier matched a case, this writes an empty string over the duration text.
            ItemDurationText.text = stats;

            

        }
        
        /// <summary>
        /// The confirmation message reads the PUP, AMOUNT and CURRENCY loca tags, so they are
        /// stored below before the popup is shown.
        /// </summary>
        private void ShowPurchaseConfirmationPopup(int _currencyAmount, CurrencyId currId)
        {
            PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("ConfirmPurchase");
            popupInfo.TitleId = "UI_Purchase_Confirmation_Title";
            popupInfo.MessageId = "UI_Purchase_Confirmation_DWeb_Text";

            string currency = string.Empty;

            switch (currId)
            {
                case CurrencyId.SoftCurrency:
                    currency = LocalizationService.GetLocalizedText("UI_Cash");
                    break;
                case CurrencyId.HardCurrency:
                    currency = LocalizationService.GetLocalizedText("UI_Gold");
                    break;
            }

            string powerName = LocalizationService.GetLocalizedText(m_itemInfo.LocalizedTitleId);
            LocaStorage.SetLocaTag("PUP", powerName);
            // The custom format adds group separators, so 12500 is written as 12,500 under an
            // English culture.
            LocaStorage.SetLocaTag("AMOUNT", string.Format("{0:#,#.}", _currencyAmount));
            LocaStorage.SetLocaTag("CURRENCY", currency);
            
            // The first popup button confirms: it closes the popup, sends the request and turns
            // the card to Processing. The second button only closes the popup. The callback treats
            // the popup as a UIPopupButtonText with at least two buttons.
            PopupSystem.ShowPopup(popupInfo, MenuStateId.DarkWeb, popup =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() =>
                {
                    myPopup.Close();                        
                    m_buyRequest(m_itemInfo, currId);
                    m_itemState = DarkWebPowerItemState.Processing;
                    RefreshState();
                });
                myPopup.Buttons[1].onClick.AddListener(() =>
                {
                    myPopup.Close();
                });
            }, null);
        }

        /// <summary>
        /// The duration is read as hours with a fraction: 1.755 gives 1 hour, 45 minutes (0.755 ×
        /// 60 = 45.3) and 18 seconds (0.3 × 60), give or take float rounding.
        /// </summary>
        private void UpdateItemDuration(float duration)
        {
            int hours = Mathf.FloorToInt(duration);
            int minutes = Mathf.FloorToInt((duration % 1) * 60);
            int seconds = Mathf.FloorToInt(((duration % 1) * 60) % 1 * 60);

            string localized = LocalizationService.GetLocalizedText("UI_PowerItem_Time");
            localized = localized.Replace("[HOURS]", hours.ToString());
            localized = localized.Replace("[MINUTES]", minutes.ToString());
            localized = localized.Replace("[SECONDS]", seconds.ToString());
            ItemDurationText.text = localized;
            
        }
        #endregion
    }
}
