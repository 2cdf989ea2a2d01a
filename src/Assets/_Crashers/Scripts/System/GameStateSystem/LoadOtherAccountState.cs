/*
 * Game state that shows the loading screen while the account details are fetched again, then moves
 * to the hideout overview. Load loads UI_LoadingScreen under this state's loader id, and Enter and
 * Leave each wait for the end of a frame plus one more frame. EnterComplete starts the account
 * details request, and either reply unsubscribes both handlers and publishes the move to the
 * hideout. Exit unloads the assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using Crashers.Messages;

namespace Crashers.GameStates
{
	public class LoadOtherAccountState : IGameState<GameStateId>
	{
		private const string LOG_TAG = "LoadOtherAccountState";
		private const string LOADER_ID = "State://LoadOtherAccountState";
		private IAssetProvider AssetProvider;

		private Happy.Messages.IHappyMessengerHub MessengerHub;
		private Happy.Messages.HappyMessageSubscriptionToken RequestAccountDetailsSuccessToken;
		private Happy.Messages.HappyMessageSubscriptionToken RequestAccountDetailsFailureToken;

		public LoadOtherAccountState( 
			IAssetProvider assetProvider, 
			IUISystem uiSystem, 
			IHappyMessengerHub messengerHub)
		{
			AssetProvider = assetProvider;
			MessengerHub = messengerHub;
		}

		public GameStateId Id
		{
			get { return GameStateId.LoadOtherAccount; }
		}

		public string LoaderId
		{
			get { return LOADER_ID; }
		}

		public string ForcedScreenOrderId { get; private set; }

		public Task Load()
		{
			List<string> assetList = new List<string> {"UI_LoadingScreen"};
			// The asset is tagged with LOADER_ID so that Exit can release it as a group.
			return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID, 0);
		}

		public Task Enter(GameStateId oldStateId)
		{
			return Task.StartCoroutineAsTask(Co_Enter());
		}

		public void EnterComplete()
		{
			Feedback.Log(LOG_TAG, "Requesr Account Details");
			RequestAccountDetails();
		}

		private IEnumerator Co_Enter()
		{
			yield return new WaitForEndOfFrame();
			yield return null;
		}

		public Task Leave()
		{
			return Task.StartCoroutineAsTask(Co_Leave());
		}

		private IEnumerator Co_Leave()
		{
			yield return new WaitForEndOfFrame();
			yield return null;
		}

		public void Pause()
		{}

		public void Resume()
		{}

		public void Exit()
		{
			AssetProvider.UnloadByLoaderId(LOADER_ID);
			// Also frees any assets left unreferenced after this state's group is unloaded.
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Handlers are subscribed before publishing, so a reply sent during Publish is still
		/// caught.
		/// </summary>
		void RequestAccountDetails()
		{
			RequestAccountDetailsSuccessToken = MessengerHub.Subscribe<Happy.Messages.RequestAccountDetailsMsg.Success>(RequestAccountDetailsSucceed);
			RequestAccountDetailsFailureToken = MessengerHub.Subscribe<Happy.Messages.RequestAccountDetailsMsg.Failure>(RequestAccountDetailsFailed);

			MessengerHub.Publish(new Happy.Messages.RequestAccountDetailsMsg(this));
		}

		void RequestAccountDetailsFailed(Happy.Messages.RequestAccountDetailsMsg.Failure msg)
		{
			Feedback.Log(LOG_TAG, "Request Account Details Failed: " + msg.ToString());
			FinsishRequestAccountDetails();
		}

		void RequestAccountDetailsSucceed(Happy.Messages.RequestAccountDetailsMsg.Success msg)
		{
			Feedback.Log(LOG_TAG, "Request Account Details Succeed: " + msg.ToString());
			FinsishRequestAccountDetails();
		}

		/// <summary>
		/// Success and failure both lead here, so the state leaves for HideoutStateId.Overview
		/// either way. Unsubscribing first stops a later account details reply from publishing the
		/// move again.
		/// </summary>
		void FinsishRequestAccountDetails()
		{
			MessengerHub.Unsubscribe<RequestAccountDetailsMsg.Success>(RequestAccountDetailsSuccessToken);
			MessengerHub.Unsubscribe<RequestAccountDetailsMsg.Failure>(RequestAccountDetailsFailureToken);

			MessengerHub.Publish(new GotoGSMState<Crashers.GameStates.Menu.HideoutStateId>(this, Crashers.GameStates.Menu.HideoutStateId.Overview, true));
		}

	}
}
