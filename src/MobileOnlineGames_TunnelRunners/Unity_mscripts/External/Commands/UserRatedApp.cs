#if FEEDBACK_LOG_ENABLED
#define FEEDBACK_LOG_ENABLED
#endif

#if FEEDBACK_WARNING_ENABLED
#define FEEDBACK_WARNING_ENABLED
#endif

using GameSparks.Api.Requests;
using Happy.Messages;

namespace Crashers
{	
	public class UserRatedAppCommand : GameSparksEventCommand<UserRatedAppMessage>
	{
		private const string LOG_TAG = "UserRatedAppCommand";
		private const string EVENT_CODE = "RatedApp";

		private IHappyMessengerHub MessageHub;
		private UserAccount UserAccount;

		public UserRatedAppCommand(IHappyMessengerHub messageHub, UserAccount userAccount)
			: base(LOG_TAG, EVENT_CODE)
		{
			UserAccount = userAccount;
			MessageHub = messageHub;
		}
		
		protected override void PrepareRequest(LogEventRequest request, UserRatedAppMessage message)
		{
			request.SetEventAttribute("Response", message.Response);
			request.SetEventAttribute("FromDaily", message.FromDaily);
		}
		
		protected override void HandleErrorResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
		}
		
		protected override void HandleSuccessResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
		}
		
		public static new void _ForceAoT()
		{
			CommandDispatcher dis = null;
			dis.RegisterCommand<UserRatedAppMessage>();
			CommandFactory fac = null;
            fac.Create<UserRatedAppMessage>();
		}

		public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
		    dispatcher.RegisterCommand<UserRatedAppMessage>();
		}
	}
}
