/*
 * Links the Game Center player to a GameSparks account and publishes GameCentreConnectMsg.Success
 * or Failure, each carrying the raw AuthenticationResponse. Execute fills a
 * GameCenterConnectRequest with the identity-verification fields from the message plus the local
 * player's id and name from Unity's Social API, then builds and sends it inside an action handed
 * to GameSparks' ExecuteOnMainThread.
 */
using Crashers.Messages;
using GameSparks.Api.Requests;
using UnityEngine.SocialPlatforms;
using Zenject;
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Implements the user account connect command with Game Center.
    /// Sends a resolver request to GameSparks with the user's Game Center credentials.
    /// </summary>
    public class GameCentreConnectCommand : ICommandFinder, ICommand<GameCentreConnectMsg>
    {
        // Injects

        [Inject]
        IHappyMessengerHub MessengerHub;

        // Public Methods

        public void Execute(GameCentreConnectMsg message)
        {
            // The request is built inside the posted action, so Social.localUser is read there
            // rather than on the caller's thread.
            GameSparks.Core.GS.GSPlatform.ExecuteOnMainThread(() => 
            {
                GameCenterConnectRequest request = new GameCenterConnectRequest();

                request.SetSwitchIfPossible(true);
                // These four values are the Game Center identity-verification set; they are passed
                // through unchanged from the message for the server to check.
                request.SetPublicKeyUrl(message.PublicKeyUrl);
                request.SetTimestamp(message.Timestamp);
                request.SetSignature(message.Signature);
                request.SetSalt(message.Salt);
                // The external id and display name come from the signed-in local player, so Game
                // Center authentication has to be done before this runs.
                request.SetExternalPlayerId(Social.localUser.id);
                request.SetDisplayName(Social.localUser.userName);

                request.Send((response) =>
                    HandleResponse(response)
                );
            });
        }
        
        // Private Methods

        void HandleResponse(GameSparks.Api.Responses.AuthenticationResponse response)
        {
            // Both outcomes forward the whole response, leaving listeners to read the errors or
            // the user id themselves.
            if (response.HasErrors == true) {
                 MessengerHub.Publish(new GameCentreConnectMsg.Failure(this, response));
            } else {
                MessengerHub.Publish(new GameCentreConnectMsg.Success(this, response));
            }
        }
        
        // Definitions
        
        /// <summary>
        /// Only used to help with Zenject AoT compilation issues.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<GameCentreConnectMsg>();
        }

        public static void _ForceAoT()
        {
			// Commands
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<GameCentreConnectMsg>();
			
			// Signals
			CommandFactory commandFactory = null;
			commandFactory.Create<GameCentreConnectMsg>();
        }
    }
}
