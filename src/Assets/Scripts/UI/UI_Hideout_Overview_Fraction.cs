/*
 * Enables and disables the hideout overview's Upgrade, Darkweb, Garage and Race buttons from
 * unlock flags, and shows or hides the shop specials button from timed-offer results. Button
 * states are set once after injection and again whenever the overview raises OnAccountChanged.
 * Start subscribes to timed-offer refreshes and to account changes, and OnDestroy removes both
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Happy.UI;
using Happy.Localization;
using Happy.Messages;
using Zenject;

namespace Crashers
{
	public class UIHideout_Overview_Fraction : MonoBehaviour
	{
		public UI_Hideout_Overview UI_Hideout_Overview;				// OUT
		public UI_HighlightStar GarageHighlightStar;				// OUT
		public UI_HighlightStar UpgradeHighlightStar;				// OUT
		public CanvasGroup UpgradeButton;							// OUT
		public CanvasGroup GarageButton;							// OUT
		public CanvasGroup DarkwebButton;							// OUT
		public CanvasGroup RaceButton;								// OUT
		public Animator MainAnimator;								// IN

		[SerializeField] private UI_ShopSpecialsButton ShopSpecialsButton;

		[SerializeField] private UI_DarkwebSpecialsButton DarkwebSpecialsButton;

		[Inject] private IUnlockSystem<UnlockId> UnlockSystem;
		[Inject] private IHappyMessengerHub MessageHub;
		[Inject] private UserAccount UserAccount;
		[Inject] private TimedOfferDataContainer TimedOfferDataContainer;

		/// <summary>
		/// Runs after Zenject has filled the injected fields, so UnlockSystem is usable here.
		/// </summary>
		[PostInject]
		private void Init()
		{
			UpgradeButton.interactable = UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone);
		
			DarkwebButton.interactable = UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone) && UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked);

			GarageButton.interactable = UnlockSystem.IsUnlocked(UnlockId.GarageUnlocked);
			
			bool isRaceTutDone = UnlockSystem.IsUnlocked(UnlockId.BuyCarTutorialFinished) && !UnlockSystem.IsUnlocked(UnlockId.SecondRaceWon);
			// Race is enabled whenever the upgrade tutorial is done; otherwise only when the
			// buy-car tutorial is finished and SecondRaceWon is not yet unlocked.
			RaceButton.interactable = UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone) ? true : isRaceTutDone;
		}

		private void Start()
		{		
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived += RefreshTimedOffers;
			// Applies the last cached results right away so the specials button is correct before
			// the next refresh event arrives.
			RefreshTimedOffers(TimedOfferDataContainer.UpdatedTimedOffers);
			UI_Hideout_Overview.OnAccountChanged += HandleAccountChanged;

			ShowHighlightStar();
		}

		private void OnDestroy()
		{
			UI_Hideout_Overview.OnAccountChanged -= HandleAccountChanged;
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived -= RefreshTimedOffers;
		}

		private void HandleAccountChanged()
		{
			// Unity's overloaded equality makes this true once the component is destroyed, so a
			// late event doesn't touch destroyed buttons.
			if(this == null || UnlockSystem == null)
				return;
			
			UpgradeButton.interactable = UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone);
			DarkwebButton.interactable = UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone) && UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked);
			GarageButton.interactable = UnlockSystem.IsUnlocked(UnlockId.GarageUnlocked);
			bool isRaceTutDone = UnlockSystem.IsUnlocked(UnlockId.BuyCarTutorialFinished) && !UnlockSystem.IsUnlocked(UnlockId.SecondRaceWon);
			RaceButton.interactable = UnlockSystem.IsUnlocked(UnlockId.UpgradeTutorialDone) ? true : isRaceTutDone;
		}

		private void ShowHighlightStar()
		{
			GarageHighlightStar.ShowGarageHighlight();
			UpgradeHighlightStar.ShowAvailableUpgradeHighlight();
		}

		private void RefreshTimedOffers(TimedOfferRefreshResults results)
		{
			// Offers with 5 seconds or less left fall through: at 5 the boss offer or Hide is
			// used, while at 6 the shop offer is shown.
			if ( results != null && results.IsShopOfferAvailable && results.ShortestShopOfferDurationSeconds > 5 )		// Hide when its almost done
			{
				UpdateShopSpecialButton(results.ShortestShopOfferDurationSeconds, results.ShortestShopOfferId);
			}
			else if ( UserAccount.HasValidBossOffer() )
			{
				// The boss offer has no offer id, so an empty id is passed for the highlight star.
				UpdateShopSpecialButton(UserAccount.BossOffer.RemainingTime, string.Empty);
			}
			else
			{
				ShopSpecialsButton.Hide();
			}
		}

		private void UpdateShopSpecialButton(int durationInSeconds, string offerId)
		{
			ShopSpecialsButton.Show();
			ShopSpecialsButton.ShowDuration(durationInSeconds);
			ShopSpecialsButton.ShowHighlightStar(offerId);
		}
	}
}
