/*
 * Decides whether to offer the rate-the-app popup and, when it is shown, wires its three buttons
 * so each one publishes a UserRatedAppMessage carrying its choice and the FromDaily value.
 * ShouldShowRateMe stores FromDaily, so it must return true before ShowRateMeDialogue runs for the
 * daily flag to be carried. The NO and YES buttons write their enum value to
 * UserAccount.UserHasRatedApp, and ShouldShowRateMe checks that field against zero. LATER writes
 * nothing there. YES also opens the review page.
 */
using UnityEngine;

namespace Crashers
{
	public class UI_RateMe
	{
		private const string iOS_Six_and_Under_URL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={APP_ID}";
		private const string iOS_Seven_URL = "itms-apps://itunes.apple.com/app/id{APP_ID}";
		private const string iOS_Eight_and_Above_URL = "itms-apps://itunes.apple.com/app/id{APP_ID}?action=write-review";
		private const string iOS_Eight_and_Above_URL_2 = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id={APP_ID}&amp;onlyLatestVersion=true&amp;pageNumber=0&amp;sortOrdering=1&amp;type=Purple+Software";
		private const string android_URL = "https://play.google.com/store/apps/details?id={APP_ID}";

		private string ident = "com.quavetix.crashers";

		private IPopupSystem PopupSystem;
		private UserAccount UserAccount;
		private Happy.Messages.IHappyMessengerHub MessengerHub;

		public UI_RateMe(IPopupSystem pPopupSystem, UserAccount pUserAccount, Happy.Messages.IHappyMessengerHub pMessengerHub)
		{
			PopupSystem = pPopupSystem;
			UserAccount = pUserAccount;
			MessengerHub = pMessengerHub;
		}

		/// <summary>
		/// Daily flag from the last ShouldShowRateMe call that returned true; every button's
		/// message sends it.
		/// </summary>
		private int FromDaily;

		public void ShowRateMeDialogue()
		{
			PopupInfo info = PopupSystem.GetPredefinedPopupInfo("RateMe");

			// Buttons are indexed 0 = no, 1 = later and 2 = yes, so the callback needs a
			// UIPopupButtonText with at least three buttons.
			PopupSystem.ShowPopup<GameStates.GameStateId>(info, GameStates.GameStateId.Menu, delegate(UIPopupBase popup) {
				UIPopupButtonText popupResult = popup as UIPopupButtonText;

				popupResult.Buttons[0].onClick.AddListener(() => {
					MessengerHub.Publish(new UserRatedAppMessage(this, (int)UserRatedEnum.NO, FromDaily));
					UserAccount.UserHasRatedApp = (int)UserRatedEnum.NO;

					popupResult.Close();
				});

				popupResult.Buttons[1].onClick.AddListener(() => {
					MessengerHub.Publish(new UserRatedAppMessage(this, (int)UserRatedEnum.LATER, FromDaily));

					popupResult.Close();
				});

				popupResult.Buttons[2].onClick.AddListener(() => {
					MessengerHub.Publish(new UserRatedAppMessage(this, (int)UserRatedEnum.YES, FromDaily));

					UserAccount.UserHasRatedApp = (int)UserRatedEnum.YES;
					OpenToReviewPage();

					popupResult.Close();
				});
			},
			delegate() {
				//no OnOpen action
			});

			// Set as soon as the popup is requested rather than on a button press, so
			// ShouldShowRateMe refuses for the rest of the session even if no button is chosen.
			UserAccount.ShownRateThisSession = true;
		}

		/// <summary>
		/// Checks run in order, and any failure returns false without touching FromDaily. With
		/// pDaily 1, a one-off daily prompt already shown blocks it; after that, any recorded
		/// rating, Light zone main progress under 15, or a prompt earlier this session also blocks
		/// it. E.g. progress 14 gives false; progress 15 with nothing else set gives true and sets
		/// FromDaily = pDaily.
		/// </summary>
		public bool ShouldShowRateMe(int pDaily = 0)
		{
			if(pDaily == 1 && UserAccount.OneOffDailyRateShown == 1)
			{
				return false;
			}

			if(UserAccount.UserHasRatedApp != 0)
			{
				return false;
			}
			
			if(UserAccount.Zones["Light"].MainLocationProgress < 15)
			{
				return false;
			}

			if(UserAccount.ShownRateThisSession == true)
			{
				return false;
			}

			FromDaily = pDaily;

			return true;
		}

		public void OpenToReviewPage()
		{
			string url = string.Empty;
		
			url = android_URL;

			// The {APP_ID} placeholder is replaced with ident before the URL is handed to
			// Application.OpenURL.
			url = url.Replace("{APP_ID}", ident);

			Application.OpenURL(url); 
		}
	}
}
