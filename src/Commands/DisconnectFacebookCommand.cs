/*
 * Unlinks Facebook from the GameSparks player with a SocialDisconnectRequest, then publishes
 * DisconnectFacebookMsg.Success, or Failure when the response has errors.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Zenject;
using Happy.Feedback_;
using Crashers;

namespace Crashers.Commands
{
	internal class DisconnectFacebookCommand : ICommand<DisconnectFacebookMsg>, ICommandFinder
	{
		private const string LOG_TAG = "DisconnectFacebookCommand";
		private const string EVENT_CODE = "DisconnectFacebook";
		
		/// <summary>
		/// Filled by Zenject field injection, and HandleResponse needs it to be set before a reply
		/// arrives.
		/// </summary>
		[Inject]
		private IHappyMessengerHub MessengerHub;

		
		public void Execute( DisconnectFacebookMsg message )
		{
			var request = new SocialDisconnectRequest();
			// The system id "FB" selects Facebook as the social platform to disconnect.
			request.SetSystemId("FB");
			request.Send( HandleResponse );
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand< DisconnectFacebookMsg >();
		}

		private void HandleResponse( SocialDisconnectResponse response )
		{
			if ( response.HasErrors )
				MessengerHub.Publish( new DisconnectFacebookMsg.Failure( this ) );
			else
			{
				MessengerHub.Publish( new DisconnectFacebookMsg.Success( this ) );
			}
		}
		
		public static void _ForceAoT() 
		{ 

			CommandDispatcher commandDispatcher = null;
			commandDispatcher.RegisterCommand< DisconnectFacebookMsg >();
			CommandFactory factory = null;
			factory.Create<DisconnectFacebookMsg>();
		}	
	}
}
