/*
 * Drives a daily bonus popup whose claim is a request and reply over the messenger hub. Claim
 * shows a loading indicator and publishes a claim message. The Success or Failure reply, caught by
 * handlers subscribed in Init, hides the indicator and then either raises OnDailyBonusClaimed or
 * closes the popup. Show picks an intro animation from the account's bonus tier and subscribes
 * again if Hide had dropped the handlers, while Hide clears the tier flags and unsubscribes.
 */
namespace Crashers
{
	using System.Collections.Generic;
	using UnityEngine;
	using Foundation;
	using Zenject;
	using Happy.Messages;

	public class UI_DailyBonus : UIPopupBase
	{
		[SerializeField] private GameObject LoadingIndicator;
		[Inject] private IHappyMessengerHub MessengerHub = default;
		[Inject] private IGameStateMachine<GameStates.GameStateId> GSM = default;
		[Inject] private UserAccount UserAccount = default;
		[Inject] private IBalanceDataProvider BalanceDataProvider = default;
		[Inject] private IAudioController AudioController = default;

		private HappyMessageSubscriptionToken ClaimSuccessSubscription;
		private HappyMessageSubscriptionToken ClaimFailureSubscription;
		
		[FractionEvent]
		public event System.Action OnDailyBonusChanged = delegate {};
		public event System.Action OnDailyBonusClaimStarted = delegate {};
		[FractionEvent]
		public event System.Action OnStreakLost = delegate {};

		public event System.Action<DailyBonusClaimMsg.Success> OnDailyBonusClaimed = delegate {};

		/// <summary>
		/// Reads through to the account on every access, so it reflects whatever the account holds
		/// at call time.
		/// </summary>
		[FractionProperty] public DailyBonusData DailyBonusData => UserAccount.DailyBonusData;

		[FractionFunction]
		public void Claim()
		{
			LoadingIndicator.SetActive(true);
			
			OnDailyBonusClaimStarted();
			MessengerHub.Publish(new DailyBonusClaimMsg(this));
		}

		[FractionFunction]
		public void CloseDailyBonusPopup()
		{
			Close();
		}

		[FractionFunction]
		public List<DropTableData> GetRewardsForTier(int tierId)
		{
			// tierId is used directly as the index into the balance tiers, so it must be a valid
			// position there.
			return BalanceDataProvider.DailyBonusBalanceData.Tiers[tierId].Days;
		}

		public override void Show()
		{
			// Tiers 0, 1 and 2 each set one animator flag; any other tier sets none and the popup
			// opens without a tier intro.
			if (UserAccount.DailyBonusData.Tier == 0)
			{
				MainAnimator.SetBool("In_Bronze", true);
			}
			else if (UserAccount.DailyBonusData.Tier == 1)
			{
				MainAnimator.SetBool("In_Silver", true);
			}
			else if (UserAccount.DailyBonusData.Tier == 2)
			{
				MainAnimator.SetBool("In_Gold", true);
			}
			
			// Hide nulls both tokens, so Init runs again on each reopen after a Hide; on the first
			// Show after injection the tokens are already set and duplicate handlers are avoided.
			if (ClaimSuccessSubscription == null && ClaimFailureSubscription == null)
			{
				Init();
			}
			
			base.Show();
			AudioController.Play(AudioItems.UI_PopUp_Open);
			OnDailyBonusChanged.Invoke();
			MessengerHub.Publish(new DailyBonusStateEnteredMessage(this, "DailyBonus"));
		}

		public override Task Hide()
		{
			MainAnimator.SetBool("In_Bronze", false);
			MainAnimator.SetBool("In_Silver", false);
			MainAnimator.SetBool("In_Gold", false);
			
			// The base hide task is taken before the sound and unsubscribe steps and is returned
			// unchanged.
			Task task = base.Hide();
			AudioController.Play(AudioItems.UI_PopUp_Close);
			UnsubscribeMessages();
			return task;
		}

		[PostInject]
		private void Init()
		{
			// Both handlers turn off the loading indicator that Claim turned on; only the success
			// handler forwards the message to listeners.
			ClaimSuccessSubscription = MessengerHub.Subscribe<DailyBonusClaimMsg.Success>(msg =>
			{
				LoadingIndicator.SetActive(false);
				ClaimDailyBonus(msg);
			});
			ClaimFailureSubscription = MessengerHub.Subscribe<DailyBonusClaimMsg.Failure>(msg =>
			{
				LoadingIndicator.SetActive(false);
				CloseDailyBonusPopup();
			});
		}

		private void ClaimDailyBonus(DailyBonusClaimMsg.Success msg)
		{
			OnDailyBonusClaimed(msg);
		}

		private void OnDestroy()
		{
			UnsubscribeMessages();
		}

		/// <summary>
		/// Each token is unsubscribed and nulled separately, so running this twice, from Hide and
		/// then OnDestroy, does nothing the second time.
		/// </summary>
		void UnsubscribeMessages()
		{
			if (ClaimSuccessSubscription != null)
			{
				MessengerHub.Unsubscribe<DailyBonusClaimMsg.Success>(ClaimSuccessSubscription);
				ClaimSuccessSubscription = null;
			}
			if (ClaimFailureSubscription != null)
			{
				MessengerHub.Unsubscribe<DailyBonusClaimMsg.Failure>(ClaimFailureSubscription);
				ClaimFailureSubscription = null;
			}
		}
	}
}
