/*
 * Connects the current Facebook login to a GameSparks account and reports the outcome over the
 * messenger hub. Execute sends a FacebookConnectRequest carrying the Facebook SDK's current access
 * token, and HandleResponse branches on the reply. On success a coroutine publishes
 * SendDeviceDataMsg, waits for its reply, and then publishes FacebookConnectMsg.Success whichever
 * reply arrives. On an error that carries a SwitchSummary, it asks the server for the other
 * account's currencies and shows the account-mismatch popup comparing them with the local
 * UserAccount. Any other error publishes Failure.
 */
using System.Collections;
using Foundation;
using GameSparks.Core;
using UnityEngine;
using Zenject;
using Crashers.Messages;
using Crashers.Popups;
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Implements the user account connect command with Facebook.
    /// Sends a resolver request to GameSparks with the user's Facebook credentials.
    /// </summary>
    public class FacebookConnectCommand : ICommandFinder, ICommand<FacebookConnectMsg>
    {
        // Inject

        [Inject]
        IHappyMessengerHub MessengerHub;
        [Inject]
        IPopupSystem PopupSystem;
        [Inject]
        UserAccount UserAccount;
        [Inject]
        GameSparksUtil GameSparksUtil;
        [Inject]
        IAssetProvider AssetProvider;

        // Public Methods

        public void Execute(FacebookConnectMsg message)
        {
            GameSparks.Api.Requests.FacebookConnectRequest request = new GameSparks.Api.Requests.FacebookConnectRequest();

            // The token comes from the Facebook SDK's static current token, so a Facebook login
            // must already have completed; with no current token this line throws before any
            // request is sent.
            request.SetAccessToken(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
            // Lets GameSparks move the session to the player already linked to this Facebook
            // account instead of rejecting the link.
            request.SetSwitchIfPossible(true);

            // When the message asks for it, the server is told to return an error rather than
            // silently switch players; HandleResponse recognises that case by the SwitchSummary on
            // the error response.
            if (message.errorOnSwitch) 
            {
                request.SetErrorOnSwitch(true);
            }

            // Send is asynchronous, so Execute returns at once and all results are published later
            // from HandleResponse.
            request.Send((response) =>
                HandleResponse(response)
            );
        }

        // Private Methods

        void HandleResponse(GameSparks.Api.Responses.AuthenticationResponse response)
        {
            if (response.HasErrors == true) 
            {
                // A SwitchSummary on an error identifies the other player the Facebook account
                // already belongs to; its Id is sent to the OtherAccountDetails event to fetch
                // that player's balances for the popup.
                if (response.SwitchSummary != null) 
                {
                    var logRequest = new GameSparks.Api.Requests.LogEventRequest();
                    logRequest.SetEventKey("OtherAccountDetails");
                    logRequest.SetEventAttribute("playerID", response.SwitchSummary.Id);
                    logRequest.Send(
                        (successReponse) =>
                        {
                            var currencyObj = successReponse.ScriptData.GetNumber("SoftCurrency");
                            var currencyObj2 = successReponse.ScriptData.GetNumber("HardCurrency");
                            // Both numbers are turned into text only for display, and the popup is
                            // shown without publishing Success or Failure.
                            TaskManager.StartRoutine(this.Co_ShowAccountMismatchPopup(currencyObj.ToString(), currencyObj2.ToString()));
                        },
                        (errorResponse) => 
                        {
                            Debug.Log(" Failed to - " + errorResponse.Errors.JSON);
                            MessengerHub.Publish(new FacebookConnectMsg.Failure(this));
                        });
                }
                else 
                {
                    MessengerHub.Publish(new FacebookConnectMsg.Failure(this));
                }
            } 
            else 
            {
                // A successful connect hands the authenticated user id on, so it can go out in the
                // Success message once device data has been sent.
                TaskManager.StartRoutine(this.Co_SendDeviceDetails(response.UserId));
            }
        }

        /// <summary>
        /// Waits for either reply to SendDeviceDataMsg through GameSparksUtil; both handlers
        /// publish the same FacebookConnectMsg.Success, so a device-data failure never turns into a
        /// connect failure.
        /// </summary>
        IEnumerator Co_SendDeviceDetails(string userID) {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<
                SendDeviceDataMsg, SendDeviceDataMsg.Success, SendDeviceDataMsg.Failure
                >(
                new SendDeviceDataMsg(this),
                (SendDeviceDataMsg.Success msg) => 
                {
                    MessengerHub.Publish(new FacebookConnectMsg.Success(this, userID)); 
                },
                (SendDeviceDataMsg.Failure msg) =>
                {
                    MessengerHub.Publish(new FacebookConnectMsg.Success(this, userID)); 
                }
            );
        }

        /// <summary>
        /// Builds the predefined AccountMismatch popup and fills the local balances from
        /// UserAccount beside the linked account's balances, which arrive already formatted as
        /// strings.
        /// </summary>
        IEnumerator Co_ShowAccountMismatchPopup(string softCurrency, string hardCurrency)
        {
            PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo(PopupId.AccountMismatch);
            // Instantiate below needs the asset in memory, so the coroutine yields until the
            // asynchronous load has finished.
            yield return AssetProvider.LoadAssetAsync(popupInfo.AssetId, "ACCOUNT_MISMATCH").WaitInCoroutine();

            UnityEngine.SceneManagement.Scene sceneObj = UnityEngine.SceneManagement.SceneManager.GetSceneByName(popupInfo.AssetId);
            // Instantiate Scene...
            GameObject prefabGO = AssetProvider.Instantiate(popupInfo.AssetId, this.GetType());
            UIPopupAccountMismatch instantiatedPopup = prefabGO.GetComponent<UIPopupBase>() as UIPopupAccountMismatch;

            instantiatedPopup.localCashField.text = UserAccount.Currency.SoftCurrency.ToString();
            instantiatedPopup.localGoldField.text = UserAccount.Currency.HardCurrency.ToString();

            instantiatedPopup.facebookCashField.text = softCurrency;
            instantiatedPopup.facebookGoldField.text = hardCurrency;
        }
        
        // Definition
        
        /// <summary>
        /// Only used to help with Zenject AoT compilation issues.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<FacebookConnectMsg>();
        }

        /// <summary>
        /// Names the generic RegisterCommand and Create instantiations for this message type so
        /// that ahead-of-time builds keep them; the locals are null, so the calls are not meant to
        /// do work.
        /// </summary>
        public static void _ForceAoT()
        {
			// Commands
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<FacebookConnectMsg>();
			
			// Signals
			CommandFactory commandFactory = null;
			commandFactory.Create<FacebookConnectMsg>();
        }
    }
}
