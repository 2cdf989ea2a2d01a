using System;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// One element of a shop page: a pack (its name, description, image and price; a tap reports the click to the
	/// page, which asks to buy it) or a power item (a power-up or a sponsor, bought at once for gold if it has a
	/// gold price, else for cash; when the server asks for a confirmation, the next tap confirms).
	/// </summary>
	public class UI_Shop_PackElement : MonoBehaviour
	{
		public HappyButton BuyButton;
		public CanvasGroup HighlightArrow;

		public LocalizedText Title;
		public LocalizedText Description;
		public HappyText Price;
		public HappySpriteSelector Icon;
		public GameObject ConfirmLabel;

		[Inject]
		private IHappyMessengerHub MessengerHub;

		[Inject]
		private ILocalizationService LocalizationService;

		public event Action OnClick = () => { };

		private IPowerItemInfo PowerItem;
		private bool WaitingForConfirm;

		void Awake()
		{
			BuyButton.onClick.AddListener(Click);
		}

		void OnDestroy()
		{
			BuyButton.onClick.RemoveListener(Click);
		}

		public void Setup(ShopPackData data, HappySpriteDictionary dictionary)
		{
			PowerItem = null;
			Title.SetTextId(data.PackNameLocaId);
			Description.SetTextId(data.PackDescriptionLocaId);
			Price.text = data.CurrencyCostsWithSymbol;
			SetIcon(data.PackImgId, dictionary);
			ShowConfirmLabel(false);
		}

		public void Setup(IPowerItemInfo data, HappySpriteDictionary dictionary)
		{
			PowerItem = data;
			Title.SetTextId(data.LocalizedTitleId);
			Description.SetTextId(data.LocalizedDescriptionId);
			SetIcon(data.IconId, dictionary);
			ShowConfirmLabel(false);
			UpdateUI();
		}

		/// <summary>
		/// Shows a power item's price in the currency it is bought with.
		/// </summary>
		public void UpdateUI()
		{
			if (PowerItem == null)
			{
				return;
			}

			if (BuysWithGold)
			{
				Price.text = LocalizationService.GetLocalizedText("UI_Gold") + " " + PowerItem.Cost.HardCurrency;
			}
			else
			{
				Price.text = LocalizationService.GetLocalizedText("UI_Cash") + " " + PowerItem.Cost.SoftCurrency;
			}
		}

		/// <summary>
		/// The server asked to confirm the purchase: the next tap confirms it.
		/// </summary>
		public void ShowConfirm()
		{
			ShowConfirmLabel(true);
		}

		private bool BuysWithGold
		{
			get { return PowerItem.IsHardCurrencyPurchasable; }
		}

		private void ShowConfirmLabel(bool show)
		{
			WaitingForConfirm = show;
			ConfirmLabel.SetActive(show);
		}

		private void SetIcon(string iconId, HappySpriteDictionary dictionary)
		{
			Icon.IconDictionary = dictionary;
			Icon.SetInstant(dictionary.HasSprite(iconId) ? iconId : "missing");
		}

		private void Click()
		{
			if (PowerItem == null)
			{
				OnClick();
				return;
			}

			CurrencyId currency = BuysWithGold ? CurrencyId.HardCurrency : CurrencyId.SoftCurrency;
			int confirmed = WaitingForConfirm ? 1 : 0;
			ShowConfirmLabel(false);

			if (PowerItem.IsSponsor)
			{
				MessengerHub.Publish(new BuySponsorMsg(this, (SponsorInfo)PowerItem, currency, confirmed));
			}
			else
			{
				MessengerHub.Publish(new BuyPowerUpMsg(this, (PowerUpInfo)PowerItem, currency, confirmed));
			}
		}
	}
}
