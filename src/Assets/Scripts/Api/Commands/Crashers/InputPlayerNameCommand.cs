/*
 * Sends the player's chosen name as the PlayerName attribute of the SetPlayerName event, then
 * publishes Success or Failure with no payload. The constructor takes a UserAccount but does not
 * store it, so a success changes no account state in this class.
 */
namespace Crashers
{
	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;


	public class InputPlayerNameCommand : GameSparksEventCommand<InputPlayerNameMsg>
	{
		private const string LOG_TAG = "InputPlayerNameCommand";
		private const string EVENT_CODE = "SetPlayerName";

		IHappyMessengerHub MessageHub;

		public InputPlayerNameCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
		{
			MessageHub = messageHub;
		}

		protected override void PrepareRequest(LogEventRequest request, InputPlayerNameMsg message)
		{
			// The name goes out exactly as it arrives in the message, with no checks made on this
			// side.
			request.SetEventAttribute("PlayerName", message.ChosenPlayerName);
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessageHub.Publish(new InputPlayerNameMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			MessageHub.Publish(new InputPlayerNameMsg.Success(this));
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<InputPlayerNameMsg>();
		}
	}
}
