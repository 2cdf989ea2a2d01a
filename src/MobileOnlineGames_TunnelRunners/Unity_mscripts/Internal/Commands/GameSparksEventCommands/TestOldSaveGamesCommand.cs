#if FEEDBACK_LOG_ENABLED
#define FEEDBACK_LOG_ENABLED
#endif

#if FEEDBACK_WARNING_ENABLED
#define FEEDBACK_WARNING_ENABLED
#endif

#region

using Zenject;
using GameSparks.Api.Requests;
using Happy.Messages;

#endregion

namespace Crashers
{
	public class TestOldSaveGamesCommand : GameSparksEventCommand<TestOldSaveGamesMsg>
	{
		private const string LOG_TAG = "TestOldSaveGamesCommand";
		private const string EventCode = "TestOldSaveGames";

        [Inject]
        private NotificationUtils NotificationUtils;

		private IHappyMessengerHub MessageHub;
		private UserAccount UserAccount;
		
		public TestOldSaveGamesCommand(IHappyMessengerHub messageHub, UserAccount userAccount)
			: base(LOG_TAG, EventCode)
		{
			MessageHub = messageHub;
			this.UserAccount = userAccount;
		}
		
		protected override void PrepareRequest(LogEventRequest request, TestOldSaveGamesMsg msg)
		{
			request.SetDurable(true);
			request.SetEventAttribute("targetSaveGame", msg.TargetSaveGame);
			request.SetEventAttribute("startingSaveGame", msg.StartingSaveGame);
		}
		
		protected override void HandleErrorResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
			if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
			{
				SessionEnder.EndSession();
			}
			else
			{
				MessageHub.Publish(new TestOldSaveGamesMsg.Failure(this, Message));
			}
		}
		
		protected override void HandleSuccessResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
			var successMsg = new TestOldSaveGamesMsg.Success(this);
			MessageHub.Publish(successMsg);
		}
		
		public static new void _ForceAoT()
		{
			CommandDispatcher dis = null;
			dis.RegisterCommand<TestOldSaveGamesMsg>();
            CommandFactory fac = null;
            fac.Create<TestOldSaveGamesMsg>();
		}

		public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
		    dispatcher.RegisterCommand<TestOldSaveGamesMsg>();
		}
	}
}
