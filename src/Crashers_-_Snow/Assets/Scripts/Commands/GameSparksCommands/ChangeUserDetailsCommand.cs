/*
 * Turns a ChangeUserDetailsMsg into a GameSparks ChangeUserDetailsRequest that carries only the
 * new password, and reports the outcome by publishing a Success or Failure message on the injected
 * hub. The result arrives through the request's callback, so publishing happens in HandleResponse
 * rather than in Execute.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Zenject;

namespace Crashers.Commands
{
    /// <summary>
    /// Handles requests for user detail changes.
    /// </summary>
    class ChangeUserDetailsCommand : ICommandFinder, ICommand<ChangeUserDetailsMsg>
    {
        private const string LOG_TAG = "ChangeUserDetailsCommand";
        private const string EVENT_CODE = "ChangeUserDetails";

        /// <summary>
        /// Set by Zenject injection rather than the constructor, so it stays null until injected.
        /// </summary>
        [Inject]
        private IHappyMessengerHub MessengerHub;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChangeUserDetailsCommand()
        {

        }

        /// <summary>
        /// Executes this send a GameSparks change user detail request.
        /// </summary>
        /// <param name="message">Message.</param>
        public void Execute(ChangeUserDetailsMsg message)
        {
			ChangeUserDetailsRequest request = new ChangeUserDetailsRequest();
			// Only the password is copied from the message; no other user details are sent.
			request.SetNewPassword(message.NewPassword);
			request.Send((response) => { 
				HandleResponse(response); 
			});
        }

        /// <summary>
        /// Handles the response.
        /// </summary>
        /// <param name="response">Response.</param>
        private void HandleResponse(ChangeUserDetailsResponse response)
        {
            // Any error, whatever its kind, maps to the same Failure message, which carries no
            // error details.
            if (response.HasErrors)
            {
                MessengerHub.Publish<ChangeUserDetailsMsg.Failure>(new ChangeUserDetailsMsg.Failure(this));
            }
            else
            {
                MessengerHub.Publish<ChangeUserDetailsMsg.Success>(new ChangeUserDetailsMsg.Success(this));
            }
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<ChangeUserDetailsMsg>();
        }

        /// <summary>
        /// The generic calls here use ChangeUserDetailsMsg as a type argument so AoT builds keep
        /// those instantiations.
        /// </summary>
        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<ChangeUserDetailsMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<ChangeUserDetailsMsg>();
        }
    }
}
