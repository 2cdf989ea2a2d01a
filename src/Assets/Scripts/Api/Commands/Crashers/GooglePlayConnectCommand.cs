/*
 * Links the player to Google Play through the SDK's GooglePlayConnectRequest and reports the
 * outcome on the messenger hub, with the user id on success. Unlike the event-based commands, it
 * builds and sends its request itself, and its hub comes from injection rather than the
 * constructor.
 */
namespace Crashers
{
	using Zenject;
	using Happy.Messages;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;

	public class GooglePlayConnectCommand : ICommandFinder, ICommand<GooglePlayConnectMsg>
	{
		[Inject] IHappyMessengerHub MessengerHub;

		public GooglePlayConnectCommand()
		{
		}

		public void Execute(GooglePlayConnectMsg message)
		{
			GooglePlayConnectRequest request = new GooglePlayConnectRequest();
			// Asks the server to switch to an existing player already linked to that Google Play
			// account when there is one.
			request.SetSwitchIfPossible(true);

			request.Send(HandleResponse);
		}

		void HandleResponse(AuthenticationResponse response)
		{
			if( response.HasErrors)
			{
				MessengerHub.Publish(new GooglePlayConnectMsg.Failure(this));
			} else
			{
				MessengerHub.Publish(new GooglePlayConnectMsg.Success(this, response.UserId));
			}
		}
		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<GooglePlayConnectMsg>();
		}
	}
}
