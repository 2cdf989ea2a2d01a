/*
 * Drives the hideout upgrade panel from events raised by UI_Hideout_Upgrade, which are connected
 * in OnEnable and disconnected in OnDisable. OnEnable picks the starting slot, Carma when it is
 * unlocked and Power otherwise. Each slot change or successful upgrade runs UpdateUpgradeValues,
 * which refreshes the highlight stars, animators, localized texts, price and purchase-button
 * highlight. Tutorial events turn the stars and description off and back on, and restore
 * interactivity to CanvasGroups on the buttons and the panel. The m_areHighlightStarsEnabled flag
 * is the state those tutorial handlers share with the star refresh.
 */
using Happy.Messages;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Happy;
using Zenject;
using UnityEngine.UI;

namespace Crashers
{
    public class UIHideout_Upgrade_Fraction : MonoBehaviour
    {
        [Inject] private UserAccount UserAccount;

        [SerializeField] private HappyButton PurchaseButton;

        public UI_Hideout_Upgrade UI_Hideout_Upgrade;                       // OUT

		public Animator MainAnimator;                                       // INOUT
		
        public Animator UpgradeInfoPanelAnimator;                           // IN		
        public Animator SelectedSlotIndicator;                              // IN
        /// <summary>
        /// Parallel to UpgradeSuccessIndicators: the id at an index is compared with the slot enum
        /// name, and the animator at the same index is triggered.
        /// </summary>
        public List<string> UpgradeSuccessIndicatorIds;                     // IN
        public List<Animator> UpgradeSuccessIndicators;                     // IN
        public HappyHorizontalScrollSnap SlotSelector;                      // IN

        public SingleCurrencyCostField UpgradeCostCashText;					// IN        
        public LocalizedText[] UpgradeCategoryTexts;                        // IN
        public LocalizedText UpgradeNameText;                               // IN
        public LocalizedText OldUpgradeNameText;                            // IN
        public LocalizedText UpgradeDescriptionText;                        // IN

        public HappyButton CarmaUpgrade;

        private CarUpgrade ActiveUpgrade;

		public UI_HighlightStar HighlightStar_CARMA;						// IN
		public UI_HighlightStar HighlightStar_POWER;						// IN
		public UI_HighlightStar HighlightStar_ARMOR;						// IN
		public UI_HighlightStar HighlightStar_HANDLING;						// IN

        /// <summary>
        /// Slot name passed to ChangeSelectedUpgradeSlot when Carma is unlocked.
        /// </summary>
        public string DefaultUpgradeSlow = "Carma";

		/// <summary>
		/// Prefix joined with the slot enum name, e.g. "CarUpgrade_SlotType_" + "Power" gives
		/// "CarUpgrade_SlotType_Power".
		/// </summary>
		public string LocalizedUpgradeCategoryId = "CarUpgrade_SlotType_";

		/// <summary>
		/// Set false by StartTutorial and true by EnableHighlightStars; while false,
		/// ShowHightlightStars leaves every star hidden.
		/// </summary>
		private bool m_areHighlightStarsEnabled = true;

        public void DisableUpgradeSlotSelectorHighlights()
        {
            SlotSelector.DisableButtonHighlights();
        }

        public void EnableUpgradeSlotSelectorHighlights()
        {
            SlotSelector.EnableButtonHighlights();
        }

        public void HighlightPurchaseButton()
        {
            PurchaseButton.Highlight(true);
        }

        private void OnEnable()
        {
            SlotSelector.HighlightActivatedButton = false;
            SlotSelector.HighlightFocusedButton = false;
            // Events are connected before the slot is chosen so that any OnSelectedSlotChanged
            // raised by the selection below is handled here.
            ConnectEvents();

            if (UI_Hideout_Upgrade.IsCarmaUnlocked)
            {
                UI_Hideout_Upgrade.ChangeSelectedUpgradeSlot(DefaultUpgradeSlow);
                CarmaUpgrade.interactable = true;
            }
            else
            {
                UI_Hideout_Upgrade.ChangeSelectedUpgradeSlot("Power");
                CarmaUpgrade.interactable = false;
            }
        }

        private void OnDisable()
        {
            // Pairs with ConnectEvents in OnEnable so that enabling the panel again doesn't add a
            // second copy of each handler.
            DisconnectEvents();
        }
        
        private void StartTutorial()
        {
            DisableHighlightStars();
            DisableUpgradeDescription();
        }
        
        private void FinishTutorial()
        {
            UnlockCarmaSlot();

            ResetCarmaAndPurchaseButton();

            EnableHighlightStars();
            EnableUpgradeDescription();
        }
        
        /// <summary>
        /// Restores interactivity on the purchase button's and the panel's CanvasGroups, then
        /// brings back the stars and description.
        /// </summary>
        private void FinishUpgradeTutorial()
        {
            {	// Unhighlight the purchase button
                CanvasGroup canvasGroup = PurchaseButton.GetComponent<CanvasGroup>();
                canvasGroup.interactable = true;
                PurchaseButton.Unhighlight();
            }

            {	// Unhighlight the whole panel
                CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
                canvasGroup.interactable = true;
            }

			EnableHighlightStars();
            EnableUpgradeDescription();
        }
        
        private void UnlockCarmaSlot()
        {
            CarmaUpgrade.interactable = true;
        }
        
        private void ResetCarmaAndPurchaseButton()
        {
            {
                CanvasGroup canvasGroup = CarmaUpgrade.GetComponent<CanvasGroup>();
                canvasGroup.interactable = true;
                // Unity destroys the component at the end of the frame, so the interactable value
                // set just above holds until then.
                Destroy(canvasGroup);
            }

            {
                CanvasGroup canvasGroup = PurchaseButton.GetComponent<CanvasGroup>();
                canvasGroup.interactable = true;
                Destroy(canvasGroup);
            }

            // The panel's own CanvasGroup is only made interactable, not destroyed.
            UI_Hideout_Upgrade.CanvasGroup.interactable = true;
        }

        private void ConnectEvents()
        {
            UI_Hideout_Upgrade.OnSelectedSlotChanged += UpdateUpgradeValues;
            UI_Hideout_Upgrade.OnUpgradeSucceeded += ShowUpgradeEffectAndUpdateUpgradeValues;
            UI_Hideout_Upgrade.OnCarmaTutorialStarted += StartTutorial;
            UI_Hideout_Upgrade.OnCarmaUnlocked += FinishTutorial;
            UI_Hideout_Upgrade.OnUpgradeTutorialFinished += FinishUpgradeTutorial;
        }

        private void DisconnectEvents()
        {
            UI_Hideout_Upgrade.OnSelectedSlotChanged -= UpdateUpgradeValues;
            UI_Hideout_Upgrade.OnUpgradeSucceeded -= ShowUpgradeEffectAndUpdateUpgradeValues;
            UI_Hideout_Upgrade.OnCarmaTutorialStarted -= StartTutorial;
            UI_Hideout_Upgrade.OnCarmaUnlocked -= FinishTutorial;
            UI_Hideout_Upgrade.OnUpgradeTutorialFinished -= FinishUpgradeTutorial;
        }

        private void DisableUpgradeDescription()
        {
            UpgradeDescriptionText.gameObject.SetActive(false);
        }

        private void EnableUpgradeDescription()
        {
            UpgradeDescriptionText.gameObject.SetActive(true);
        }

		private void DisableHighlightStars()
		{
			m_areHighlightStarsEnabled = false;

			HighlightStar_CARMA.Hide();
			HighlightStar_POWER.Hide();
			HighlightStar_ARMOR.Hide();
			HighlightStar_HANDLING.Hide();
		}

		public void EnableHighlightStars()
		{
			m_areHighlightStarsEnabled = true;
			ShowHightlightStars();
		}

		/// <summary>
		/// Hides all four stars first so that a slot which no longer qualifies loses its star; the
		/// two early returns leave them all hidden.
		/// </summary>
		private void ShowHightlightStars()
		{
			HighlightStar_CARMA.Hide();
			HighlightStar_POWER.Hide();
			HighlightStar_ARMOR.Hide();
			HighlightStar_HANDLING.Hide();

			if ( m_areHighlightStarsEnabled == false )
				return;

			if ( UI_Hideout_Upgrade.IsUpgradeTutorialDone == false )
				return;

			foreach( KeyValuePair<CarUpgrade.SlotType, CarUpgrade> kvpair in UI_Hideout_Upgrade.GetSelectedCar().AvailableUpgrades )
			{	
				// The Carma slot never gets a star while Carma is locked.
				if ( UI_Hideout_Upgrade.IsCarmaUnlocked == false && kvpair.Key == CarUpgrade.SlotType.Carma )
				{
					continue;
				}

				// A star needs cost not above the player's soft currency: cost 500 with 400 owned
				// is skipped, while cost 400 with 400 owned is shown.
				if ( kvpair.Value.Cost.SoftCurrency > UI_Hideout_Upgrade.GetPlayerCurrency().SoftCurrency )
					continue;

				switch( kvpair.Value.Slot )
				{
				case CarUpgrade.SlotType.Carma:
					HighlightStar_CARMA.Show();
					break;
				case CarUpgrade.SlotType.Power:
					HighlightStar_POWER.Show();
					break;
				case CarUpgrade.SlotType.Armor:
					HighlightStar_ARMOR.Show();
					break;
				case CarUpgrade.SlotType.Handling:
					HighlightStar_HANDLING.Show();
					break;
				default: break;
				}
			}
		}

		/// <summary>
		/// Plays the success animation for the selected slot, then refreshes the panel with the
		/// current selection.
		/// </summary>
		private void ShowUpgradeEffectAndUpdateUpgradeValues()
		{
			CarUpgrade.SlotType selectedSlotType = UI_Hideout_Upgrade.SelectedSlot;
            for (int index = 0; index < UpgradeSuccessIndicatorIds.Count; index++)
            {
                if (UpgradeSuccessIndicatorIds[index] == selectedSlotType.ToString())
                {
                    UpgradeSuccessIndicators[index].SetTrigger("Trigger");
                }
            }
            UpdateUpgradeValues(UI_Hideout_Upgrade.SelectedSlot, UI_Hideout_Upgrade.SelectedUpgrade);
        }
        
        /// <summary>
        /// Handler for OnSelectedSlotChanged and the final step after a successful upgrade;
        /// _newUpgrade is null when the slot has nothing to buy.
        /// </summary>
        private void UpdateUpgradeValues(CarUpgrade.SlotType _newSlot, CarUpgrade _newUpgrade)
        {
        	ShowHightlightStars();

            // Animate Upgrade info panel
            UpgradeInfoPanelAnimator.SetBool("UpgradeAvailable", _newUpgrade != null);

            // Animate Slot selection indicator
            SelectedSlotIndicator.SetTrigger(_newSlot.ToString());

            // Select new button on Slot Selector
            SlotSelector.Select(_newSlot.ToString(), true);

            // Show the category of the new slot
            for (int index = 0; index < UpgradeCategoryTexts.Length; index++)
            {
                UpgradeCategoryTexts[index].TextID = LocalizedUpgradeCategoryId + _newSlot.ToString();
            }

            // With no current upgrade in the slot, the old-name text is cleared rather than left
            // showing the previous slot's name.
            if (UI_Hideout_Upgrade.CurrentUpgrade == null)
            {
                OldUpgradeNameText.DefaultText = string.Empty;
                OldUpgradeNameText.SetTextId(string.Empty);
            }
            else
            {
                OldUpgradeNameText.SetTextId(UI_Hideout_Upgrade.CurrentUpgrade.UpgradeId);
            }

            // With no new upgrade, only the description is cleared; name, price and purchase
            // highlight keep their previous values.
            if (_newUpgrade == null)
            {
                UpgradeDescriptionText.DefaultText = string.Empty;
                UpgradeDescriptionText.SetTextId(string.Empty);
                return;
            }

            UpgradeNameText.SetTextId(_newUpgrade.UpgradeId);
            UpgradeDescriptionText.SetTextId(_newUpgrade.UpgradeDescriptionId);
            
            MaterialDiscountInfo discountInfo = UI_Hideout_Upgrade.GetDiscountInfo(_newUpgrade);

            UpgradeCostCashText.SetPrice(_newUpgrade.Cost);
            // The price field shows the discount percentage for the soft currency.
            UpgradeCostCashText.SetDiscount(discountInfo.DiscountInPercent, CurrencyId.SoftCurrency);

            // Equal amounts count as affordable: 300 owned against a cost of 300 highlights the
            // button.
            if (CanAffordCarWithSoftCurrency(_newUpgrade.Cost))
            {
                PurchaseButton.Highlight(true);
            }
            else
            {
                PurchaseButton.Unhighlight();
            }
        }

        /// <summary>
        /// Compares only the soft-currency part of the price with the account's soft currency.
        /// </summary>
        public bool CanAffordCarWithSoftCurrency(Price cost)
        {
            return UserAccount.Currency.SoftCurrency >= cost.SoftCurrency;
        }
    }
}
