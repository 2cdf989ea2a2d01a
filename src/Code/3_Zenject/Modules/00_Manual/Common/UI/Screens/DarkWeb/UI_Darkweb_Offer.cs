using System;
using Foundation;
using Happy.Feedback_;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// One special offer on the dark web's specials page (UIDarkWeb_Fraction keeps a few and sets them up from the timed
	/// offers): its texts, its price, the time left (the timer TimedOfferRefresher keeps by the offer's id), and the buy
	/// button, which buys the offer for the current car.
	/// </summary>
	public class UI_Darkweb_Offer : MonoBehaviour
	{
		private const string LOG_TAG = "UI_Darkweb_Offer";

		[Inject]
		private IHappyMessengerHub MessageHub;
		[Inject]
		private UserAccount UserAccount;
		[Inject]
		private GameSparksUtil GameSparksUtil;
		[Inject]
		private UI_TimerHandler UI_Timer;

		public LocalizedText HeaderText;
		public LocalizedText SubheaderText;
		public LocalizedText DescriptionText;
		public HappyText PriceText;
		public HappyText TimerText;
		public HappyButton BuyButton;

		private DarkwebSpecialOfferData Offer;

		private void Awake()
		{
			BuyButton.onClick.AddListener(Buy);
		}

		private void OnDestroy()
		{
			BuyButton.onClick.RemoveListener(Buy);
		}

		private void Update()
		{
			if (Offer == null)
			{
				return;
			}

			TimeSpan left = TimeSpan.FromSeconds(UI_Timer.GetRemainingSeconds(Offer.OfferId));
			TimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			Offer = null;
			gameObject.SetActive(false);
		}

		public void SetupOffer(DarkwebSpecialOfferData offer)
		{
			Offer = offer;

			HeaderText.TextID = offer.HeaderLocalizationId;
			SubheaderText.TextID = offer.SubheaderLocalizationId;
			DescriptionText.TextID = offer.DescriptionLocalizationId;
			PriceText.text = (offer.Price.SoftCurrency > 0 ? offer.Price.SoftCurrency : offer.Price.HardCurrency).ToString();
			BuyButton.interactable = offer.CanBePurchased;
		}

		private void Buy()
		{
			if (Offer == null)
			{
				return;
			}

			BuyButton.interactable = false;
			TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyDarkwebOfferMsg, BuyDarkwebOfferMsg.Success, BuyDarkwebOfferMsg.Failure>(
				new BuyDarkwebOfferMsg(this, UserAccount.CurrentCar, Offer.OfferId),
				success => MessageHub.Publish(new GetTimedOffersMsg(this, UserAccount.CurrentCar)),
				failure =>
				{
					Feedback.Warning(LOG_TAG, "Buying the offer {0} failed: {1}", Offer.OfferId, failure.error);
					BuyButton.interactable = true;
				}));
		}
	}
}
