/*
 * Fills one daily-challenge row from a DailyQuestData: title and description text, countdown,
 * claim-state animator flags, claim button, progress counter or completion marker, and
 * soft-currency reward. The data from each UpdateUI call is kept, so the next call can spot the
 * change from collectable to collected and play the claim effect.
 */
using UnityEngine;
using Happy.Messages;
using Happy.UI;
using Happy.Localization;

namespace Crashers
{
    public class UI_DailyChallengeElement : MonoBehaviour
    {
        [SerializeField] Happy.Localization.LocalizedText TitleText;
        [SerializeField] Happy.Localization.LocalizedText DescriptionText;
        [SerializeField] Animator ClaimStateAnimator;
        [SerializeField] HappyButton ClaimButton;
        [SerializeField] HappyText CooldownText;
        [SerializeField] HappyText ProgressText;
        [SerializeField] HappyText RewardText;
        [SerializeField] GameObject ClaimEffect;
        [SerializeField] public bool DependsOnMultiplayerUnlock;

        [SerializeField] GameObject ProgressIncrement;
        [SerializeField] GameObject ProgressComplete;

        [SerializeField]
        UI_HighlightStar HighlightStar;
        [SerializeField] UI_SecondsCounter SecondsCounter;
        public string QuestId = string.Empty;
        string CHALLENGE_LOCKED_ID = "UI_ChallengeLockedMissingProgress";

        /// <summary>
        /// Quest passed to the previous UpdateUI call; it is null until the first call, so the
        /// first update never plays the claim effect.
        /// </summary>
        DailyQuestData oldData;

        public UnlockId HighestMultiplayerUnlock
        {
            get
            {
                return GetHighestMultiplayerUnlock();
            }
        }

        public bool IsLocked { get; private set; }

        public void UpdateUI(DailyQuestData dailyQuest)
        {
            HighlightStar.Hide();

            TitleText.TextID = dailyQuest.TitleId;
            DescriptionText.TextID = dailyQuest.DescriptionId;

            SecondsCounter.StartCountdown(dailyQuest.RemainingDurationSeconds, null);

            // When IsLocked is true, only Locked is set and the other three flags are forced false
            // whatever the quest state.
            ClaimStateAnimator.SetBool("Incomplete", !dailyQuest.IsCompleted && !IsLocked);
            ClaimStateAnimator.SetBool("Completed", dailyQuest.IsCollected && !IsLocked);
            ClaimStateAnimator.SetBool("Claim", dailyQuest.CanBeCollected && !IsLocked);
            ClaimStateAnimator.SetBool("Locked", IsLocked);

            ClaimButton.interactable = dailyQuest.CanBeCollected;
            QuestId = dailyQuest.Id;
            if (ClaimButton.interactable)
            {
                ClaimButton.Highlight(true);
            }

            var SetProgress = false;
            // Only the "Increment" style shows the numeric counter, and any other style shows the
            // completion object instead. For a completed quest the passed object's Progress is
            // overwritten with the target, so a target of 5 displays "5/5".
            if (dailyQuest.ProgressStyle == "Increment")
            {
                if (dailyQuest.IsCompleted)
                {
                    dailyQuest.Progress = dailyQuest.ProgressTarget;
                }

                ProgressText.text = string.Format("{0}/{1}", dailyQuest.Progress, dailyQuest.ProgressTarget);
                SetProgress = true;
            }

            if (dailyQuest.IsNew)
            {
                HighlightStar.Show();
            }


            ProgressComplete.SetActive(!SetProgress);
            ProgressIncrement.SetActive(SetProgress);

            RewardText.text = dailyQuest.Reward.Currency.SoftCurrency.ToString();

            // Replaces the description set above, so the locked message takes priority.
            if (IsLocked)
            {
                DescriptionText.TextID = CHALLENGE_LOCKED_ID;
            }

            if (oldData != null)
            {
                // The effect fires only on the update where the previous data was collectable and
                // the new data is collected. An effect that is already active is reported through
                // Feedback.Error and then activated again.
                if (oldData.CanBeCollected && dailyQuest.IsCollected)
                {
                    if (ClaimEffect.activeInHierarchy)
                    {
                        Happy.Feedback_.Feedback.Error("DailyChallengePopup", "This should not have happened.");
                    }
                    ClaimEffect.SetActive(true);
                }
            }

            oldData = dailyQuest;
        }

        UnlockId GetHighestMultiplayerUnlock()
        {
            // Always returns LightMultiplayerUnlocked.
            var unlockComparison = UnlockId.LightMultiplayerUnlocked; 

            return unlockComparison;
        }
    }
}
