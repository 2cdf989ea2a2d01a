/*
 * Runs a daily challenge popup in which each quest collection and the crate collection are
 * requests published on the hub, answered by Success or Failure messages that the popup listens to
 * only while shown. TryToCollectDailyQuest locks the canvas group, publishes the quest request
 * and, when two quests were already collected and the crafting tutorial unlock is set, also
 * requests the crate. Success handlers add rewards to the account, publish a currency change and
 * give input back; crate rewards pass through a reward popup whose close callback restores input.
 * Closing can also show the level-up popup after the daily challenge tutorial.
 */
namespace Crashers
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Foundation;
	using Zenject;
	using Happy.Messages;

	public class UI_DailyChallenge : UIPopupBase
	{
		private const string k_LevelUpPopupName = "PlayerLevelup";
		private const string k_CrateRewardPopupName = "CrateRewardPopup";
		private const string k_CrateRewardPopupCrateId = "Crate_1_ImgId";
		private const string k_CrateRewardPopupCreditsId = "Credits_1_ImgId";

		/// <summary>
		/// Holds how many quests were marked collected at the last CollectDailyQuest call; the
		/// quest success handler reads it later to decide whether input comes back.
		/// </summary>
		int DailyQuestsCollected = 0;

		[SerializeField] private GameObject LoadingIndicator;
		
		[Inject] private IHappyMessengerHub MessageHub = default;
		[Inject] private UserAccount UserAccount = default;
		[Inject] private IPopupSystem PopupSystem = default;
		[Inject] private IAudioController AudioController = default;
		[Inject] private IHappyMessengerHub MessengerHub = default;
		[Inject] private IUnlockSystem<UnlockId> UnlockSystem = default;

		private HappyMessageSubscriptionToken DailyQuestMarkedAsSeenSubscription;
		private HappyMessageSubscriptionToken DailyQuestCollectedSubscription;
		private HappyMessageSubscriptionToken DailyQuestCollectFailedSubscription;
		private HappyMessageSubscriptionToken DailyQuestCrateCollectedSubscription;
		private HappyMessageSubscriptionToken DailyQuestCrateCollectFailedSubscription;
		
		[FractionEvent]
		public event System.Action<CollectDailyQuestMsg.Success> OnDailyQuestCollected = delegate { };
		public event System.Action<List<DailyQuestData>> OnDailyQuestsRefreshed = delegate { };

		[FractionProperty] public List<DailyQuestData> DailyQuests => UserAccount.DailyQuests;

		#region Base overrides

		public override void Show()
		{
			base.Show();
			// Handlers are subscribed on every Show and dropped in Hide, so replies arriving while
			// the popup is hidden are not handled here.
			SubscribeMessages();

			if (UserAccount.HasNewDailyChallenges)
			{
				// Sent only when the account flags new challenges; the success reply clears IsNew
				// on every quest locally.
				MarkDailyQuestsAsSeenMsg msg = new MarkDailyQuestsAsSeenMsg(this);
				MessageHub.Publish(msg);
			}
			
			UserAccount.LogFunnelEvent("nuf", "daily_quest_modal.png");
		}

		public override Task Hide()
		{
			UnsubscribeMessages();
			return base.Hide();
		}

		public override void Close()
		{
			AudioController.Play(AudioItems.UI_Window_Slide_Out);
			base.Close();
			
			// The tutorial flag is cleared before the level-up check, so the level-up popup is
			// offered once per tutorial run, and only when a level can be claimed and no tutorial
			// is running.
			if (StoryFunnelListener.dailyChallengeTutorial)
			{
				StoryFunnelListener.dailyChallengeTutorial = false;
				
				if (UserAccount.ExperienceData.LevelCanClaim && !TutorialEntry.IsAnyTutorialRunning())
				{
					PopupSystem.ShowPopup<GameStates.GameStateId>(k_LevelUpPopupName, GameStates.GameStateId.Menu, null, null);
				}
			}
		}

		#endregion

		#region Implementation

		void SubscribeMessages()
		{
			DailyQuestMarkedAsSeenSubscription = MessageHub.Subscribe<MarkDailyQuestsAsSeenMsg.Success>(DailyQuestMarkedAsClaimed);

			DailyQuestCollectedSubscription = MessageHub.Subscribe<CollectDailyQuestMsg.Success>(DailyQuestCollected);
			// Failure replies only hide the indicator and unlock the canvas group; the account is
			// left unchanged.
			DailyQuestCollectFailedSubscription = MessageHub.Subscribe<CollectDailyQuestMsg.Failure>(msg =>
			{
				LoadingIndicator.SetActive(false);
				CanvasGroup.interactable = true;
			});

			DailyQuestCrateCollectedSubscription = MessageHub.Subscribe<CollectDailyQuestCrateMsg.Success>(DailyQuestCrateCollected);
			DailyQuestCrateCollectFailedSubscription = MessageHub.Subscribe<CollectDailyQuestCrateMsg.Failure>(msg =>
			{
				LoadingIndicator.SetActive(false);
				CanvasGroup.interactable = true;
			});
		}
		
		void UnsubscribeMessages()
		{
			// Failure tokens are created together with their success tokens in SubscribeMessages,
			// so checking the success token alone releases each pair.
			if(DailyQuestCollectedSubscription != null)
			{
				MessageHub.Unsubscribe<CollectDailyQuestMsg.Success>(DailyQuestCollectedSubscription);
				MessageHub.Unsubscribe<CollectDailyQuestMsg.Failure>(DailyQuestCollectFailedSubscription);
				DailyQuestCollectedSubscription = null;
				DailyQuestCollectFailedSubscription = null;
			}
			
			if(DailyQuestCrateCollectedSubscription != null)
			{
				MessageHub.Unsubscribe<CollectDailyQuestCrateMsg.Success>(DailyQuestCrateCollectedSubscription);
				MessageHub.Unsubscribe<CollectDailyQuestCrateMsg.Failure>(DailyQuestCrateCollectFailedSubscription);
				DailyQuestCrateCollectedSubscription = null;
				DailyQuestCrateCollectFailedSubscription = null;
			}
			
			if(DailyQuestMarkedAsSeenSubscription != null)
			{
				MessageHub.Unsubscribe<MarkDailyQuestsAsSeenMsg.Success>(DailyQuestMarkedAsSeenSubscription);
				DailyQuestMarkedAsSeenSubscription = null;
			}
		}

		void DailyQuestMarkedAsClaimed(MarkDailyQuestsAsSeenMsg.Success msg)
		{
			for (int dailyChallengeIndex = 0; dailyChallengeIndex < UserAccount.DailyQuests.Count; dailyChallengeIndex++)
			{
				UserAccount.DailyQuests[dailyChallengeIndex].IsNew = false;
			}
		}

		void DailyQuestCollected(CollectDailyQuestMsg.Success msg)
		{
			LoadingIndicator.SetActive(false);

			// Snapshot taken before the reward is applied; e.g. soft 100 with a 50 soft reward
			// gives soft 150 and a gain of 50 soft and 0 hard, since only soft currency is added
			// here.
			Currency oldCurrency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);

			UserAccount.Currency.SoftCurrency += msg.Reward.Currency.SoftCurrency;

			Currency currencyGain = new Currency(UserAccount.Currency.SoftCurrency - oldCurrency.SoftCurrency,
								UserAccount.Currency.HardCurrency - oldCurrency.HardCurrency);
			MessengerHub.Publish(new PlayerCurrencyChangedMsg(this, oldCurrency, currencyGain, true));

			OnDailyQuestCollected(msg);
			
			PlayCreditClaimSound();

			// NOTE: Collection of the second crate is not time bound.
			// Therefore we allow it in case the player goes to the challenges later
			// instead of waiting for the crate award animation which would otherwise trigger it.
			if (DailyQuestsCollected < 2 || !UnlockSystem.IsUnlocked(UnlockId.CraftingTutorialDone))
			{
				// When two quests were already collected and the crafting tutorial is done, input
				// stays locked and is restored instead by the crate request sent in the same call,
				// through its reward popup close or its failure handler.
				CanvasGroup.interactable = true;
			}
		}

		void PlayCreditClaimSound()
		{
			AudioController.Play(AudioItems.UI_Claim_Credits);
		}

		void DailyQuestCrateCollected(CollectDailyQuestCrateMsg.Success msg)
		{
			LoadingIndicator.SetActive(false);

			// NOTE: Only allow single collection, so no case to apply the diff.
			UserAccount.Currency.SoftCurrency += msg.Reward.Currency.SoftCurrency;
			UserAccount.Currency.HardCurrency += msg.Reward.Currency.HardCurrency;

			// The currency change for the crate is published only after the reward popup closes.
			ShowCrateRewardPopup(msg.Reward);
		}

		void ShowCrateRewardPopup(RewardData crateRewards)
		{
			PopupInfo predefinedPopup = PopupSystem.GetPredefinedPopupInfo(k_CrateRewardPopupName);

			PopupSystem.ShowPopup<GameStates.RootStateId>(predefinedPopup, GameStates.RootStateId.Root,
				popup => { SetupCrateRewardPopup(popup, crateRewards); }, () =>
				{
					CanvasGroup.interactable = true;
					ShowCurrencyChange(crateRewards.Currency, true);
				});
		}

		void ShowCurrencyChange(Currency rewardedCurrency, bool triggerChangeMsg)
		{
			// Without reward currency nothing is published.
			if(rewardedCurrency == null)
				return;
			
			Currency currency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);

			// The prior balance is derived by subtracting the reward from the already updated
			// account; e.g. soft 300 after a 50 soft reward gives an old soft of 250.
			Currency oldCurrency =
				new Currency(UserAccount.Currency.SoftCurrency - rewardedCurrency.SoftCurrency,
							UserAccount.Currency.HardCurrency - rewardedCurrency.HardCurrency);

			MessageHub.Publish(new PlayerCurrencyChangedMsg(this, oldCurrency, rewardedCurrency, triggerChangeMsg));
		}

		void SetupCrateRewardPopup(UIPopupBase popup, RewardData rewardData)
		{
			UIPopup_CrateRewards cratePopup = popup as UIPopup_CrateRewards;
			
			// Without reward data the popup is shown without Setup; its first button is wired to
			// close it either way.
			if(rewardData != null)
				cratePopup.Setup(rewardData, k_CrateRewardPopupCrateId, k_CrateRewardPopupCreditsId);
			
			cratePopup.Buttons[0].onClick.AddListener(() => { cratePopup.Close(); });
		}

		void PlayCrateClaimSound()
		{
			AudioController.Play(AudioItems.UI_Claim_Crate);
		}

		#endregion

		public void TryToCollectDailyQuest(UI_DailyChallengeElement element)
		{
			// NOTE: Prevent clicking elements until operation completes.
			CanvasGroup.interactable = false;
			
			// The canvas group is locked first and unlocked again here, so a locked element leaves
			// input usable and sends no request.
			if (element.IsLocked)
			{
				CanvasGroup.interactable = true;
				return;
			}

			CollectDailyQuest(element.QuestId);
		}

		void CollectDailyQuest(string id)
		{
			LoadingIndicator.SetActive(true);
			
			List<DailyQuestData> dailyQuests = UserAccount.DailyQuests;

			// count collected Quests:
			DailyQuestsCollected = 0;
			// Counts quests already marked collected before the new request is published, so the
			// quest collected in this call is not included.
			for(int i = 0; i < dailyQuests.Count; i++)
			{
				bool isCollected = dailyQuests[i].IsCollected;
				if(isCollected)
					DailyQuestsCollected++;
			}

			// collect selected quest 
			MessageHub.Publish(new CollectDailyQuestMsg(this, id));

			// if after this, all quests are collected, collect the crate
			if(DailyQuestsCollected == 2)
			{ 
				// Without the crafting tutorial unlock no crate request is sent and input is
				// restored at once.
				if (UnlockSystem.IsUnlocked(UnlockId.CraftingTutorialDone))
				{
					MessageHub.Publish(new CollectDailyQuestCrateMsg(this));
				}
				else
				{
					CanvasGroup.interactable = true;
				}
			}
		}
	}
}
