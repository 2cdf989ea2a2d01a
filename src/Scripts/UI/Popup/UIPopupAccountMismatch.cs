/*
 * Backs a popup that asks the player which of two accounts to keep. KeepLocal publishes a Facebook
 * connect failure, logs out of Facebook and closes. KeepFacebook blocks input. If the platform
 * social user is authenticated, it first sends the GameSparks MigrateToNewAccount event, and only
 * on success subscribes to the connect result messages and publishes a connect request; otherwise
 * it does that at once. Either result handler drops both subscriptions and closes.
 */
using Happy;
using Happy.Facebook;
using Happy.Messages;
using Happy.Notification;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenject;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Crashers
{
	public class UIPopupAccountMismatch : UIPopupBase {

		/// INJECTIONS
		[Inject]
		FacebookService FacebookService;
		[Inject]
		GameSparksUtil GameSparksUtil;
		[Inject]
		PopupSystemUtils popupUtils;
		[Inject]
		IAssetProvider AssetProvider;
		[Inject]
		IAudioController AudioController;

		[SerializeField]
		public HappyText localCashField;
		[SerializeField]
		public HappyText localGoldField;

		[SerializeField]
		public HappyText facebookCashField;
		[SerializeField]
		public HappyText facebookGoldField;

		private HappyMessageSubscriptionToken FacebookConnectSuccessToken;
		private HappyMessageSubscriptionToken FacebookConnectFailureToken;
		private HappyMessageSubscriptionToken GCConnectSuccessToken;
		private HappyMessageSubscriptionToken GCConnectFailureToken;

		void Awake()
		{
			MainAnimator.SetBool("In", true);
		}

		public override void Close()
		{
			// This override does not call the base Close, so it neither raises OnClosePopup nor
			// checks for repeat calls. It only sets the Out flag, plays the slide-out sound and
			// unloads the ACCOUNT_MISMATCH loader id.
			MainAnimator.SetBool("Out",true);

			AudioController.Play(AudioItems.UI_Window_Slide_Out);

			AssetProvider.UnloadByLoaderId("ACCOUNT_MISMATCH");
		}

		// Keep Current GamesSparks Account
		public void KeepLocal()
		{
			//Hack to keep current account.
			MessengerHub.Publish<FacebookConnectMsg.Failure>(new FacebookConnectMsg.Failure(this));
			FacebookService.Logout();


			Close();
		}

		public void KeepFacebook()
		{
			// Force touches here to fail ensuring the 'waiting' screen stays
			CanvasGroup.interactable = false;

			// The server migration step runs only for an authenticated social user. An error
			// response closes the popup without ever publishing the connect request.
			if(UnityEngine.Social.localUser.authenticated)
			{
				var migrateScript = new LogEventRequest();
				migrateScript.SetEventKey("MigrateToNewAccount");
				migrateScript.Send((successReponse) => {
					// Subscribing before publishing means a reply delivered synchronously by the
					// hub still reaches the handlers.
					FacebookConnectSuccessToken = MessengerHub.Subscribe<FacebookConnectMsg.Success>(ConnectSuccess);
					FacebookConnectFailureToken = MessengerHub.Subscribe<FacebookConnectMsg.Failure>(ConnectFailure);
					
					MessengerHub.Publish<FacebookConnectMsg>(new FacebookConnectMsg(this,false));
				},(errorResponse) => {
					Debug.Log("Failed to remove to current account");
					Close();
				});
			}
			else
			{
				FacebookConnectSuccessToken = MessengerHub.Subscribe<FacebookConnectMsg.Success>(ConnectSuccess);
				FacebookConnectFailureToken = MessengerHub.Subscribe<FacebookConnectMsg.Failure>(ConnectFailure);
				
				MessengerHub.Publish<FacebookConnectMsg>(new FacebookConnectMsg(this,false));
			}
		}


		void ConnectSuccess(FacebookConnectMsg.Success msg)
		{
			Debug.Log("Removed new account now log into GC again?!?!");
			
			// Both tokens are released whichever handler runs, so a later connect message cannot
			// close this popup again.
			MessengerHub.Unsubscribe<FacebookConnectMsg.Success>(FacebookConnectSuccessToken);
			MessengerHub.Unsubscribe<FacebookConnectMsg.Failure>(FacebookConnectFailureToken);
			
			Close();
		}

		void GCConnectSuccess(GameCentreConnectMsg.Success msg)
		{
			Debug.Log("Success?!");
			Close();
		}
		
		void GCConnectFailure(GameCentreConnectMsg.Failure msg)
		{
			Debug.Log("Failed to link GC account...");
			Close();
		}

		void ConnectFailure(FacebookConnectMsg.Failure msg)
		{
			Debug.Log("Failed to move to new account");

			MessengerHub.Unsubscribe<FacebookConnectMsg.Success>(FacebookConnectSuccessToken);
			MessengerHub.Unsubscribe<FacebookConnectMsg.Failure>(FacebookConnectFailureToken);

			Close();
		}
	}
}
