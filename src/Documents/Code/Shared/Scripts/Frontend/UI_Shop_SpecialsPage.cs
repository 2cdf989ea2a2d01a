/*
 * Shop page for one special offer. SetupElement fills the name, description, icon and contents
 * texts from a ShopPackData. When a linked pack is named, it also shows the old price, the new
 * price and the saving, taken from the two packs' currency costs. Update counts down to the
 * offer's end time and disables the buy button once the time has passed. A click goes through the
 * OnClick delegate to the base class's OnVirtualGoodSelected with the offer's short code, and that
 * handler is only attached after Init runs. UI_SinglePage is a separate MonoBehaviour with empty
 * virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Happy.UI;
using Zenject;
using Happy.Localization;
using Happy.Messages;

namespace Crashers
{
    public class UI_Shop_SpecialsPage : UI_Shop_PageBase
    {
        public HappyButton BuyButton;

        [SerializeField] private Transform m_contents;
        [SerializeField] private LocalizedText m_offerNameText;
        [SerializeField] private LocalizedText m_offerDescriptionText;
        [SerializeField] private HappySpriteSelector m_iconSprite;
        [SerializeField] private LocalizedText m_offerContentsNameText;
        [SerializeField] private HappyText m_offerContentsDescriptionText;
        [SerializeField] private HappyText m_savingsAmountText;
        [SerializeField] private HappyText m_priceText;
        [SerializeField] private HappyText m_oldPriceText;
        [SerializeField] private UI_HighlightStar m_highlightStar;

        [Inject] private ILocalizationService LocalizationService;
        [Inject] private UserAccount UserAccount;
        [Inject] private IHappyMessengerHub MessageHub;

        /// <summary>
        /// Set in Setup; used both as the purchase code and as the id checked against the seen
        /// special offers.
        /// </summary>
        [SerializeField] private string m_shortCode;

        /// <summary>
        /// Latches to true once the end time passes, after which Update does nothing; nothing in
        /// this class clears it.
        /// </summary>
        public bool TimeExpired;
        public HappyText Timer;

        /// <summary>
        /// Starts as an empty delegate, so Click can invoke it before any handler is added.
        /// </summary>
        public System.Action OnClick = delegate { };

        public DateTime OfferEndsAt { get; private set; }

        public override void Init()
        {
            // Each Init call adds another subscription, which OnDestroy removes once.
            OnClick += PurchaseButtonClicked;
            Vector3 tempPos = m_contents.transform.localPosition;
            // Only z is reset, so the contents keep their x and y but sit at depth 0 locally.
            tempPos.z = 0;
            m_contents.transform.localPosition = tempPos;
        }

        public void Click()
        {
            OnClick();
        }

        protected override void OnDestroy()
        {
            OnClick -= PurchaseButtonClicked;
        }

        public override void SetupElement(int elementIndex, ShopPackData data, List<ShopPackData> packageList, HappySpriteDictionary dictionary)
        {
            base.SetupElement(elementIndex, data, packageList, dictionary);
            Setup(data, packageList);
        }

        private void ShowHighlightStar(string offerId)
        {
            bool isSeen = false;

            // A null seen-list counts as not seen, so the star is shown.
            if (UserAccount.SpecialOffersSeen != null)
            {
                foreach (SeenSpecialOfferData seenOffer in UserAccount.SpecialOffersSeen)
                {
                    if (offerId == seenOffer.SpecialOfferId)
                    {
                        isSeen = true;
                        break;
                    }
                }
            }

            if (isSeen)
            {
                m_highlightStar.Hide();
            }
            else
            {
                m_highlightStar.Show();
                // The first display of an unseen offer shows the star and publishes a message to
                // mark the offer as seen.
                MessageHub.Publish(new MarkShopSpecialOfferAsSeenMsg(this, offerId));
            }
        }

        private void Setup(ShopPackData data, List<ShopPackData> packageList)
        {
            System.DateTime epoch = new System.DateTime(1970, 1, 1);
            // EndTime is in milliseconds since 1970-01-01 and is later compared against
            // DateTime.UtcNow; for example, 86,400,000 ms gives 1970-01-02 00:00.
            OfferEndsAt = epoch.AddMilliseconds(data.EndTime);
            m_shortCode = data.VirtualGoodShortCode;
            ShowHighlightStar(m_shortCode);

            m_offerNameText.TextID = data.PackNameLocaId;
            m_offerDescriptionText.TextID = data.PackDescriptionLocaId;

            if (m_iconSprite.IconDictionary.HasSprite(data.PackImgId))
            {
                m_iconSprite.SetInstant(data.PackImgId);
            }
            else
            {
                // An icon id that is missing from the dictionary falls back to the sprite
                // registered as "missing".
                m_iconSprite.SetInstant("missing");
            }

            m_offerContentsNameText.TextID = data.PackContentsNameLocaId;
            m_offerContentsDescriptionText.text = LocalizationService.GetLocalizedText(data.PackContentsDescriptionLocaId);

            string linkedShortCode = data.LinkedDiscountedVirtualGoodShortCode;

            // Only an offer that names a linked, non-discounted pack gets price, saving and
            // old-price texts.
            if (linkedShortCode != string.Empty)
            {
                ShopPackData linkedPackData = packageList != null ? packageList.Find(pack => pack != null && pack.VirtualGoodShortCode == linkedShortCode) : null;

                if (linkedPackData == null)
                {
                    Debug.LogError("No pack data with the short code " + linkedShortCode + " was found.");
                    // Leaving here skips the price texts and the buy-button highlight below.
                    return;
                }

                string originalCost = linkedPackData.CurrencyCost;
                string finalCost = data.CurrencyCost;
                string currencyCod = linkedPackData.CurrencyCode;

                // Both cost strings are rewritten in place through ref before being parsed.
                CurrencyStripper.StripCurrencyConvertToFloat(ref originalCost);
                CurrencyStripper.StripCurrencyConvertToFloat(ref finalCost);

                float originalPrice;
                float finalPrice;

                // The invariant culture means a dot is the decimal separator; a failed parse
                // leaves the price at 0.
                float.TryParse(originalCost, NumberStyles.Float, CultureInfo.InvariantCulture, out originalPrice);
                float.TryParse(finalCost, NumberStyles.Float, CultureInfo.InvariantCulture, out finalPrice);

                originalPrice = (float)System.Math.Round(originalPrice, 2);
                finalPrice = (float)System.Math.Round(finalPrice, 2);

                // Example: original 9.99 and final 4.99 give a saving of 5.00, and all three
                // amounts are formatted with the linked pack's currency code.
                float savings = originalPrice - finalPrice;

                m_priceText.text = CurrencyStripper.GetLocalisedPrice(currencyCod, finalPrice);
                m_savingsAmountText.text = CurrencyStripper.GetLocalisedPrice(currencyCod, savings);
                m_oldPriceText.text = CurrencyStripper.GetLocalisedPrice(currencyCod, originalPrice);
            }

            BuyButton.Highlight(true);
        }

        public void Update()
        {
            if (TimeExpired)
            {
                return;
            }

            if (OfferEndsAt < DateTime.UtcNow)
            {
                // Shows zero once the end has passed, and the button is disabled before the latch
                // is set.
                Timer.text = "00:00:00";
                DisableBuyButton();
                TimeExpired = true;
            }
            else
            {
                TimeSpan deltaTime = OfferEndsAt - DateTime.UtcNow;

                // Hours come from TotalHours, so they can exceed 24; for example, 1 day 2 h 5 m 3
                // s shows "26:05:03".
                Timer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)deltaTime.TotalHours, deltaTime.Minutes, deltaTime.Seconds);
            }
        }

        private void DisableBuyButton()
        {
            BuyButton.interactable = false;
        }

        private void PurchaseButtonClicked()
        {
            // Sends the short code stored by Setup to the base page's selection handler.
            OnVirtualGoodSelected(m_shortCode);
        }
    }

    /// <summary>
    /// Empty virtual Init, OnDestroy and UpdateUI hooks for subclasses to override.
    /// </summary>
    public class UI_SinglePage : MonoBehaviour
    {
        public virtual void Init()
        {

        }

        protected virtual void OnDestroy()
        {

        }

        public virtual void UpdateUI()
        {

        }
    }
}
