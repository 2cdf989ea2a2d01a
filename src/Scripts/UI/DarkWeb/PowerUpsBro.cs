/*
 * Shows the dark-web power-up tab. On Show it reads the account's available power-ups, attaches
 * any matching discount offer to each one, subscribes to purchase result messages and builds the
 * list through the base tab. Buying publishes a BuyPowerUpMsg, and the result comes back as a
 * Success or Failure message on the hub. Success reloads the power-ups from the account, raises
 * OnPowerupPurchased and refreshes the rows. Failure refreshes the cached list and may open a
 * popup for missing currency or for a category that is already active. Show and Hide come in
 * pairs, because Hide is what removes the hub subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Crashers.GameStates.Menu;

using Happy.Localization;
using Happy.Messages;

using Foundation;

using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Zenject;


namespace Crashers.UI.DarkWeb
{
    public class PowerUpsBro : UI_DarkwebPowerItemTab, IUITab
    {
        #region Inject Dependencies

        [Inject] private UserAccount UserAccount;
        [Inject] private IHappyMessengerHub MessageHub;
        [Inject] private PopupSystemUtils PopupUtils;
        [Inject] private IPopupSystem PopupSystem;
        /// <summary>
        /// Injected with the same contract as MessageHub; only the delayed change to the shop state
        /// is published through this one.
        /// </summary>
        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private ILocaTagStorage LocaStorage;
        [Inject] private ILocalizationService LocalizationService;

        #endregion

        /// <summary>
        /// Returned by GetAssetId so the base tab knows which asset to instantiate for each list
        /// row.
        /// </summary>
        private const string LIST_ELEMENT_ASSET_ID = "DarkWebPowerupElement";
        /// <summary>
        /// These tokens are non-null only between ConnectEventMessages and DisconnectEventMessages,
        /// and they are what unsubscribing needs.
        /// </summary>
        private HappyMessageSubscriptionToken BuyPowerupSuccessToken;
        private HappyMessageSubscriptionToken BuyPowerupFailedToken;

        private const string LOG_TAG = "PowerUpsBro";

        /// <summary>
        /// Read only in Show, so an offer list assigned through PowerUpOfferData takes effect the
        /// next time the tab is shown.
        /// </summary>
        private List<DarkwebPowerItemOfferData> m_powerUpOfferData =new List<DarkwebPowerItemOfferData>();

        /// <summary>
        /// Write-only, and it replaces the whole offer list rather than merging into it.
        /// </summary>
        public List<DarkwebPowerItemOfferData> PowerUpOfferData
        {
            set { m_powerUpOfferData = value; }
        }

        // Delegates for Actions
        public event Action OnPowerupPurchased = delegate { };

        // List items for quick refresh
        List<IPowerItemInfo> AvailablePowerUps;

        /// <summary>
        /// Matching is a linear search for each power-up, and the first offer with the same id
        /// wins. Take power-ups A, B and C with offers for A and C: B gets null, which also clears
        /// any discount it had from an earlier Show.
        /// </summary>
        public void Show()
        {
            AvailablePowerUps =
                this.UserAccount.AvailablePowerUps.Cast<IPowerItemInfo>().ToList();


            foreach (var powerUpElement in AvailablePowerUps)
            {
                DarkwebPowerItemOfferData discountOfferData = null;
                foreach (var offerData in m_powerUpOfferData)
                {
                    if (offerData.PowerItemId == powerUpElement.Id)
                    {
                        discountOfferData = offerData;
                        break;
                    }
                }
                powerUpElement.DiscountOfferData = discountOfferData;
            }


            gameObject.SetActive(true);

            // Subscriptions exist only while the tab is shown, so purchase results that arrive
            // while it is hidden are not handled here.
            ConnectEventMessages();

            UpdateUIList(AvailablePowerUps);
        }

        public void Hide()
        {
            DisconnectEventMessages();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// The base implementation runs first. The item must then be a PowerUpInfo; otherwise an
        /// InvalidCastException is thrown before anything is published. The quantity in the message
        /// is always one.
        /// </summary>
        protected override void BuyItem(IPowerItemInfo itemInfo, CurrencyId currencyId)
        {
            base.BuyItem(itemInfo, currencyId);

            PowerUpInfo powerUp = itemInfo as PowerUpInfo;
            if (powerUp == null)
                throw new System.InvalidCastException(
                    "Argument is no valid PowerUpInfo.");

            MessageHub.Publish(new BuyPowerUpMsg(this, powerUp, currencyId, 1));
        }

        protected override string GetAssetId()
        {
            return LIST_ELEMENT_ASSET_ID;
        }

        /// <summary>
        /// Reads the account again rather than editing the cached list, so the list matches the
        /// account after the purchase. Listeners hear OnPowerupPurchased before the rows are
        /// refreshed.
        /// </summary>
        private void PowerupPurchased(BuyPowerUpMsg.Success msg)
        {
            this.AvailablePowerUps =
                this.UserAccount.AvailablePowerUps.Cast<IPowerItemInfo>().ToList();

            this.OnPowerupPurchased();
            this.RefreshPowerItems(this.AvailablePowerUps);
        }

        /// <summary>
        /// Refreshes with the cached list, which has not changed since the last Show or success.
        /// Error strings are compared exactly, and any other error only refreshes.
        /// </summary>
        private void PowerupPurchaseFailed(BuyPowerUpMsg.Failure msg)
        {
            this.RefreshPowerItems(this.AvailablePowerUps);

            if (msg.error == "INSUFFICIENT_FUNDS")
            {
                // Handle insufficient funds here
                if (msg.CurrencyId == CurrencyId.SoftCurrency)
                {
                    // Soft currency gets the credits popup, and every other currency is treated as
                    // hard currency and gets the gold popup.
                    ShowMissingCreditsPopup(CurrencyId.SoftCurrency);
                }
                else
                {
                    ShowMissingGoldPopup(CurrencyId.HardCurrency);
                }
            }

            if (msg.error == "CATEGORY_ALREADY_ACTIVE")
            {
                ShowCategoryAlreadyActivePopup(msg.PowerUp);
            }
        }

        /// <summary>
        /// Reuses the predefined SponsorLockedPopup with its own title and message ids. The
        /// localized title of the power-up already active in the same category is stored under the
        /// POWERUP loca tag before the popup is shown. Its first button only closes the popup.
        /// </summary>
        private void ShowCategoryAlreadyActivePopup(PowerUpInfo powerUp)
        {
            PopupInfo popupInfo = this.PopupSystem.GetPredefinedPopupInfo("SponsorLockedPopup");
            popupInfo.TitleId = "UI_DWeb_Powerup_Already_Active_Title";
            popupInfo.MessageId = "UI_Dweb_Powerup_Already_Active_Desc";
            string activePowerUpId =
                this.UserAccount.GetActivePowerItemInCategory(powerUp.Category).LocalizedTitleId;
            string substitutedTag = this.LocalizationService.GetLocalizedText(activePowerUpId);
            this.LocaStorage.SetLocaTag("POWERUP", substitutedTag);

            this.PopupSystem.ShowPopup<MenuStateId>(popupInfo,
                MenuStateId.DarkWeb,
                (UIPopupBase popup) =>
                {
                    UIPopupButtonText myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[0].onClick.AddListener(() =>
                    {
                        myPopup.Close();
                    });
                },
                null);
        }

        /// <summary>
        /// Both missing-currency popups use the CurrencyMissingPopup layout and differ only in
        /// their title and message ids.
        /// </summary>
        private void ShowMissingGoldPopup(CurrencyId currId)
        {
            PopupInfo popupInfo = this.PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            popupInfo.TitleId = "UI_MissingGold_Title";
            popupInfo.MessageId = "UI_MissingGold_Msg";
            ShowPopup(currId, popupInfo);
        }

        private void ShowMissingCreditsPopup(CurrencyId currId)
        {
            PopupInfo popupInfo = this.PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
            popupInfo.TitleId = "UI_MissingCredits_Title";
            popupInfo.MessageId = "UI_MissingCredits_Msg";
            ShowPopup(currId, popupInfo);
        }

        /// <summary>
        /// Button 1 only closes the popup, while button 0 closes it and then heads to the shop. The
        /// cast to UIPopupButtonText and the two indexes mean the predefined layout must provide at
        /// least two buttons.
        /// </summary>
        private void ShowPopup(CurrencyId currId, PopupInfo info)
        {
            this.PopupSystem.ShowPopup<MenuStateId>(info,
                MenuStateId.DarkWeb,
                (UIPopupBase popup) =>
                {
                    UIPopupButtonText myPopup = popup as UIPopupButtonText;
                    myPopup.Buttons[1].onClick.AddListener(() =>
                    {
                        myPopup.Close();
                    });
                    myPopup.Buttons[0].onClick.AddListener(() =>
                    {
                        myPopup.Close();
                        GotoShop(currId);
                    });
                },
                null);
        }

        /// <summary>
        /// The category is written to the account before the coroutine starts, so it is already set
        /// when the state change is published a second later.
        /// </summary>
        private void GotoShop(CurrencyId currId)
        {
            this.UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;
            Task.StartCoroutineAsTask(Co_WaitBeforeGoingToShop(), string.Empty);
        }

        private void ConnectEventMessages()
        {
            this.BuyPowerupSuccessToken = this.MessageHub.Subscribe<BuyPowerUpMsg.Success>(this.PowerupPurchased);
            this.BuyPowerupFailedToken = this.MessageHub.Subscribe<BuyPowerUpMsg.Failure>(this.PowerupPurchaseFailed);
        }

        /// <summary>
        /// The null checks let Hide run even if nothing was subscribed, and clearing the tokens
        /// makes a second call do nothing.
        /// </summary>
        private void DisconnectEventMessages()
        {
            if (this.BuyPowerupSuccessToken != null)
            {
                this.MessageHub.Unsubscribe<BuyPowerUpMsg.Success>(this.BuyPowerupSuccessToken);
                this.BuyPowerupSuccessToken = null;
            }

            if (this.BuyPowerupFailedToken != null)
            {
                this.MessageHub.Unsubscribe<BuyPowerUpMsg.Failure>(this.BuyPowerupFailedToken);
                this.BuyPowerupFailedToken = null;
            }
        }

        /// <summary>
        /// Waits one second of scaled game time, then publishes the menu-state change to Shop.
        /// </summary>
        private IEnumerator Co_WaitBeforeGoingToShop()
        {
            yield return new WaitForSeconds(1.0f);
            this.MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true, false));
        }
    }
}
