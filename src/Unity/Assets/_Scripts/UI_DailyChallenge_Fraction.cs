/*
 * Shows the daily quests in a fixed array of element UIs and lights the reward crate once for each
 * collected quest. Start draws from UI_DailyChallenge.DailyQuests. After each successful collect,
 * the matching quest in UserAccount.DailyQuests is marked collected and the screen is redrawn from
 * that list.
 */
using UnityEngine;
using Crashers;
using System.Collections.Generic;
using Happy.Localization;
using Zenject;
using Happy.UI;

namespace Crashers
{
	public class UI_DailyChallenge_Fraction : MonoBehaviour
	{
		[Inject]
		private ILocaTagStorage LocaTagStorage;
		[SerializeField]
		private HappyButton CloseButton;
		[SerializeField]
		private UI_DailyChallenge UI_DailyChallenge;
		[SerializeField]
		private UI_DailyChallengeElement[] DailyChallengeUIs = new UI_DailyChallengeElement[0];
		[SerializeField]
		private Animator RewardCrateLightsAnimator;
		[Inject]
		private UserAccount UserAccount;

		private void Start()
		{
			ConnectEvents();
			UpdateUI(UI_DailyChallenge.DailyQuests);
		}

		private void OnDestroy()
		{
			DisconnectEvents();
		}

		private void ConnectEvents()
		{
			UI_DailyChallenge.OnDailyQuestCollected += DailyQuestCollected;
		}

		private void DisconnectEvents()
		{
			UI_DailyChallenge.OnDailyQuestCollected -= DailyQuestCollected;
		}

		private void DailyQuestCollected(CollectDailyQuestMsg.Success message)
		{
			// Only the first quest with the id is marked. If no id matches, the screen is still
			// redrawn.
			for (int i = 0; i < UserAccount.DailyQuests.Count; ++i)
			{
				if(UserAccount.DailyQuests[i].Id == message.DailyQuestId) {
					UserAccount.DailyQuests[i].IsCollected = true; 
					break;
				}
			}
			UpdateUI(UserAccount.DailyQuests);
		}

		private void UpdateUI(List<DailyQuestData> dailyQuests)
		{
			int collectedQuests = 0;
			bool hasUncollectedQuest = false;

			for (int i = 0; i < dailyQuests.Count; ++i)
			{
				// DailyChallengeUIs must have at least as many elements as there are quests.
				DailyChallengeUIs[i].UpdateUI(dailyQuests[i]);
				if(dailyQuests[i].CanBeCollected)
				{
					hasUncollectedQuest = true;
				}
				if(dailyQuests[i].IsCollected)
				{
					++collectedQuests;
				}
			}

	        // The close button is highlighted once no quest can be collected; nothing here removes
	        // that highlight.
	        if (!hasUncollectedQuest)
	        {
	            CloseButton.Highlight(true);
	        }

			// The lights follow the collected count. With 2 collected, Light_1 and Light_2 are on
			// and Light_3 and AllLocked are off; with 0, only AllLocked is on.
			RewardCrateLightsAnimator.SetBool("AllLocked", collectedQuests <= 0);
			RewardCrateLightsAnimator.SetBool("Light_1", collectedQuests >= 1);
			RewardCrateLightsAnimator.SetBool("Light_2", collectedQuests >= 2);
			RewardCrateLightsAnimator.SetBool("Light_3", collectedQuests >= 3);
		}
	}
}
