/*
 * Darkweb tab that lists the user's available sponsors and lets the user buy them. Show attaches
 * to each sponsor the offer with a matching id, activates the tab, subscribes to the buy and
 * activation messages, and builds the list. Hide unsubscribes and deactivates the tab. BuyItem
 * publishes a BuySponsorMsg, and the reply arrives through the hub: success reads the sponsors
 * again, raises OnSponsorPurchased and refreshes the items, while failure refreshes the items and
 * shows a popup chosen by the error code. The missing-gold popup can send the user to the gold
 * shop after a one-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using System.Linq;
using UnityEngine;
using Zenject;
using Feedback = Happy.Feedback_.Feedback;
using UnityEngine.Events;

/// <summary>
/// Provides functionality for the buy sponsored in the Darkweb.
/// </summary>
namespace Crashers.UI.DarkWeb {
	public class SelloutBiz : UI_DarkwebPowerItemTab, IUITab {

		private const string LIST_ELEMENT_ASSET_ID = "DarkWebSponsorElement";

		/// <summary>
		/// Starts with an empty handler, so SponsorUnlocked can raise it without a null check.
		/// </summary>
		[FractionEvent]
		public event System.Action OnSponsorPurchased = () => { };

		private const string LOG_TAG = "SelloutBiz";

		[Inject]
		private IHappyMessengerHub MessageHub;
		/// <summary>
		/// Tokens from ConnectEventMessages. DisconnectEventMessages unsubscribes and clears only
		/// the non-null ones, so Hide before any Show does no harm.
		/// </summary>
		private HappyMessageSubscriptionToken BuySponsorSuccessToken;
		private HappyMessageSubscriptionToken BuySponsorFailedToken;
		private HappyMessageSubscriptionToken ActivateSponsorSuccessToken;
		private HappyMessageSubscriptionToken ActivateSponsorFailedToken;
		/// <summary>
		/// The sponsor list from the last read of UserAccount; SponsorUnlockFailed refreshes with
		/// it without reading again.
		/// </summary>
		private List<IPowerItemInfo> AvailableSponsors;

		//injected SR
		[Inject] private IBalanceDataProvider BalanceDataProvider;
		[Inject] private UserAccount UserAccount;
		[Inject] private IPopupSystem PopupSystem;
		[Inject] private IHappyMessengerHub MessengerHub;
		[Inject] private ILocaTagStorage LocaStorage;
		[Inject] private ILocalizationService LocalizationService;

		/// <summary>
		/// Write-only. Set it before Show, which matches offers to sponsors by PowerItemId against
		/// sponsor Id.
		/// </summary>
		public List<DarkwebPowerItemOfferData> SponsorOfferData {
			set { m_sponsorOfferData = value; }
		}
		List<DarkwebPowerItemOfferData> m_sponsorOfferData = new List<DarkwebPowerItemOfferData>();
		
		public void Show() {
			//Iterate over all available sponsors, see if we have an offer for them,
			//and then set the offer data.
			AvailableSponsors = UserAccount.AvailableSponsors.Cast<IPowerItemInfo>().ToList();
			// Each sponsor gets the first offer with its id, or null when none matches, so
			// discount data from an earlier Show is replaced.
			foreach(IPowerItemInfo sponsor in AvailableSponsors) {
				DarkwebPowerItemOfferData currentOffer = null;
				foreach(DarkwebPowerItemOfferData offer in m_sponsorOfferData) {
					if(offer.PowerItemId == sponsor.Id) {
						currentOffer = offer;
						break;
					}
				}
				sponsor.DiscountOfferData = currentOffer;
			}

			gameObject.SetActive(true);
			ConnectEventMessages();
			UpdateUIList(AvailableSponsors);
		}

		public void Hide() {
			DisconnectEventMessages();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The base call runs first, so it has already happened when a non-sponsor item then throws
		/// InvalidCastException. Only a SponsorInfo leads to a published purchase request.
		/// </summary>
		protected override void BuyItem(IPowerItemInfo itemInfo, CurrencyId currencyId) {
			base.BuyItem(itemInfo, currencyId);

			SponsorInfo sponsorInfo = itemInfo as SponsorInfo;
			if(sponsorInfo == null) {
				throw new System.InvalidCastException("Argument is no valid SponsorInfo");
			}

			MessageHub.Publish(new BuySponsorMsg(this, sponsorInfo, currencyId, 1));
		}

		protected override string GetAssetId() {
			return LIST_ELEMENT_ASSET_ID;
		}

		/// <summary>
		/// The list is read from UserAccount again before the event is raised and the items are
		/// refreshed.
		/// </summary>
		private void SponsorUnlocked(BuySponsorMsg.Success msg) {
			AvailableSponsors = UserAccount.AvailableSponsors.Cast<IPowerItemInfo>().ToList();
			OnSponsorPurchased();
			RefreshPowerItems(AvailableSponsors);
		}
		/// <summary>
		/// Refreshes with the cached list first; any error code other than the three checked shows
		/// no popup.
		/// </summary>
		private void SponsorUnlockFailed(BuySponsorMsg.Failure msg) {
			RefreshPowerItems(AvailableSponsors);
			if(msg.error == "INSUFFICIENT_FUNDS") {
				ShowMissingGoldPopup();
			} else if(msg.error == "SPONSOR_LOCKED") {
				ShowSponsorLockedPopup(msg.driver, msg.weightId, msg.sponsorId);
			} else if(msg.error == "CATEGORY_ALREADY_ACTIVE") {
				//an item of the same category is already active; show popup with loca
				ShowSponsorAlreadyActivePopup();
			}
		}

		/// <summary>
		/// Shows the popup to tell that the category is exclusively used already.
		/// </summary>
		private void ShowSponsorAlreadyActivePopup() {
			
			// Reuses the predefined SponsorLockedPopup layout with different title and message
			// ids.
			PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("SponsorLockedPopup");
			popupInfo.TitleId = "UI_DWeb_Powerup_Already_Active_Title";
			popupInfo.MessageId = "UI_Dweb_Sponsor_Already_Active_Desc";

			// The result is dereferenced without a check, so an item in the Criticism category
			// must be active whenever this popup is shown; its localized title fills the SPONSOR
			// tag.
			IPowerItemInfo activeSponsor = this.UserAccount.GetActivePowerItemInCategory((int)ShopCategories.Criticism);
			string activeSponsorName = activeSponsor.LocalizedTitleId;

			string localizedName = LocalizationService.GetLocalizedText(activeSponsorName);
			LocaStorage.SetLocaTag("SPONSOR", localizedName);

			// Casts the popup to UIPopupButtonText and makes its first button close it.
			PopupSystem.ShowPopup<MenuStateId>(popupInfo, MenuStateId.DarkWeb, (popup) => {
				UIPopupButtonText myPopup = popup as UIPopupButtonText;
				myPopup.Buttons[0].onClick.AddListener(delegate {
					myPopup.Close();
				});
			});
		}

		/// <summary>
		/// Chooses the message id by sponsorId; an id not in the switch keeps the MessageId from
		/// the predefined info. driverId and weightId are localization ids whose texts fill the
		/// BOSSNAME and ZONEWEIGHT tags before the popup opens.
		/// </summary>
		private void ShowSponsorLockedPopup(string driverId, string weightId, string sponsorId) {
			PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("SponsorLockedPopup");
			popupInfo.TitleId = "UI_DWeb_Sponsor_Popup_Title";
			//Check which boss type this sponsor is buyable vs and use data from table
			//Since we currently don't have a per sponsor nuance, we hardcode it here roughly
			switch(sponsorId) {
				case "PipsqueakInvestmentsInc":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
					break;
				case "WadEmbiggeningLtd":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss2";
					break;
				case "TheInternationalLaunderingCo":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss3";
					break;
				case "GrossProfitInc":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_Race";
					break;
				case "MagNuMoney":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
					break;
				case "GlobalDominationCorp":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss2";
					break;
				case "HumungousCo":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss3";
					break;
				case "WanKingTakeaway":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
					break;
				case "BigDickBurgers":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
					break;
				case "Bazookas":
					popupInfo.MessageId = "UI_DWeb_Sponsor_Popup_Desc_MiniBoss1";
					break;
			}


			string driverName = LocalizationService.GetLocalizedText(driverId);
			string weightName = LocalizationService.GetLocalizedText(weightId);

			LocaStorage.SetLocaTag("BOSSNAME", driverName);
			LocaStorage.SetLocaTag("ZONEWEIGHT", weightName);

			PopupSystem.ShowPopup<MenuStateId>(popupInfo, MenuStateId.DarkWeb, (popup) => {
				UIPopupButtonText myPopup = popup as UIPopupButtonText;
				myPopup.Buttons[0].onClick.AddListener(delegate {
					myPopup.Close();
				});
			});
		}

		private void ShowMissingGoldPopup() {
			PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("CurrencyMissingPopup");
			popupInfo.TitleId = "UI_MissingGold_Title";
			popupInfo.MessageId = "UI_MissingGold_Msg";
			ShowPopup(popupInfo);
		}

		/// <summary>
		/// Button 1 only closes the popup; button 0 closes it and then goes to the shop, so the
		/// popup needs at least two buttons.
		/// </summary>
		private void ShowPopup(PopupInfo info) {
			PopupSystem.ShowPopup<MenuStateId>(info, MenuStateId.DarkWeb, (popup) => {
				UIPopupButtonText myPopup = popup as UIPopupButtonText;
				myPopup.Buttons[1].onClick.AddListener(delegate {
					myPopup.Close();
				});
				myPopup.Buttons[0].onClick.AddListener(delegate {
					myPopup.Close();
					GoToShop();
				});
			});
		}

		private void GoToShop() {
			// Stored on UserAccount before the delayed state change is published.
			UserAccount.ShopCategoryToJumpTo = ShopCategories.Gold;

			// do a cooldown before sending to the shop, otherwise we may send a menu state fail message because
			// the darkweb menustate wasnt closed yet
			Task.StartCoroutineAsTask(Co_WaitBeforeGoingToShop());
		}

		private void ConnectEventMessages() {
			BuySponsorSuccessToken = MessageHub.Subscribe<BuySponsorMsg.Success>(this.SponsorUnlocked);
			BuySponsorFailedToken = MessageHub.Subscribe<BuySponsorMsg.Failure>(this.SponsorUnlockFailed);
			ActivateSponsorSuccessToken = MessageHub.Subscribe<ActivateSponsorMsg.Success>(this.SponsorActivated);
			ActivateSponsorFailedToken = MessageHub.Subscribe<ActivateSponsorMsg.Failure>(this.SponsorActivationFailed);
		}

		private void DisconnectEventMessages() {
			if(BuySponsorSuccessToken != null) {
				MessageHub.Unsubscribe<BuySponsorMsg.Success>(BuySponsorSuccessToken);
				BuySponsorSuccessToken = null;
			}
			if(BuySponsorFailedToken != null) {
				MessageHub.Unsubscribe<BuySponsorMsg.Failure>(BuySponsorFailedToken);
				BuySponsorFailedToken = null;
			}
			if(ActivateSponsorSuccessToken != null) {
				MessageHub.Unsubscribe<ActivateSponsorMsg.Success>(ActivateSponsorSuccessToken);
				ActivateSponsorSuccessToken = null;
			}
			if(ActivateSponsorFailedToken != null) {
				MessageHub.Unsubscribe<ActivateSponsorMsg.Failure>(ActivateSponsorFailedToken);
				ActivateSponsorFailedToken = null;
			}
		}

		/// <summary>
		/// After one second, publishes the switch to the Shop menu state through MessengerHub, the
		/// second injected hub.
		/// </summary>
		private IEnumerator Co_WaitBeforeGoingToShop() {
			yield return new WaitForSeconds(1f);

			MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Shop, true));
		}

		/// <summary>
		/// Activation results are subscribed to, but both handlers do nothing.
		/// </summary>
		private void SponsorActivated(ActivateSponsorMsg.Success msg) {
		}
		private void SponsorActivationFailed(ActivateSponsorMsg.Failure msg) {
		}
	}
}
