/*
 * Runs a single-reward popup for credits, gold, a power-up or a car. One of the Setup methods
 * fills the title, amount, image and reward kind. Closing is delayed: a coroutine disables the
 * first button, waits, plays the kind's particle effect and claim sound, waits again, and then
 * closes through the base popup.
 */
using System.Collections;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UI_Popup_Rewards : UIPopupButtonImage
	{
        [Inject]
        private ILocalizationService LocalizationService;

        [Inject]
        private IAudioController AudioController;

        [Inject]
        private UserAccount UserAccount;

        [Inject]
        private IBalanceDataProvider BalanceData;

		public HappyText TxtRewardType;
		public HappyText TxtRewardAmount;
		public ParticleSystem FXMaterialReward;
		public ParticleSystem FXGoldReward;
		public ParticleSystem FXCreditReward;
        public ParticleSystem FXPUpReward;

		public float WaitTimeBeforeCollectingReward;
		public float WaitTimeAfterCollectBeforeClose;

		/// <summary>
		/// Defaults to PUp, so if no Setup method has run, closing plays the power-up effect.
		/// </summary>
		private SingleRewardType RewardType = SingleRewardType.PUp;

		public HappySpriteDictionary PowerupImages;
        public HappySpriteDictionary PopupImages;

		public override void Init(PopupInfo popupInfo)
		{
			base.Init(popupInfo);
		}

		//OnClick이벤트 콜백함수.
		public override void Close()
		{
			CollectRewardAndClose();
		}

		public void CollectRewardAndClose()
		{
			// Runs the coroutine through the task helper instead of this component's
			// StartCoroutine.
			Foundation.Task.StartCoroutineAsTask(Co_CollectAndClose(), string.Empty);
		}

        private IEnumerator Co_CollectAndClose()
        {
			// Disabling the first button stops it from starting a second close while the sequence
			// is running.
			Buttons[0].interactable = false;

			yield return new WaitForSeconds(WaitTimeBeforeCollectingReward);

			PlayCollectRewardEffect();

			yield return new WaitForSeconds(WaitTimeAfterCollectBeforeClose);

			base.Close();
        }

        private void PlayCollectRewardEffect()
        {
			switch (RewardType)
			{
                case SingleRewardType.Credits:
					FXCreditReward.gameObject.SetActive(true);
					AudioController.Play(AudioItems.UI_Claim_Credits);
					break;
                case SingleRewardType.Gold:
					FXGoldReward.gameObject.SetActive(true);
					AudioController.Play(AudioItems.UI_Claim_Gold);
					break;
				case SingleRewardType.PUp:
					FXPUpReward.gameObject.SetActive(true);
					// Stop and Clear before Play restart the effect from empty, so a reused popup
					// doesn't carry old particles.
					FXPUpReward.Stop();
					FXPUpReward.Clear();
					FXPUpReward.Play();
					AudioController.Play(AudioItems.UI_Claim_Material);
					break;
                case SingleRewardType.Car:
					// Car rewards use the material effect with the car claim sound.
					FXMaterialReward.gameObject.SetActive(true);
					AudioController.Play(AudioItems.UI_Claim_Car);
					break;
			}
        }

		public void SetupForCurrencyReward(Currency awardedCurrency, string ImgId)
		{
            SpriteSelector.IconDictionary = PopupImages;
			SpriteSelector.SetInstant(ImgId);

			// Soft currency wins if both amounts are positive. If neither is, an error is logged
			// and the reward kind and texts are left unchanged.
			if (awardedCurrency.SoftCurrency > 0)
			{
                TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Credits");
				TxtRewardAmount.text = awardedCurrency.SoftCurrency.ToString();
                RewardType = SingleRewardType.Credits;
			}
			else if (awardedCurrency.HardCurrency > 0)
			{
                TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Gold");
				TxtRewardAmount.text = awardedCurrency.HardCurrency.ToString();
                RewardType = SingleRewardType.Gold;
			} 
			else 
			{
                Happy.Feedback_.Feedback.Error("UI_Popup_Rewards", "Currency reward is empty!");
			}
		}

		public void SetupForCarReward(CarConfigValues carConfigValues)
		{
            SpriteSelector.IconDictionary = PopupImages;
			SpriteSelector.SetInstant(carConfigValues.CarId);

			TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Car");
			// The car id is used directly as the localization key for the amount line.
			TxtRewardAmount.text = LocalizationService.GetLocalizedText(carConfigValues.CarId);
			this.RewardType = SingleRewardType.Car;
		}

        public void SetupForPUpsReward(string id, int qty)
        {
            // Builds display info from the balance data entry for id. The sprite uses its icon id
            // with "_Active" added.
            var pUpInfo = this.UserAccount.CreatePowerUpInfo(BalanceData.PowerUps[id]);

            SpriteSelector.IconDictionary = PowerupImages;
            SpriteSelector.SetInstant(pUpInfo.IconId + "_Active");

            TxtRewardType.text = LocalizationService.GetLocalizedText(pUpInfo.LocalizedTitleId);
            TxtRewardAmount.text = qty.ToString();
            RewardType = SingleRewardType.PUp;
        }

		private enum SingleRewardType
		{
			PUp,
			Credits,
			Gold,
			Car
		}
	}
}
