/*
 * Shows one price in a single currency on a HappyText, using soft currency when the price has any
 * and hard currency otherwise, after subtracting that currency's discount. The number turns red
 * when the account balance is below the discounted cost, and the optional icon selector switches
 * to the matching currency icon. Costs are recomputed when a price or discount is set, on enable,
 * and on every UserAccountChangedMsg while the subscription taken in OnEnable is held until
 * OnDisable.
 */
using System;
using Crashers;
using Happy;
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Happy.UI {
	[RequireComponent(typeof(HappyText))]
	public class SingleCurrencyCostField : MonoBehaviour
	{
		[Inject] private UserAccount Account;
		[Inject] private IHappyMessengerHub MessengerHub;
		
		public HappySpriteSelector CurrencyIconSprite;
		public HappyText CostsText;
		[SerializeField]
		private Price Price;

		private float HardCurrencyDiscountInPercent;
		private float SoftCurrencyDiscountInPercent;

		private HappyMessageSubscriptionToken SubscriptionToken;

		public void SetPrice(Price price)
		{
			this.Price = new Price(price);
			UpdateCosts();
		}

		/// <summary>
		/// The percent is a fraction, because SubtractDiscount multiplies by it directly: 0.25
		/// means a quarter off. Other currency ids store nothing but still refresh the text.
		/// </summary>
		public void SetDiscount(float percent, CurrencyId currencyId)
		{
			switch (currencyId)
			{
				case CurrencyId.HardCurrency:
					this.HardCurrencyDiscountInPercent = percent;
					break;
				case CurrencyId.SoftCurrency:
					this.SoftCurrencyDiscountInPercent = percent;
					break;
			}

			UpdateCosts();
		}

		[PostInject]
		void OnEnable()
		{
			// Returns before subscribing while injection has not supplied the account yet; the
			// PostInject attribute gives another call once it has.
			if (Account == null){
				return;
			}

			// The token check keeps the injection call and Unity's enable call from subscribing
			// twice.
			if (SubscriptionToken == null)
			{
				SubscriptionToken = MessengerHub.Subscribe<UserAccountChangedMsg>(UserAccountChanged);
			}

			UpdateCosts();
		}

		void OnDisable()
		{
			MessengerHub.Unsubscribe<UserAccountChangedMsg>(SubscriptionToken);
			SubscriptionToken = null;
		}

		void UserAccountChanged(UserAccountChangedMsg msg){
			UpdateCosts();
		}

		private void UpdateCosts()
		{
			if (CostsText == null)
			{
				CostsText = GetComponent<HappyText>();
			}

			// A null Price clears the text; a price with neither amount above zero leaves text and
			// icon as they were.
			if (Price == null)
			{
				// uninitialized
				CostsText.text = string.Empty;
			}
			else if (Price.SoftCurrency > 0)
			{
				// Example: 200 soft currency with a 0.25 discount gives 200 - 50 = 150.
				int softCurrencyCost = SubtractDiscount(Price.SoftCurrency, SoftCurrencyDiscountInPercent);

				bool enough = Account.Currency.SoftCurrency >= softCurrencyCost;
				if (enough)
				{
					CostsText.text = softCurrencyCost.ToString();
				}
				else
				{
					// The Unity rich-text tag colours the cost red when the balance is short.
					CostsText.text = "<color=#FF0000>" + softCurrencyCost + "</color>";
				}

				if (CurrencyIconSprite != null)
				{
					this.CurrencyIconSprite.IconId = "SoftCurrency";
				}
			}
			else if (Price.HardCurrency > 0)
			{
				int hardCurrencyCost = SubtractDiscount(Price.HardCurrency, HardCurrencyDiscountInPercent);

				bool enough = Account.Currency.HardCurrency >= hardCurrencyCost;
				if (enough)
				{
					CostsText.text = hardCurrencyCost.ToString();
				}
				else
				{
					CostsText.text = "<color=#FF0000>" + hardCurrencyCost + "</color>";
				}

				if (CurrencyIconSprite != null)
				{
					this.CurrencyIconSprite.IconId = "HardCurrency";
				}
			}
		}

		/// <summary>
		/// Example: 99 with 0.1 gives 89.1, rounded to 89; Mathf.RoundToInt sends exact halves to
		/// the even integer.
		/// </summary>
		private int SubtractDiscount(float originalValue, float discount)
		{
			return Mathf.RoundToInt(originalValue -= originalValue * discount);
		}
	}
}
