/*
 * Shows a timed boss offer. SetupOffer is not called from Init. It turns the account's offer end
 * time into OfferEndsAt, stores the offered pack's cash and price as localization tags, and fills
 * the offer text. Update counts down every frame until that time passes, then shows zeros,
 * disables the second button and stops.
 */
using Happy;
using Happy.Random;
using Happy.UI;
using Happy.Localization;
using Happy.Notification;
using Happy.Storage;
using Happy.Store;
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenject;

namespace Crashers
{
	public class UIPopupBossSpecial : UIPopupButtonText {

		[Inject]
		private UserAccount UserAccount;

		[Inject]
		private IPopupSystem PopupSystem;

		[Inject]
		public ILocalizationService LocalizationService;

		[Inject]
		public ILocaTagStorage LocaTagStorage;

		[SerializeField]
		public HappyText OfferText;

		[SerializeField]
		public HappyText TimeRemaining;

		private DateTime OfferEndsAt;
		private float OfferEnd;

		public ShopPackDataProvider ShopData;

		public bool TimeExpired;

		public override void Init( PopupInfo popupInfo )
		{
			base.Init( popupInfo );
		}

		public void SetupOffer()
		{
			DateTime epoch = new DateTime(1970, 1, 1);
			// EndTime is read as milliseconds since 1970-01-01; for example, 3600000 gives 01:00
			// on that day. Update compares the result with DateTime.UtcNow.
			OfferEndsAt = epoch.AddMilliseconds(this.UserAccount.BossOffer.EndTime);

			ShopPackData data = ShopData.GetShopPackDataForShortCode(this.UserAccount.BossOffer.OfferId);

			int offeringCash = data.CurrencyReward.SoftCurrency;
			string offeringPrice = data.CurrencyCostsWithSymbol;

			// The tags are set before the text is fetched so the localized offering string can use
			// them.
			LocaTagStorage.SetLocaTag("UI_BOSS_OFFER_OFFERING_CASH", offeringCash.ToString());
			LocaTagStorage.SetLocaTag("UI_BOSS_OFFER_OFFERING_PRICE", offeringPrice);

			OfferText.text = LocalizationService.GetLocalizedText("UI_BOSS_OFFER_OFFERING");
		}

		public void Update()
		{
			if(TimeExpired)
				return;

			// Before SetupOffer runs, OfferEndsAt holds DateTime's default minimum value, so the
			// first Update marks the offer expired.
			if(OfferEndsAt < DateTime.UtcNow)
			{
				TimeRemaining.text = "00:00:00";
				DisableBuyButton();
				TimeExpired = true;
			}
			else
			{
				TimeSpan remaining = OfferEndsAt - DateTime.UtcNow;
				// Only the hour, minute and second parts are printed; 1 h 5 min 9 s shows as
				// 01:05:09.
				TimeRemaining.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remaining.Hours, remaining.Minutes, remaining.Seconds);
			}
		}

		private void DisableBuyButton()
		{
			// Index 1 is the buy button, so Buttons needs at least two entries.
			HappyButton btn = Buttons[1].GetComponentInChildren<HappyButton>();
			btn.interactable = false;
		}

		public void SetButtonHighlight(int index, bool shouldHighlight)
		{
			HappyButton btn = Buttons[index].GetComponentInChildren<HappyButton>();
			if(shouldHighlight)
				btn.Highlight(true);
			else
				btn.Unhighlight();
		}

	}
}
