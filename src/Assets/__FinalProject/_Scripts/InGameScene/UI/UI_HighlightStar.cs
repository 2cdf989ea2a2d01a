/*
 * Controls a highlight star on a garage or menu button, together with an animated throbber child.
 * The Show and Hide methods fade the star through a CanvasGroup's alpha. Query methods show or
 * hide it based on the account's newly unlocked cars or an affordable upgrade, and return whether
 * it is shown. When a button with an animator is linked, Update drives the throbber from the
 * button's state each frame. Otherwise Show and Hide switch the throbber themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UI_HighlightStar : MonoBehaviour
	{
		private const string TAG = "HighlightStar";

		[SerializeField]
		private CanvasGroup CanvasGroup;

		[SerializeField]
		private GameObject DefaultStar;

		[SerializeField]
		private GameObject SilverStar;

        [SerializeField]
        private Happy.UI.HappyButton HappyButton;

        [Inject]
        private UserAccount UserAccount;

        [Inject]
        private IUnlockSystem<UnlockId> UnlockSystem;

        private Animator starThrobber;

		private void Awake()
		{
			// Takes the first Animator on this object or its children as the throbber. It starts
			// inactive, and Update, Show or ShowAlternate turn it on.
			this.starThrobber = this.GetComponentInChildren<Animator>();
			// Sets alpha on the CanvasGroup component of this object, which may be a different one
			// from the serialized CanvasGroup used by Show and Hide.
			this.GetComponent<CanvasGroup>().alpha = 1f;
            this.starThrobber.gameObject.SetActive(false);
		}

        private void Update()
        {
            // Without a linked button, or while the button or its animator is inactive, the
            // throbber is left as it is.
            if (this.HappyButton != null)
            {
                if (this.HappyButton.isActiveAndEnabled == false)
                {
                    return;
                }

                if (this.HappyButton.animator == null || this.HappyButton.animator.isActiveAndEnabled == false)
                {
                    return;
                }

                // A world scale x of zero means the button is collapsed, so the throbber is turned
                // off.
                if (this.gameObject.transform.lossyScale.x == 0f)
                {
                    this.starThrobber.gameObject.SetActive(false);
                }
                else if (this.HappyButton.interactable == false || this.HappyButton.GetAnimationSelectedStateIsDisabled() == true
                    || this.HappyButton.animator.GetCurrentAnimatorStateInfo(0).IsName("Locked") == true)
                {
                    // The throbber is toggled only when its state has to change, which avoids
                    // calling SetActive every frame.
                    if (this.starThrobber.gameObject.activeSelf == true)
                    {
                        this.starThrobber.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (this.starThrobber.gameObject.activeSelf == false)
                    {
                        this.starThrobber.gameObject.SetActive(true);
                    }
                }
            }
        }

        public bool ShowGarageHighlight()
        {
            if (this.UserAccount.UnlockedCars.IsAnyCarNewlyUnlocked() == true)
            {
                this.Show();
                return true;
            }

            this.Hide();
            return false;
        }

        public bool ShowCarHighlight(string carId)
        {
            var unlockedGuid = this.UserAccount.UnlockedCars.IsCarNewlyUnlocked(carId);
            if (unlockedGuid == true)
            {
                this.Show();
                return true;
            }

            this.Hide();
            return false;
        }

        public bool ShowWeightclassHighlight(WeightClass weightClass)
        {
            if (this.UserAccount.UnlockedCars.IsCarNewlyUnlockedInWeightclass(weightClass) == true)
            {
                this.Show();
                return true;
            }

            this.Hide();
            return false;
        }

        /// <summary>
        /// Garage slots use the same rule as the garage entry: any newly unlocked car.
        /// </summary>
        public bool ShowGarageSlotHighlight()
        {
            return this.ShowGarageHighlight();
        }

        public void SetUnlockedCarSeen(string carId)
        {
            this.UserAccount.UnlockedCars.SetUnlockedCarSeen(carId);
        }

		public bool ShowAvailableUpgradeHighlight()
		{
            // Hides first, so every path that returns false leaves the star hidden.
            this.Hide();

            // No highlight at all until the upgrade tutorial unlock is reached.
            if (this.UnlockSystem.IsLocked(UnlockId.UpgradeTutorialDone) == true)
            {
                return false;
            }

            bool isCarmaLocked = this.UnlockSystem.IsLocked(UnlockId.CarmaUnlocked);
			int credits = this.UserAccount.Currency.SoftCurrency;
			foreach (KeyValuePair<CarUpgrade.SlotType, CarUpgrade> keyValuePair in this.UserAccount.CurrentCar.AvailableUpgrades)
			{
				// The Carma slot is ignored while Carma is locked.
				if (keyValuePair.Key == CarUpgrade.SlotType.Carma && isCarmaLocked == true)
				{
					continue;
				}

				// Shows on the first upgrade that is affordable with soft currency. For example,
				// with 500 credits and costs of 600 and 400, the star shows at the second upgrade.
				if (credits >= keyValuePair.Value.Cost.SoftCurrency)
				{
                    this.Show();
					return true;
				}
			}

            return false;
		}

		public void Show()
		{
			if (this.CanvasGroup == null)
			{
                Happy.Feedback_.Feedback.Log(TAG, "CanvasGroup has not been setted!");
				return;
			}

			this.CanvasGroup.alpha = 1f;

            // The throbber is switched here only when the button has no animator. Otherwise Update
            // owns it.
            if (this.HappyButton != null && this.HappyButton.animator == null)
            {
                this.starThrobber.gameObject.SetActive(true);
            }
		}

		public void ShowAlternate()
		{
			Happy.Feedback_.Feedback.Log(TAG, "It's a silver star!");
            if (this.CanvasGroup == null)
			{
                Happy.Feedback_.Feedback.Log(TAG, "CanvasGroup has not been setted!");
				return;
			}

            if (this.DefaultStar == null || this.SilverStar == null)
			{
                Happy.Feedback_.Feedback.Log(TAG, "Either DefaultStar or SilverStar were null!");
				return;
			}

            // Swaps to the silver star. Show and Hide don't switch back to the default star.
            this.DefaultStar.SetActive(false);
            this.SilverStar.SetActive(true);
            this.CanvasGroup.alpha = 1f;

            if (this.HappyButton != null && this.HappyButton.animator == null)
            {
                this.starThrobber.gameObject.SetActive(true);
            }
		}

		public void Hide()
		{
			if (this.CanvasGroup == null)
			{
                Happy.Feedback_.Feedback.Log(TAG, "CanvasGroup has not been setted!");
				return;
			}

			this.CanvasGroup.alpha = 0f;

            if (this.HappyButton != null && this.HappyButton.animator == null)
            {
                this.starThrobber.gameObject.SetActive(false);
            }
		}
	}
}
