/*
 * Runs the dark web screen. Start selects the page stored on the user account, starts the screen's
 * sound and music, and subscribes to page preselect messages, timed offer refreshes and power-up
 * purchase successes. Each timed offer result fills the pre-instantiated special offer controls
 * and passes power-up and sponsor offers to their tab controls. A tab's offer icon shows only when
 * its category has offers. A power-up purchase requests fresh offers once the dark web intro is
 * unlocked. Close and OnDestroy remove the subscriptions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Happy.UI;
using Happy.Messages;
using Zenject;
using Foundation;

using Random = UnityEngine.Random;
using Happy.Localization;
using Happy.Messages.Manual;

namespace Crashers
{
	public class UIDarkWeb_Fraction : MonoBehaviour
	{
		public UI_DarkWeb UI_DarkWeb;
		
		public HappyToggleGroup ToggleGroup;
		
		[SerializeField]
		private GameObject NoOffersElements;
		
		[SerializeField]
		private List<UI_Darkweb_Offer> SpecialOffers;
		
		[SerializeField]
		private UI.DarkWeb.PowerUpsBro PowerUpsTabControls;
		
		[SerializeField]
		private UI.DarkWeb.SelloutBiz SponsorsTabControls;
		
		[SerializeField]
		private GameObject SpecialsTabOfferIcon;
		
		[SerializeField]
		private GameObject PowerUpsTabOfferIcon;
		
		[SerializeField]
		private GameObject SponsorsTabOfferIcon;
		
		[SerializeField]
		private HappyButton CloseButton;
		
		private HappyMessageSubscriptionToken PreSelectToken;
		
		[Inject]
		private IHappyMessengerHub MessageHub;

		[Inject]
		private IAudioController AudioController;
		
		[Inject]
		private UserAccount UserAccount;
		
		[Inject]
		private ILocalizationService LocalizationService;

		[Inject]
		private IUnlockSystem<UnlockId> UnlockSystem;
		
		[Inject]
		private TimedOfferDataContainer TimedOfferDataContainer;

		private HappyMessageSubscriptionToken PowerUpPurchasedSuccessToken;

		// Use this for initialization
		private void Start()
		{
			// The account's page enum name is used as the toggle state id, the same form that
			// SelectTab and ChangePage use.
			ToggleGroup.SetState( UserAccount.DarkWebPageToJumpTo.ToString() );
			PreSelectToken = MessageHub.Subscribe<PreSelectDarkWebPageMessage>( ChangePage );
			
			AudioController.Play( AudioItems.UI_DW_Mainwindow_Open, null, 1f, 0.5f, 0f );
			AudioController.PlayMusic( AudioItems.Darkwebz, false );
			
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived += RefreshTimedOffers;	
			SpecialsTabOfferIcon.SetActive(false);
			PowerUpsTabOfferIcon.SetActive(false);
			SponsorsTabOfferIcon.SetActive(false);
			
			// Renders the container's last results at once instead of waiting for the next
			// refresh; null results show the no-offers elements.
			RefreshTimedOffers(TimedOfferDataContainer.UpdatedTimedOffers);
			
			PowerUpPurchasedSuccessToken = MessageHub.Subscribe<BuyPowerUpMsg.Success>( UpdateOffers );
		}	
		
		private void ChangePage( PreSelectDarkWebPageMessage msg )
		{
			ToggleGroup.SetState( msg.SelectedPage.ToString() );
		}
		
		public void SelectTab( string id )
		{
			try 
			{
				// id must match a DarkWebPages member name exactly, including case; otherwise
				// Enum.Parse throws and the exception leaves this method.
				DarkWebPages page = (DarkWebPages)System.Enum.Parse(typeof(DarkWebPages), id);
				UI_DarkWeb.ShowPage( page );
				ToggleGroup.SetState( page.ToString() );
			} 
			catch (Exception ex) 
			{
				throw ex;
			}
		}
		
	
		private void OnDestroy()
		{
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived -= RefreshTimedOffers;	

			// The preselect token is nulled after unsubscribing, so a later run of this teardown
			// skips it.
			if( PreSelectToken != null ) 
			{
				MessageHub.Unsubscribe<PreSelectDarkWebPageMessage>( PreSelectToken );
				PreSelectToken = null;
			}

			if (PowerUpPurchasedSuccessToken != null) {
				MessageHub.Unsubscribe<BuyPowerUpMsg.Success>( PowerUpPurchasedSuccessToken );
			}
		}
		
		public void Close()
		{
			CloseButton.interactable = false;
			AudioController.FadeOutMusic( 0.5f );
			// Runs the OnDestroy teardown right away, so the offer and page subscriptions end
			// before the screen goes back.
			OnDestroy();
			UI_DarkWeb.GoBack();
		}
		
        private void UpdateOffers( BuyPowerUpMsg.Success msg ) 
		{
			// Offers are requested again for the current car only after the intro unlock; before
			// it, a purchase publishes nothing.
			if (UnlockSystem.IsUnlocked(UnlockId.DarkwebIntroDone)) 
			{
				MessageHub.Publish(new GetTimedOffersMsg(this, UserAccount.CurrentCar) );
			}
        }
		
		private void RefreshTimedOffers(TimedOfferRefreshResults results)
		{			
			if(results == null) 
			{
				NoOffersElements.SetActive( true );
				// Null results return before any offer control is touched, so offers already shown
				// stay as they were.
				return;
			}
			List<DarkwebSpecialOfferData> specialOffers = results.GetOffersInCategory<DarkwebSpecialOfferData> ("DarkwebSpecials");
			List<DarkwebPowerItemOfferData> powerUpOffers = results.GetOffersInCategory<DarkwebPowerItemOfferData> ("DarkwebPowerUps");
			List<DarkwebPowerItemOfferData> sponsorOffers = results.GetOffersInCategory<DarkwebPowerItemOfferData> ("DarkwebSponsors");


			// All pooled controls are hidden first and then reused in order. With four special
			// offers and three controls, three offers are shown and the fourth is logged as an
			// error.
			for(int i = 0; i < SpecialOffers.Count; i++)
			{
				SpecialOffers[i].Hide();
			}

			if(specialOffers.Count == 0) {
				NoOffersElements.SetActive( true );
			}
			else {
				NoOffersElements.SetActive( false );
			}

			for(int i = 0; i < specialOffers.Count; i++)
			{
				DarkwebSpecialOfferData offer = specialOffers[i];
				if(i >= SpecialOffers.Count) {
					Debug.LogError("Couldn't add the special offer " + offer.OfferId + ". Not enough pre-instantiated offer objects.");
				}
				else {
					UI_Darkweb_Offer offerControl = SpecialOffers[i];
					offerControl.Show();
					offerControl.SetupOffer( offer );
				}
			}
			
			// Tab icons are cleared and then set from each category's count, so a category that
			// becomes empty hides its icon on the next refresh.
			SpecialsTabOfferIcon.SetActive(false);
			PowerUpsTabOfferIcon.SetActive(false);
			SponsorsTabOfferIcon.SetActive(false);
			
			if(specialOffers.Count > 0) {
				SpecialsTabOfferIcon.SetActive(true);
			}
			
			PowerUpsTabControls.PowerUpOfferData = powerUpOffers;
			
			if(powerUpOffers.Count > 0) {
				PowerUpsTabOfferIcon.SetActive(true);
			}
			
			SponsorsTabControls.SponsorOfferData = sponsorOffers;
			
			if(sponsorOffers.Count > 0) {
				SponsorsTabOfferIcon.SetActive(true);
			}
		}
	}
	
}
