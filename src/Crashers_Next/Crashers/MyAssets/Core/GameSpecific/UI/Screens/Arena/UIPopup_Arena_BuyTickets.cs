using System;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// The arena's ticket shop (popup id BuyArenaTicketPopup, opened from the arena): the player's tickets and a ticket's
	/// price in gold; buying sends one ticket's purchase to the server. Without the gold for it the popup closes and tells
	/// its owner (OnNotEnoughMoneyError), who offers the shop.
	/// </summary>
	public class UIPopup_Arena_BuyTickets : UIPopupBase
	{
		private const string LOG_TAG = "UIPopup_Arena_BuyTickets";

		public event Action OnNotEnoughMoneyError = () => { };

		[SerializeField] private HappyText TxtTickets;
		[SerializeField] private HappyText TxtPrice;
		[SerializeField] private HappyButton BuyButton;
		[SerializeField] private GameObject LoadingIndicator;

		[Inject] private UserAccount UserAccount;
		[Inject] private IBalanceDataProvider BalanceDataProvider;

		private HappyMessageSubscriptionToken BuySuccessToken;
		private HappyMessageSubscriptionToken BuyFailureToken;

		private int TicketPrice
		{
			get { return BalanceDataProvider.MultiplayerBalanceData.TicketPrice; }
		}

		public override void Show()
		{
			UpdateUI();
			base.Show();
		}

		public override void Close()
		{
			Unsubscribe();
			base.Close();
		}

		public void BuyTicket()
		{
			if (UserAccount.Currency.HardCurrency < TicketPrice)
			{
				Happy.Feedback_.Feedback.Log(LOG_TAG, "Not enough gold for a ticket");
				OnNotEnoughMoneyError();
				Close();
				return;
			}

			BuyButton.interactable = false;
			LoadingIndicator.SetActive(true);
			BuySuccessToken = MessengerHub.Subscribe<BuyMultiplayerTicketMsg.Success>(HandleBuySuccess);
			BuyFailureToken = MessengerHub.Subscribe<BuyMultiplayerTicketMsg.Failure>(HandleBuyFailure);
			MessengerHub.Publish(new BuyMultiplayerTicketMsg(this, CurrencyId.HardCurrency));
		}

		private void HandleBuySuccess(BuyMultiplayerTicketMsg.Success msg)
		{
			Unsubscribe();
			LoadingIndicator.SetActive(false);
			UpdateUI();
			Close();
		}

		private void HandleBuyFailure(BuyMultiplayerTicketMsg.Failure msg)
		{
			Unsubscribe();
			LoadingIndicator.SetActive(false);
			Close();
		}

		private void UpdateUI()
		{
			TxtTickets.text = UserAccount.MultiplayerTickets.Amount + "/" + BalanceDataProvider.MultiplayerBalanceData.MaxTickets;
			TxtPrice.text = TicketPrice.ToString();
		}

		private void Unsubscribe()
		{
			if (BuySuccessToken != null)
			{
				MessengerHub.Unsubscribe<BuyMultiplayerTicketMsg.Success>(BuySuccessToken);
				MessengerHub.Unsubscribe<BuyMultiplayerTicketMsg.Failure>(BuyFailureToken);
				BuySuccessToken = null;
				BuyFailureToken = null;
			}
		}
	}
}
