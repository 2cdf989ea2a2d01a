/*
 * Shows crate rewards one at a time. Init shows the closed crate; OpenCrate plays a delayed
 * explosion and then reveals the content group. Each collect step zeroes the reward on screen and
 * shows the next one: credits first, then gold, then powerups taken one key at a time from a
 * private copy of the powerup dictionary. Close is overridden to run the same collect coroutine,
 * so base.Close is reached only when no currency or powerups remain. SpriteSelectors index 1 holds
 * the crate image and index 0 the content image.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using Foundation;
using Happy;
using System.Linq;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
    public class UIPopup_CrateRewards : UIPopupButtonImage
    {
        [Inject] Happy.Localization.ILocalizationService LocalizationService;
        [Inject] IAudioController AudioController;
        [Inject] IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] Happy.Messages.IHappyMessengerHub MessengerHub;
        [Inject] IBalanceDataProvider BalanceData;
        [Inject] UserAccount UserAccount;

        public Happy.UI.HappySpriteSelector CrateSpriteSelector { get { return SpriteSelectors[1]; } }

        public Happy.UI.HappySpriteSelector ContentSpriteSelector { get { return SpriteSelectors[0]; } }

        /// <summary>
        /// True once both amounts are 0 or less. PlayCollectRewardEffect zeroes them one at a time
        /// as each currency is collected.
        /// </summary>
        public bool RewardFinished { get { return AwardedCurrency.SoftCurrency <= 0 && AwardedCurrency.HardCurrency <= 0; } }

        public Happy.UI.HappySpriteDictionary PopupImages;
        public Happy.UI.HappySpriteDictionary PowerupImages;

        [SerializeField] Happy.UI.HappyButton OpenCrateButton;
        [SerializeField] Happy.UI.HappyButton CollectRewardsButton;

        /// <summary>
        /// Delays in seconds used by the open and collect coroutines, listed in the order they are
        /// waited on.
        /// </summary>
        public float WaitTimeBeforeShowCrateExplosion = 0f;
        public float WaitTimeAfterExplosionBeforeShowContent = 0f;
        public float WaitTimeAfterCollectBeforeClose = 0f;
        public float WaitTimeBeforeCollectingReward = 0f;

        public GameObject GRP_Collect;
        public GameObject GRP_Open;

        public Happy.UI.HappyText TxtRewardType;
        public Happy.UI.HappyText TxtRewardAmount;

        public ParticleSystem FXMaterialReward;
        public ParticleSystem FXGoldReward;
        public ParticleSystem FXCreditReward;
        public ParticleSystem FXOpenCrate;
        public ParticleSystem FXPUpReward;

        /// <summary>
        /// Starts as Material, the enum's first value, which PlayCollectRewardEffect has no case
        /// for. Setup changes it to Credits, Gold or PUp.
        /// </summary>
        CrateRewardType RewardType;

        /// <summary>
        /// This popup's own currency copy. Its amounts are zeroed as they are collected, and a null
        /// value means no currency reward was set up.
        /// </summary>
        Currency AwardedCurrency;
        PowerUpInfo AwardedPowerup;
        private int PowerupQuantity;

        /// <summary>
        /// Powerups still to show. PUps maps id to quantity, PUpsKeys keeps the order they are
        /// taken in, and SetupForPUps removes each shown one from both.
        /// </summary>
        private Dictionary<string, int> PUps;
        private List<string> PUpsKeys;

        public override void Init(PopupInfo popupInfo)
        {
            base.Init(popupInfo);
            ShowCrate();
        }
        public override void Close()
        {
            // Routes closing through the collect step, so the pending reward is collected and the
            // next one shown before the popup actually closes.
            CollectRewardAndClose();
        }

        public void OpenCrate()
        {
            Foundation.Task.StartCoroutineAsTask(Co_ShowOpenCrateAnimation(), "Co_ShowOpenCrateAnimation");
        }

        private IEnumerator Co_ShowOpenCrateAnimation()
        {
            // Waits, plays the crate explosion, waits again, then swaps the closed-crate group for
            // the content group.
            yield return new WaitForSeconds(WaitTimeBeforeShowCrateExplosion);
            PlayOpenCrateEffect();
            yield return new WaitForSeconds(WaitTimeAfterExplosionBeforeShowContent);
            ShowContent();
        }

        private void PlayOpenCrateEffect()
        {
            FXOpenCrate.gameObject.SetActive(true);
            AudioController.Play(AudioItems.UI_Smash_Crate);
        }

        public void CollectRewardAndClose()
        {
            Foundation.Task.StartCoroutineAsTask(Co_CollectAndClose(), "Co_CollectAndClose");
            // While the crafting tutorial is not done, every collect step publishes the
            // button-lock message with false, hides the first highlight arrow and logs two funnel
            // steps.
            if (!UnlockSystem.IsUnlocked(UnlockId.CraftingTutorialDone))
            {
                MessengerHub.Publish(new CarmaTutorialButtonLocksMessage(this, false));
                HighlightArrows[0].transform.GetComponent<CanvasGroup>().alpha = 0;

                MessengerHub.Publish(new LogFunnelMsg(this, "nuf", 57, "open_crate.png"));
                MessengerHub.Publish(new LogFunnelMsg(this, "nuf", 58, "crates_congrats.png"));
            }
        }

        IEnumerator Co_CollectAndClose()
        {
            // Collecting stays blocked until the next reward is on screen. Only the base.Close
            // path leaves the button blocked.
            Buttons[0].interactable = false;
            yield return new WaitForSeconds(WaitTimeBeforeCollectingReward);
            PlayCollectRewardEffect();
            yield return new WaitForSeconds(WaitTimeAfterCollectBeforeClose);

            #region reward check
            // Worked example: Setup with 100 credits, 5 gold and one powerup first shows the
            // credits. The first collect zeroes SoftCurrency and shows the gold here. The second
            // zeroes HardCurrency and reaches the powerup branch, and the third zeroes
            // PowerupQuantity and closes.
            if (AwardedCurrency != null)
            {
                if (AwardedCurrency.SoftCurrency > 0)
                {
                    Buttons[0].interactable = true;
                    RewardType = CrateRewardType.Credits;
                    CrateSpriteSelector.IconDictionary = PopupImages;
                    ContentSpriteSelector.IconDictionary = PopupImages;
                    TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Credits");
                    ShopRewardData _helper = new ShopRewardData();
                    ContentSpriteSelector.SetInstant(_helper.GenerateCreditImgId(AwardedCurrency.SoftCurrency));
                    TxtRewardAmount.text = AwardedCurrency.SoftCurrency.ToString();
                    yield break;
                }
                if (AwardedCurrency.HardCurrency > 0)
                {
                    Buttons[0].interactable = true;
                    RewardType = CrateRewardType.Gold;
                    CrateSpriteSelector.IconDictionary = PopupImages;
                    ContentSpriteSelector.IconDictionary = PopupImages;
                    TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Gold");
                    ShopRewardData _helper = new ShopRewardData();
                    ContentSpriteSelector.SetInstant(_helper.GenerateGoldImgId(AwardedCurrency.HardCurrency));
                    TxtRewardAmount.text = AwardedCurrency.HardCurrency.ToString();
                    yield break;
                }
            }
            #endregion

            // PUps holds only powerups not yet shown, because SetupForPUps removes each one as it
            // displays it.
            if (PUps != null && PUps.Count > 0)
            {
                Buttons[0].interactable = true;
                SetupForPUps(PUps);
            }
            else
            {
                base.Close();
                yield break;
            }
        }

        private void PlayCollectRewardEffect()
        {
            // Zeroing the collected amount is what lets Co_CollectAndClose move past that reward.
            // A PUp reward replays its particles from the start through Stop, Clear and Play.
            switch (RewardType)
            {
                case CrateRewardType.Credits:
                    FXCreditReward.gameObject.SetActive(true);
                    AudioController.Play(AudioItems.UI_Claim_Credits);
                    AwardedCurrency.SoftCurrency = 0;
                    break;
                case CrateRewardType.Gold:
                    FXGoldReward.gameObject.SetActive(true);
                    AudioController.Play(AudioItems.UI_Claim_Gold);
                    AwardedCurrency.HardCurrency = 0;
                    break;
                case CrateRewardType.PUp:
                    FXPUpReward.gameObject.SetActive(true);
                    FXPUpReward.Stop();
                    FXPUpReward.Clear();
                    FXPUpReward.Play();
                    AudioController.Play(AudioItems.UI_Claim_Material);
                    PowerupQuantity = 0;
                    break;
            }
        }

        private void ShowCrate()
        {
            GRP_Open.SetActive(true);
            GRP_Collect.SetActive(false);
            OpenCrateButton.Highlight(true);
        }

        private void ShowContent()
        {
            GRP_Open.SetActive(false);
            GRP_Collect.SetActive(true);
            CollectRewardsButton.Highlight(true);
        }

        public void SetupForPUpReward(PowerUpInfo pup , int qty)
        {
            this.CrateSpriteSelector.IconDictionary = PowerupImages;
            this.ContentSpriteSelector.IconDictionary = PowerupImages;
            RewardType = CrateRewardType.PUp;
            this.CrateSpriteSelector.SetInstant(GetPUpCategoryIcon(pup.Category));
            this.ContentSpriteSelector.SetInstant(pup.IconId + "_Active");
            TxtRewardType.text = LocalizationService.GetLocalizedText(pup.LocalizedTitleId);
            TxtRewardAmount.text = qty.ToString();
            AwardedPowerup = pup;
            PowerupQuantity = qty;
        }

        private string GetPUpCategoryIcon(int category)
        {
            return string.Empty;
        }

        public void Setup(RewardData data, string crateImgId = "Crate_1_ImgId", string rewardImgId = "Credits_1_ImgId")
        {
            if (data.PUps != null && data.PUps.Count > 0)
            {
                // Copied, so removing shown powerups never alters data.PUps.
                PUps = new Dictionary<string, int>(data.PUps);
                PUpsKeys = PUps.Keys.ToList();
            }

            // Currency takes precedence, and any powerups wait in PUps for later collect steps. If
            // there is neither currency nor a powerup, nothing is set up.
            if (data.Currency.SoftCurrency > 0 || data.Currency.HardCurrency > 0)
            {
                SetupForCurrencyReward(data.Currency, crateImgId, rewardImgId);
                return;
            }

            if (data.PUps != null && data.PUps.Count > 0)
            {
                SetupForPUps(PUps);
                return;
            }
        }
        public void Setup(ShopRewardData data)
        {
            // Same flow as the RewardData overload, except that the crate and reward image ids
            // come from the data itself.
            if (data.PUps != null && data.PUps.Count > 0)
            {
                PUps = new Dictionary<string, int>(data.PUps);
                PUpsKeys = PUps.Keys.ToList();
            }

            if (data.Currency.SoftCurrency > 0 || data.Currency.HardCurrency > 0)
            {
                SetupForCurrencyReward(data.Currency, data.CrateImgId, data.RewardImgId);
                return;
            }

            if (data.PUps != null && data.PUps.Count > 0)
            {
                SetupForPUps(PUps);
                return;
            }
        }

        private void SetupForPUps(Dictionary<string, int> pUps)
        {
            // When nothing is left it logs an error and returns without changing the display.
            if (PUpsKeys.Count <= 0)
            {
                Debug.LogError("Trying to show invalid element from the PUPs rewards");
                return;
            }

            // Takes the front key and removes it from both PUps and PUpsKeys, so the next call
            // moves on to the next powerup.
            var powerupId = PUpsKeys[0];
            var powerup = UserAccount.CreatePowerUpInfo(BalanceData.PowerUps[powerupId]);
            var powerupQty = PUps[powerupId];
            PUps.Remove(powerupId);
            PUpsKeys.RemoveAt(0);
            SetupForPUpReward(powerup, powerupQty);
        }

        private void SetupForCurrencyReward(Currency currency, string crateImgId, string rewardImgId)
        {
            this.CrateSpriteSelector.IconDictionary = PopupImages;
            this.ContentSpriteSelector.IconDictionary = PopupImages;
            this.CrateSpriteSelector.SetInstant(crateImgId);
            this.ContentSpriteSelector.SetInstant(rewardImgId);
            // A new Currency built from the two amounts, so the zeroing in PlayCollectRewardEffect
            // acts on this popup's copy.
            AwardedCurrency = new Currency(currency.SoftCurrency, currency.HardCurrency);
            ShopRewardData _helper = new ShopRewardData();
            // Credits take priority: with 50 soft and 3 hard, the credits show now and the gold on
            // the next collect step. The content image is replaced with the id generated from the
            // amount.
            if (currency.SoftCurrency > 0)
            {
                ContentSpriteSelector.SetInstant(_helper.GenerateCreditImgId(AwardedCurrency.SoftCurrency));
                RewardType = CrateRewardType.Credits;
                TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Credits");
                TxtRewardAmount.text = currency.SoftCurrency.ToString();
                return;
            }
            if (currency.HardCurrency > 0)
            {
                ContentSpriteSelector.SetInstant(_helper.GenerateGoldImgId(AwardedCurrency.HardCurrency));
                RewardType = CrateRewardType.Gold;
                TxtRewardType.text = LocalizationService.GetLocalizedText("UI_Popup_Rewards_Gold");
                TxtRewardAmount.text = currency.HardCurrency.ToString();
                return;
            }

            // Reached only when neither amount is above zero. Both Setup overloads check for that
            // before calling.
            throw new Exception("UIPopup_CrateCollect: currency is empty on setup!");
        }

        private enum CrateRewardType
        {
            Material,
            Credits,
            Gold,
            PUp
        }
    }
}
