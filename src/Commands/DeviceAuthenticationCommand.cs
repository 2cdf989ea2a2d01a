/*
 * Authenticates the player by device through GameSparks, sending a DeviceAuthenticationRequest
 * directly instead of going through the event-command base class. The reply publishes Success with
 * the returned UserId, or Failure when it has errors.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Zenject;
using Crashers;

namespace Crashers
{
	public class DeviceAuthenticationCommand : ICommand<DeviceAuthenticationMsg>, ICommandFinder
	{
		[Inject] private IHappyMessengerHub MessengerHub;
		[Inject] private UserAccount UserAccount;

		
		public void Execute( DeviceAuthenticationMsg message )
		{
			// No fields are set on the request before it is sent.
			var request = new DeviceAuthenticationRequest();
			
			request.Send( HandleResponse );
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand< DeviceAuthenticationMsg >();
		}

		private void HandleResponse( AuthenticationResponse response )
		{
			// The response's UserId is passed on only when there are no errors.
			if ( response.HasErrors )
				MessengerHub.Publish( new DeviceAuthenticationMsg.Failure( this ) );
			else
				MessengerHub.Publish( new DeviceAuthenticationMsg.Success( this, response.UserId ) );
		}
		
		public static void _ForceAoT() 
		{ 

			CommandDispatcher commandDispatcher = null;
			commandDispatcher.RegisterCommand< DeviceAuthenticationMsg >();
			CommandFactory factory = null;
			factory.Create<DeviceAuthenticationMsg>();
		}	
	}
}
