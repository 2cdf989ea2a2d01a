/*
 * Builds and drives a paged shop screen split into four categories: featured packs, power-ups,
 * sponsors and gold. On each show, Setup has FillPages instantiate page prefabs through the asset
 * provider and add them to the drag-snap pager. FillPages also records which category each page
 * belongs to and where each category starts. The category buttons, arrow buttons and snap events
 * all navigate through those two maps. A purchase picked on a page is forwarded to UI_Shop, and
 * success or failure messages come back through the messenger hub, which updates sponsor pages or
 * shows confirmation, missing-currency or locked-sponsor popups. Handlers are attached in Awake
 * and released in OnDestroy through the stored subscription tokens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Happy.UI;
using Facebook.Unity;
using GameSparks.Api.Responses;


using System.Linq;

using System;

using Happy.Audio;

using Happy.Localization;
using Happy.Messages;
using Zenject;

using Crashers.GameStates;
using Crashers.GameStates.Menu;




namespace Crashers
{
    public class UIShop_Fraction : MonoBehaviour
    {
        /// <summary>
        /// Prefab id for ordinary pack pages, used for every non-Featured package category (Gold in
        /// FillPages).
        /// </summary>
        private const string SHOP_ELEMENT_ASSET_ID = "UIShopSinglePage";
        /// <summary>
        /// Prefab id used only for Featured pages.
        /// </summary>
        private const string SHOP_SPECIALS_PAGE_ASSET_ID = "UISpecialsPage";
        /// <summary>
        /// Prefab id for both the power-up and the sponsor pages.
        /// </summary>
        private const string SHOP_POWER_ITEMS_PAGE_ASSET_ID = "UIShopSinglePagePowerItems";

        public UI_Shop UI_Shop;

        public UI_PageDragSnap PageDragSnap;

        public Animator TitleAnimator;

        public List<HappyButton> CateogryButtons;

        public HappyButton LeftButton, RightButton;

        public Happy.Localization.LocalizedText PowerupsTitleText, PowerupsDescText;

        [Inject]
        private IAssetProvider       AssetProvider;
        [Inject]
        private IPopupSystem       PopupSystem;
        [Inject] private GameSparksUtil GameSparksUtil;
        [Inject] private ILocalizationService LocalizationService;
        [Inject] private ILocaTagStorage LocaStorage;
        [Inject] private UserAccount UserAccount;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private IBalanceDataProvider BalancedDataProvider;
        [Inject] private TimedOfferDataContainer TimedOfferDataContainer;

        private HappyMessageSubscriptionToken CurrencyIconPressedToken;

        /// <summary>
        /// Tokens returned by MessengerHub.Subscribe in ConnectEvents; DisconnectEvents needs them
        /// to unsubscribe and skips any that are still null.
        /// </summary>
        public HappyMessageSubscriptionToken BuySponsorToken { get; private set; }
        public HappyMessageSubscriptionToken BuySponsorFailToken { get; private set; }
        public HappyMessageSubscriptionToken BuyPowerupsToken { get; private set; }
        public HappyMessageSubscriptionToken BuyPowerupsFailToken { get; private set; }

        /// <summary>
        /// Filled in page order by the two FillCategory methods, one entry per instantiated page,
        /// so its Count is always the index the next page will get.
        /// </summary>
        private List<ShopCategories> CategoryMapping; 
        //index is page number, value is shop category

        private Dictionary<ShopCategories, int> CategoryToFirstPageMapping; 
        //index ist shopcategory, value is pagenumber

        public HappySpriteDictionary IAPDictionary,
            PowerupsDictionary,
            SponsorsDictionary;


        /// <summary>
        /// Set only by SelectCategory, so it tracks the highlighted button and title animation
        /// rather than the page physically shown.
        /// </summary>
        public ShopCategories CurrentShopCategory { get; private set; }

        /// <summary>
        /// 1-based sub-page within the Powerups category while a power-up page is shown, otherwise
        /// -1; e.g. the second power-up page gives 2.
        /// </summary>
        public int CurrentPowerupsCategory = -1;

        private bool m_highlightSelectedCategory = true;

        /// <summary>
        /// Disconnecting first makes Awake idempotent: removing a delegate that was never added is
        /// a no-op, and it stops a handler from being attached twice.
        /// </summary>
        private void Awake()
        {
            DisconnectEvents();
            ConnectEvents();
        }

        private void OnDestroy()
        {
            DisconnectEvents();
        }

        /// <summary>
        /// Runs each time UI_Shop raises OnShow, so the page list and both category maps are
        /// rebuilt from scratch on every show.
        /// </summary>
        public void Setup()
        {
            // Timed offers are only offered once the DarkwebIntroDone unlock exists and updated
            // offer data is present; otherwise an empty list keeps later code from seeing null.
            if (UnlockSystem.IsUnlocked(UnlockId.DarkwebIntroDone) && (TimedOfferDataContainer.UpdatedTimedOffers != null))
            {
                UI_Shop.AvailableTimedOffers = TimedOfferDataContainer.UpdatedTimedOffers.GetOffersInCategory<TimedOfferData>("ShopSpecials");
            }
            else
            {
                UI_Shop.AvailableTimedOffers = new List<TimedOfferData>();
            }
            // Clears the pager before FillPages adds pages, so page indices start again at 0 and
            // match the freshly built CategoryMapping.
            PageDragSnap.CreateEmptyPageList();
            // Without IAP balance data an empty list is used, so the Featured and Gold categories
            // end up with no pages and their buttons get disabled.
            List<ShopPackData> defaultPackList = (UI_Shop.IAPBalanceData != null ?  UI_Shop.AvailablePacks : new List<ShopPackData>());


            FillPages(defaultPackList);


            ShopCategories categoryToJumpTo = UI_Shop.DefaultCategory;
            // The jump depends on FillPages having run, because it reads
            // CategoryToFirstPageMapping to find the target page.
            JumpToCategory(categoryToJumpTo);
        }

        /// <summary>
        /// Page order is fixed as Featured, Powerups, Sponsors, Gold, and the pages per category
        /// follow from the count and elementsPerPage. For example, 1 featured pack, 5 power-ups at
        /// 2 per page, 4 sponsors at 3 per page and 2 gold packs give first pages 0, 1, 4 and 6,
        /// and 7 pages in all.
        /// </summary>
        private void FillPages(List<ShopPackData> list)
        {
           

            CategoryMapping = new List<ShopCategories>();
            CategoryToFirstPageMapping = new Dictionary<ShopCategories, int>();

            List<IPowerItemInfo> powerupsList =
                UserAccount.AvailablePowerUps.Cast<IPowerItemInfo>().ToList();
            List<IPowerItemInfo> sponsorsList =
                UserAccount.AvailableSponsors.Cast<IPowerItemInfo>().ToList();
                

            // A valid boss offer replaces the whole Featured category with that one pack; the
            // regular list is then used only for Gold.
            if (UserAccount.HasValidBossOffer())
            {
                List<ShopPackData> startPackList = new List<ShopPackData>();
                startPackList.Add(GetBossOfferPackData());

                // Featured shows one pack per page, so each featured pack becomes its own page.
                FillCategoryFromPackageList(startPackList, ShopCategories.Featured, 1, IAPDictionary);
            }
            else
            {
                FillCategoryFromPackageList(list, ShopCategories.Featured, 1, IAPDictionary);
            }

            FillCategoryFromPowerupItems(powerupsList, ShopCategories.Powerups, 2, PowerupsDictionary);
            FillCategoryFromPowerupItems(sponsorsList, ShopCategories.Sponsors, 3, SponsorsDictionary);

            // The Gold pass scans the same full list, and FillCategoryFromPackageList keeps only
            // packs whose ShopCategory is Gold.
            FillCategoryFromPackageList(list, ShopCategories.Gold, 3, IAPDictionary);

            
        }

        /// <summary>
        /// Turns the shop pack matching the current boss offer into a featured pack: it finds the
        /// virtual good with the pack's short code, reads its currency amount, and looks up the
        /// matching store product to get a localized price. The results go into loca tags used by
        /// the pack texts. If no good or product matches, the cash stays 0 and the price stays an
        /// empty string.
        /// </summary>
        private ShopPackData GetBossOfferPackData()
        {
            ShopPackData shopPack = UI_Shop.ShopData.GetShopPackDataForShortCode(UserAccount.BossOffer.OfferId);

            int cashUnits = 0;
            string price = string.Empty; 

            string goodShortCode = shopPack.VirtualGoodShortCode;

            foreach (ListVirtualGoodsResponse._VirtualGood good in BalancedDataProvider.AvailableVirtualGoods)
            {
                if (good.ShortCode != goodShortCode) { continue; }

                // The amount is taken only from goods typed CURRENCY with a Currency1Cost; for any
                // other good the cash tag stays 0.
                if (good.Currency1Cost != null && (good.Type == "CURRENCY"))
                {
                    cashUnits = (int)good.Currency1Cost;
                }

                string inAppProductId = string.Empty;

                // The store product is matched by its Google Play product id only.
                inAppProductId = good.GooglePlayProductId;

                if (BalancedDataProvider.AvailableInAppPurchases != null)
                {
                    foreach (Prime31.IAPProduct iapProduct in BalancedDataProvider.AvailableInAppPurchases)
                    {
                        if (iapProduct == null) { continue; }

                        if (iapProduct.productId == inAppProductId)
                        {
                            string tmpPrice = iapProduct.price;

                            // The store price string is stripped of currency text and parsed with
                            // the invariant culture, so a decimal point parses the same whatever
                            // the device locale; if parsing fails, val is 0 and the formatted
                            // price is built from 0.
                            CurrencyStripper.StripCurrencyConvertToFloat(ref tmpPrice);

                            float val;
                            float.TryParse(tmpPrice, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val);
                            price = CurrencyStripper.GetLocalisedPrice(iapProduct.currencyCode, val);
                        }
                    }
                }

            }

            // These ids and tags overwrite fields on the pack object returned by ShopData, so the
            // texts and image shown are the boss-offer ones whatever the pack's own data says.
            shopPack.PackNameLocaId = "UI_BOSS_OFFER_TITLE";
            shopPack.PackDescriptionLocaId = "UI_BOSS_OFFER_DESC";

            // Loca tags are shared storage, so these values must be set before the pack texts are
            // localized for them to be substituted.
            LocaStorage.SetLocaTag("UI_BOSS_OFFER_OFFERING_CASH", cashUnits.ToString());
            LocaStorage.SetLocaTag("UI_BOSS_OFFER_OFFERING_PRICE", price);

            shopPack.PackContentsDescriptionLocaId = "UI_BOSS_OFFER_OFFERING"; 
            shopPack.PackImgId = "BossOffer";

            // Start and end times come from the boss offer, not from the shop pack data.
            shopPack.StartTime = UserAccount.BossOffer.StartTime;
            shopPack.EndTime = UserAccount.BossOffer.EndTime;
            return shopPack;
        }


        /// <summary>
        /// Only two error codes are handled; any other failure is ignored without UI feedback.
        /// </summary>
        private void PowerupPurchaseFailed(BuyPowerUpMsg.Failure msg)
        {
            if (msg.error == "PURCHASE_CONFIRMATION_REQUIRED")
            {
                ShowPowerUpConfirmation(msg);
            }
            else if (msg.error == "INSUFFICIENT_FUNDS")
            {
                // Only SoftCurrency leads to the credits popup; every other currency is reported
                // as missing gold and passes HardCurrency.
                if(msg.CurrencyId == CurrencyId.SoftCurrency) { ShowMissingCreditsPopup(CurrencyId.SoftCurrency); }
                else { ShowMissingGoldPopup(CurrencyId.HardCurrency); }
            }
        }

        private void ShowPowerUpConfirmation(BuyPowerUpMsg.Failure msg)
        {
            // originalSender must be the pack element that started the purchase; the cast throws
            // InvalidCastException for any other sender.
            UI_Shop_PackElement elem = (UI_Shop_PackElement)msg.originalSender;
            elem.ShowConfirm();
        }

        private void ShowMissingGoldPopup(CurrencyId currId)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = "UI_MissingGold_Title";
            info.MessageId = "UI_MissingGold_Msg";

            ShowPopup(currId, info);
        }

        private void ShowMissingCreditsPopup(CurrencyId currId)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = "UI_MissingCredits_Title";
            info.MessageId = "UI_MissingCredits_Msg";

            ShowPopup(currId, info);
        }


        /// <summary>
        /// Copies the active sponsor's id into ActiveSponsorId and refreshes every page
        /// CategoryMapping marks as Sponsors, so all sponsor pages redraw with the new state.
        /// </summary>
        public void UpdateSponsorState(BuySponsorMsg.Success obj)
        {
            UserAccount.ActiveSponsorId = UserAccount.ActiveSponsor.Id;

            List<IPowerItemInfo> sponsorsList =
                UserAccount.AvailableSponsors.Cast<IPowerItemInfo>().ToList();

            for (int i = 0; i < CategoryMapping.Count; i++)
            {
                if (CategoryMapping[i] == ShopCategories.Sponsors)
                {
                    // Works because CategoryMapping indices equal PageDragSnap.Pages indices, both
                    // having been built together in FillPages.
                    PageDragSnap.Pages[i].UpdateUI();
                }
            }

            UI_Shop.SponsorPurchased();

            
           
        }

        /// <summary>
        /// Covers four error codes; an unknown error falls through every branch and shows nothing.
        /// </summary>
        public void SponsorUnlockFailed(BuySponsorMsg.Failure msg)
        {
            if (msg.error == "PURCHASE_CONFIRMATION_REQUIRED")
            {
                ShowPowerUpConfirmation(msg);
            }
            else if (msg.error == "INSUFFICIENT_FUNDS")
            {
                // For sponsors, missing funds always shows the gold popup with hard currency.
                ShowMissingGoldPopup();
            }
            else if (msg.error == "SPONSOR_LOCKED")
            {
                ShowSponsorLockedPopup(msg.driver, msg.weightId, msg.sponsorId);
            }
            else if (msg.error == "POWERITEM_ALREADY_ACTIVE")
            {
                ShowSponsorAlreadyActivePopup();
            }
        }

        private void ShowPowerUpConfirmation(BuySponsorMsg.Failure msg)
        {
            UI_Shop_PackElement elem = (UI_Shop_PackElement)msg.originalSender;
            elem.ShowConfirm();
        }

        private void ShowSponsorAlreadyActivePopup()
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("SponsorLockedPopup"); 
            info.TitleId = "UI_DWeb_Powerup_Already_Active_Title";
            info.MessageId = "UI_Dweb_Sponsor_Already_Active_Desc";

            // The title shown comes from whatever item UserAccount reports as active for the
            // argument -1; it is localized and stored under the SPONSOR tag for the popup message.
            string powerupLocaId = UserAccount.GetActivePowerItemInCategory(-1).LocalizedTitleId;

            string powerupString = LocalizationService.GetLocalizedText(powerupLocaId);

            LocaStorage.SetLocaTag("SPONSOR", powerupString);

            // Both sponsor popups are shown for the DarkWeb menu state and have one button that
            // only closes the popup.
            PopupSystem.ShowPopup(info, MenuStateId.DarkWeb, (popup) =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() => { myPopup.Close(); });
            });
        }

        /// <summary>
        /// Chooses the message id from the sponsor id. Several sponsors share one message, and an
        /// id with no case keeps the message id of the predefined popup info. The driver and weight
        /// ids are localized into the BOSSNAME and ZONEWEIGHT tags that the message text can use.
        /// </summary>
        private void ShowSponsorLockedPopup(string driverId, string weightId, string sponsorId)
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("SponsorLockedPopup"); 
            info.TitleId = "UI_DWeb_Sponsor_Popup_Title";

            switch (sponsorId)
            {
                case "PipsqueakInvestmentsInc":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
                    break;
                case "WadEmbiggeningLtd":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss2";
                    break;
                case "TheInternationalLaunderingCo":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss3";
                    break;
                case "GrossProfitInc":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_Race";
                    break;
                case "MagNuMoney":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
                    break;
                case "GlobalDominationCorp":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss2";
                    break;
                case "HumungousCo":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss3";
                    break;
                case "WanKingTakeaway":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
                    break;
                case "BigDickBurgers":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
                    break;
                case "Bazookas":
                    info.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
                    break;
            }

            string driverName = LocalizationService.GetLocalizedText(driverId);
            string zoneName = LocalizationService.GetLocalizedText(weightId);

            LocaStorage.SetLocaTag("BOSSNAME", driverName);
            LocaStorage.SetLocaTag("ZONEWEIGHT", zoneName);

            PopupSystem.ShowPopup(info, MenuStateId.DarkWeb, (popup) => 
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener( () => {myPopup.Close();}  );
            });
        }

        private void ShowMissingGoldPopup()
        {
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            info.TitleId = "UI_MissingGold_Title";
            info.MessageId = "UI_MissingGold_Msg";

            ShowPopup(CurrencyId.HardCurrency, info);
        }

        /// <summary>
        /// Button 0 closes the popup and jumps to the Gold category so the player can buy currency;
        /// button 1 only closes it. The popup must therefore have at least two buttons.
        /// </summary>
        private void ShowPopup(CurrencyId currId, PopupInfo info)
        {
            PopupSystem.ShowPopup(info, MenuStateId.Shop, (popup) =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[1].onClick.AddListener(() => { myPopup.Close(); });
                myPopup.Buttons[0].onClick.AddListener(() => { myPopup.Close(); JumpToCategory(ShopCategories.Gold); });
            });

        }

        /// <summary>
        /// Must be paired with DisconnectEvents, since the messenger tokens are overwritten here
        /// and only the most recent ones can be unsubscribed.
        /// </summary>
        public void ConnectEvents()
        {
            UI_Shop.OnShow += Setup;
            UI_Shop.RefreshSpecialOffer += RefreshSpecialOffer;

            PageDragSnap.OnSnapToPage += HandleSnapToPage;

            CurrencyIconPressedToken = MessengerHub.Subscribe<ShopTopCurrencyIconPressedMessage>(ChangeShopCategory);

            BuySponsorToken = MessengerHub.Subscribe<BuySponsorMsg.Success>( UpdateSponsorState );
            BuySponsorFailToken = MessengerHub.Subscribe<BuySponsorMsg.Failure>( SponsorUnlockFailed );

            BuyPowerupsToken = MessengerHub.Subscribe<BuyPowerUpMsg.Success>( UpdatePowerupState );
            BuyPowerupsFailToken = MessengerHub.Subscribe<BuyPowerUpMsg.Failure>( PowerupPurchaseFailed );
          
        }

        /// <summary>
        /// Removes the Featured page and its map entries, shifts every remaining category's first
        /// page down by one, and disables the Featured button. The Featured button index 0 is used
        /// as the page index, which matches the first Featured page that FillPages places at page
        /// 0. For example, Powerups starting at page 1 moves to page 0.
        /// </summary>
        private void RefreshSpecialOffer()
        {
            int buttonIndex = GetButtonIndexByCategory(ShopCategories.Featured);
            // List.Remove drops only the first Featured entry of CategoryMapping.
            CategoryMapping.Remove(ShopCategories.Featured);
            CategoryToFirstPageMapping.Remove(ShopCategories.Featured);

            List<ShopCategories> keys = CategoryToFirstPageMapping.Keys.ToList();

            foreach (ShopCategories category in keys)
            {
                CategoryToFirstPageMapping[category] = CategoryToFirstPageMapping[category] - 1;
            }

            PageDragSnap.RemovePage(buttonIndex);
            HappyButton button = CateogryButtons[buttonIndex];
            button.interactable = false;

            // Waiting one frame in Co_WaitToJump lets the jump run after this frame's page removal
            // instead of in the same call.
            StartCoroutine(Co_WaitToJump(ShopCategories.Powerups));
        }

        private IEnumerator Co_WaitToJump(ShopCategories category)
        {
            yield return null;
            JumpToCategory(category);
        }

        private void UpdatePowerupState(BuyPowerUpMsg.Success obj)
        {
            UI_Shop.PowerupPurchased();
        }

        public void DisconnectEvents()
        {
            UI_Shop.OnShow -= Setup;

            PageDragSnap.OnSnapToPage -= HandleSnapToPage;

            // Detaches the selection handler from every page currently in the pager; the `as` cast
            // means each page is expected to be a UI_Shop_PageBase.
            foreach (UI_SinglePage page in PageDragSnap.Pages)
            {
                (page as UI_Shop_PageBase).OnVirtualGoodSelected -= HandleSelectedVirtualGood;
            }

            if (CurrencyIconPressedToken != null) { MessengerHub.Unsubscribe<ShopTopCurrencyIconPressedMessage>(CurrencyIconPressedToken);}
            if (BuySponsorToken != null) { MessengerHub.Unsubscribe<BuySponsorMsg.Success>(BuySponsorToken); }
            if (BuySponsorFailToken != null) { MessengerHub.Unsubscribe<BuySponsorMsg.Failure>(BuySponsorFailToken); }
            if (BuyPowerupsToken != null) { MessengerHub.Unsubscribe<BuyPowerUpMsg.Success>(BuyPowerupsToken); }
            if (BuyPowerupsFailToken != null) { MessengerHub.Unsubscribe<BuyPowerUpMsg.Failure>(BuyPowerupsFailToken); }
        }

        /// <summary>
        /// Called by the pager on every snap. For Powerups it derives the sub-page from the
        /// distance to the category's first page; e.g. with Powerups starting at page 1, page 3
        /// gives subPage 2 and the ids UI_SHOP_POWERUPS_CATEGORY3_DESC/_TITLE. The category
        /// highlight changes only when the category changes, and the arrow buttons follow the
        /// pager's limits.
        /// </summary>
        private void HandleSnapToPage(int newPageIndex)
        {
            ShopCategories category = GetShopCategoryByPage(newPageIndex);

            if (category == ShopCategories.Powerups)
            {
                int firstPageInCategory = GetFirstPageOfCategory(category);
                int subPage = newPageIndex - firstPageInCategory;

                CurrentPowerupsCategory = subPage + 1;

                PowerupsDescText.SetTextId("UI_SHOP_POWERUPS_CATEGORY" + CurrentPowerupsCategory + "_DESC");
                PowerupsTitleText.SetTextId("UI_SHOP_POWERUPS_CATEGORY" + CurrentPowerupsCategory + "_TITLE");
            }
            else
            {
                CurrentPowerupsCategory = -1;
            }

            if (category != CurrentShopCategory)
            {
                SelectCategory(category);
            }

            LeftButton.interactable = PageDragSnap.CanGoLeft;
            RightButton.interactable = PageDragSnap.CanGoRight;
        }
      
        /// <summary>
        /// Shows the predefined FeatureLocked popup for the Menu game state with a single close
        /// button.
        /// </summary>
        public void ClickAlt()
        {
            PopupSystem.ShowPopup<GameStateId>("FeatureLocked", GameStateId.Menu, (popup) =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() => { myPopup.Close(); });
            });
        }
     

        /// <summary>
        /// Buttons are disabled before the purchase starts, so the player cannot send a second
        /// purchase while this one is in progress.
        /// </summary>
        private void HandleSelectedVirtualGood(string shortCode)
        {
                   
            UI_Shop.DisableUIButtons();
            UI_Shop.BuyVirtualGood(shortCode); 
        }

        /// <summary>
        /// The message content is ignored; pressing the currency icon always returns to UI_Shop's
        /// default category.
        /// </summary>
        private void ChangeShopCategory(ShopTopCurrencyIconPressedMessage msg)
        {
            JumpToCategory(UI_Shop.DefaultCategory);
        }


        private ShopCategories GetShopCategoryByPage(int newPageIndex)
        {
            // Any index outside the built map, or a map not yet built, falls back to Powerups
            // instead of throwing.
            if (CategoryMapping == null || (newPageIndex >= CategoryMapping.Count) || (newPageIndex < 0) || CategoryMapping.Count == 0)
            {
                  return ShopCategories.Powerups;
            }
            return CategoryMapping[newPageIndex];
        }

        /// <summary>
        /// Turns off every title animator bool, then turns on the one named after the category, so
        /// exactly one of the four title states is active; the same goes for the button highlight.
        /// </summary>
        private void SelectCategory(ShopCategories pageCategory)
        {
            SetAllTitleBools(false);
            // The animator parameter names must match the ShopCategories enum names, because
            // ToString() is used as the key.
            TitleAnimator.SetBool(pageCategory.ToString(), true);

            UnhighlightAllButtons();
            int buttonIndex = GetButtonIndexByCategory(pageCategory);

            if (m_highlightSelectedCategory){
                CateogryButtons[buttonIndex].Highlight(true);
            }          

            CurrentShopCategory = pageCategory;
        }

        private void SetAllTitleBools(bool state)
        {
            TitleAnimator.SetBool(ShopCategories.Featured.ToString(), state);
            TitleAnimator.SetBool(ShopCategories.Powerups.ToString(), state);
            TitleAnimator.SetBool(ShopCategories.Gold.ToString(), state);
            TitleAnimator.SetBool(ShopCategories.Sponsors.ToString(), state);
        }

        private void UnhighlightAllButtons()
        {
            for (int i = 0; i < CateogryButtons.Count; i++)
            {
                CateogryButtons[i].Unhighlight();
            }
        }

        /// <summary>
        /// The button order in CateogryButtons must be Featured, Powerups, Sponsors, Gold; any
        /// other category throws.
        /// </summary>
        private int GetButtonIndexByCategory(ShopCategories pageCategory)
        {
            switch (pageCategory)
            {
                case ShopCategories.Featured:
                    return 0;
                case ShopCategories.Powerups:
                    return 1;
                case ShopCategories.Sponsors:
                    return 2;
                case ShopCategories.Gold:
                    return 3;
                default:
                    throw new System.Exception("Unhandled shop category: " + pageCategory);
            }
        }

        /// <summary>
        /// Highlighting comes first, then the pager moves; the snap that follows finds
        /// CurrentShopCategory already set and does not select again.
        /// </summary>
        private void JumpToCategory(ShopCategories category)
        {
            SelectCategory(category);
            SelectFirstPageOfCategory(category);
        }

        private void SelectFirstPageOfCategory(ShopCategories category)
        {
            int firstPage = GetFirstPageOfCategory(category);
            PageDragSnap.SelectPage(firstPage, false);
        }

        /// <summary>
        /// Returns 0 before FillPages has run. After that, only categories present in the map have
        /// keys, and any other category throws KeyNotFoundException. An empty category's entry
        /// points at the page where the next category starts.
        /// </summary>
        public int GetFirstPageOfCategory(ShopCategories category)
        {
            if (CategoryToFirstPageMapping == null) { return 0; }
            return CategoryToFirstPageMapping[category];
        }

        /// <summary>
        /// UI INPUT BUTTON LISTENERS
        /// </summary>
        public void RightButtonClicked()
        {
            // Bounds are handled by the pager; the arrow buttons' interactable state is set from
            // CanGoLeft/CanGoRight in HandleSnapToPage.
            PageDragSnap.SelectNextPage();
        }

        public void LeftButtonClicked()
        {
            PageDragSnap.SelectPreviousPage();
        }

        public void FeatureButtonClicked()
        {
            JumpToCategory(ShopCategories.Featured);
        }

        public void SponsorsButtonClicked()
        {
            JumpToCategory(ShopCategories.Sponsors);
        }

        public void PowerupsButtonClicked()
        {
            JumpToCategory(ShopCategories.Powerups);
        }

        public void GoldButtonClicked()
        {
            JumpToCategory(ShopCategories.Gold);
        }
        /// <summary>
        /// UI Pagination Stuffs
        /// </summary>
        private void FillCategoryFromPackageList(List<ShopPackData> packageList, ShopCategories shopCategory, int elementsPerPage, HappySpriteDictionary dictionary)
        {
            int packCounter = 0;
            int elementCounter = GetElementCounterFromPackCounter(packCounter, elementsPerPage);

            UI_Shop_PageBase uiPage = null;

            // Add throws on a duplicate key, so each category can be filled only once per build of
            // the maps.
            CategoryToFirstPageMapping.Add(shopCategory, CategoryMapping.Count);

            foreach (ShopPackData pack in packageList)
            {
                if (pack.ShopCategory != shopCategory) { continue; }

                // packCounter counts only matching packs, so slots stay contiguous even when other
                // categories' packs are mixed into the list. For example, with 3 per page the
                // fourth gold pack gets slot 0 and opens a second page.
                elementCounter = GetElementCounterFromPackCounter(packCounter, elementsPerPage);

                if (elementCounter == 0)
                {
                    GameObject page = null;

                    if (pack.ShopCategory == ShopCategories.Featured)
                    {
                        page = AssetProvider.Instantiate(SHOP_SPECIALS_PAGE_ASSET_ID, GetType());
                    }
                    else
                    {
                        page = AssetProvider.Instantiate(SHOP_ELEMENT_ASSET_ID, GetType());
                    }
                   
                    uiPage =  PageDragSnap.AddPage(page) as UI_Shop_PageBase;
                    uiPage.OnVirtualGoodSelected += HandleSelectedVirtualGood;

                    CategoryMapping.Add(shopCategory);
                }

                // The page receives the whole unfiltered list along with the pack and its slot.
                uiPage.SetupElement(elementCounter, pack, packageList, dictionary);
                packCounter++;
            }

            if (packCounter == 0)
            {
                int buttonIndex = GetButtonIndexByCategory(shopCategory);
                HappyButton button = CateogryButtons[buttonIndex];
                button.interactable = false;
            }


        }

        /// <summary>
        /// Works like FillCategoryFromPackageList, but every item in the list is placed, with no
        /// category filter, and all pages use the power-items prefab. For example, 5 items at 2 per
        /// page land in slots 0,1,0,1,0 across 3 pages.
        /// </summary>
        private void FillCategoryFromPowerupItems(List<IPowerItemInfo> powerItemsList, ShopCategories shopCategory, int elementsPerPage, HappySpriteDictionary dictionary)
        {
            int packCounter = 0;
            int elementCounter = GetElementCounterFromPackCounter(packCounter, elementsPerPage);

            UI_Shop_PageBase uiPage = null;

            CategoryToFirstPageMapping.Add(shopCategory, CategoryMapping.Count);

            foreach (IPowerItemInfo powerItem in powerItemsList)
            {

                elementCounter = GetElementCounterFromPackCounter(packCounter, elementsPerPage);

                if (elementCounter == 0)
                {
                    GameObject page = null;

                     page = AssetProvider.Instantiate(SHOP_POWER_ITEMS_PAGE_ASSET_ID, GetType());

                    uiPage = PageDragSnap.AddPage(page) as UI_Shop_PageBase;
                    uiPage.OnVirtualGoodSelected += HandleSelectedVirtualGood;

                    CategoryMapping.Add(shopCategory);
                }
                //if tut mode - do tut effects. 
                if (UI_Shop.InTutorialMode)
                {
                    if (powerItem.Id == "Turbo")
                    {
                        UI_Shop.AddCanvasGroupToScreenElementsList(((UI_Shop_SinglePage)(object)uiPage).GetTutorialArrowReference(elementCounter), "ARROW_TURBO");
                        UI_Shop.AddButtonToScreenElementsList(((UI_Shop_SinglePage)(object)uiPage).GetBuyButtonReference(elementCounter), "BUY_TURBO_BTN");
                    }
                    else if (powerItem.Id == "TheDisiniterestedCompany")
                    {
                        UI_Shop.AddCanvasGroupToScreenElementsList(((UI_Shop_SinglePage)(object)uiPage).GetTutorialArrowReference(elementCounter), "ARROW_SPONSOR");
                        UI_Shop.AddButtonToScreenElementsList(((UI_Shop_SinglePage)(object)uiPage).GetBuyButtonReference(elementCounter), "BUY_SPONSOR_BTN");
                    }
                }

                uiPage.SetupElement(elementCounter, powerItem, powerItemsList, dictionary);
                packCounter++;
            }

            if (packCounter == 0)
            {
                int buttonIndex = GetButtonIndexByCategory(shopCategory);
                HappyButton button = CateogryButtons[buttonIndex];
                button.interactable = false;
            }


        }


        /// <summary>
        /// Integer division gives the zero-based page of a pack within its category; e.g. pack 5 at
        /// 2 per page is on page 2. elementsPerPage must be positive, as zero throws
        /// DivideByZeroException.
        /// </summary>
        private int GetPageCounterFromPackCounter(int packCounter, int elementsPerPage)
        {
            return packCounter / elementsPerPage;
        }

        /// <summary>
        /// The remainder gives the slot on the page; 0 means the pack starts a new page. For
        /// example, 4 % 3 = 1 is the second slot of the second page.
        /// </summary>
        private int GetElementCounterFromPackCounter(int packCounter, int elementsPerPage)
        {
            return packCounter % elementsPerPage;
        }
    }
}
