/*
 * Fills a power-up purchase popup from an IPowerItemInfo: prices, whether each currency button can
 * be pressed, localized title and description, icon, and an extra line whose number comes from
 * balance data. Init only forwards to the base popup, so SetupPowerupInfo must be called before an
 * item is shown.
 */
using System.Collections.Generic;
using Happy;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UIPopupPowerupPurchase : UIPopupButtonText 
	{
		[Inject]
		ILocalizationService LocalizationService;
		[Inject]
		IBalanceDataProvider BalanceDataProvider;
        [Inject]
        private UserAccount userAccount;

		[SerializeField]
		public List<HappySpriteSelector> SpriteSelectors;
		public HappyText PowerupTitle;
		public HappyText PowerupDesc;
		public HappyText PowerupMoreInfo;
		public HappyText HardCost;
		public HappyText SoftCost;
		public IPowerItemInfo PowerupInfo;

		/// <summary>
		/// The first selector is the main icon, which SetupPowerupInfo sets to the power-up's
		/// IconId.
		/// </summary>
		public HappySpriteSelector SpriteSelector
		{
			get{ return SpriteSelectors[0]; }
		}

		public override void Init (PopupInfo popupInfo)
		{
			base.Init (popupInfo);

		}

		public void SetupPowerupInfo(IPowerItemInfo powerupInfo)
		{
			PowerupInfo = powerupInfo;

			HardCost.text = PowerupInfo.Cost.HardCurrency.ToString();
			SoftCost.text = PowerupInfo.Cost.SoftCurrency.ToString();

			// Buttons[0] is tied to hard currency and Buttons[1] to soft currency. Each is
			// disabled when the account balance is below the price, and this method never
			// re-enables either one.
			if(PowerupInfo.Cost.HardCurrency > userAccount.Currency.HardCurrency){
				Buttons[0].interactable = false;
			}

			if(PowerupInfo.Cost.SoftCurrency > userAccount.Currency.SoftCurrency){
				Buttons[1].interactable = false;
			}

			PowerupTitle.text = LocalizationService.GetLocalizedText (PowerupInfo.LocalizedTitleId);
			PowerupDesc.text = LocalizationService.GetLocalizedText (PowerupInfo.LocalizedDescriptionId);
			SpriteSelector.SetInstant (PowerupInfo.IconId);

            float value = 0;
            bool activateShiftText = userAccount.DoWeHaveEmptyCategories(); 
            // Speed always gets the shift text. Mass gets the shift text only while the account
            // has empty categories, and the handling text otherwise.
            if (PowerupInfo.Category == Category.Speed || PowerupInfo.Category == Category.Mass)
            {
                if (PowerupInfo.Category == Category.Speed || activateShiftText)
                {
                    PowerupMoreInfo.text = LocalizationService.GetLocalizedText("UI_POWERUP_PURCHASE_SHIFT_DESC");
                }
                else
                {
                    PowerupMoreInfo.text = LocalizationService.GetLocalizedText("UI_POWERUP_PURCHASE_HANDLING_DESC");
                }

                if (BalanceDataProvider.PowerUps.ContainsKey(PowerupInfo.Id))
                {
                    // Reads the first stat modifier of the first effect. Without a balance entry
                    // for this Id, the value stays 0.
                    var statMod = BalanceDataProvider.PowerUps[PowerupInfo.Id].PowerUpEffects[0].StatMods[0];
                    value = statMod.Value;
                }

                try
                {
                    // 100 / (2 / value) equals 50 * value; for example, a modifier of 0.4 gives
                    // 100 / 5 = 20.
                    value = 100 / (2 / value);
                }
                catch (System.DivideByZeroException)
                {
                    value = 100f;
                }

                
            }
            else
            {
                // Power-ups of other categories show the raw modifier value without scaling.
                PowerupMoreInfo.text = LocalizationService.GetLocalizedText("UI_POWERUP_PURCHASE_BOOST_DESC");
                if (BalanceDataProvider.PowerUps.ContainsKey(PowerupInfo.Id))
                {
                    value = BalanceDataProvider.PowerUps[PowerupInfo.Id].PowerUpEffects[0].StatMods[0].Value;
                }
            }

            // The localized text works as a format string: {0} receives the title and {1} the
            // value.
            PowerupMoreInfo.text = string.Format(PowerupMoreInfo.text, PowerupTitle.text, value);
		}


		public void SetButtonText(int index, string text)
		{
			// Finds a HappyButton under the given entry of Buttons, then the first HappyText below
			// that button.
			var button = Buttons [index].GetComponentInChildren<HappyButton> ();
			var buttonText = button.GetComponentInChildren<HappyText> ();
			buttonText.text = text;
		}

		private void SetupImages(HappySpriteDictionary dic, List<string> spriteIds)
		{
			// Pairs selectors and sprite ids by index, so spriteIds needs at least as many entries
			// as SpriteSelectors.
			for (int i = 0; i < SpriteSelectors.Count; i++) 
			{
				SpriteSelectors [i].IconDictionary = dic;
				SpriteSelectors [i].SetInstant (spriteIds [i]);
			}
		}
	}
}
