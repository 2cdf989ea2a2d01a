/*
 * Records a funnel step on the server by sending the funnel name, step id and step name as
 * attributes of the LogFunnel event, with the request marked durable. Success and Failure carry no
 * data, and nothing local changes. The UserAccount argument is not stored.
 */
namespace Crashers
{
	using Happy.Messages;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;

	public class LogFunnelCommand : GameSparksEventCommand<LogFunnelMsg>
	{
        private const string LOG_TAG = "LogFunnelCommand";
		private const string EVENT_CODE = "LogFunnel";

		IHappyMessengerHub MessageHub;

        public LogFunnelCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
		{
			MessageHub = messageHub;
		}

		protected override void PrepareRequest(LogEventRequest request, LogFunnelMsg message)
		{
			request.SetDurable(true);
			request.SetEventAttribute("funnelName", message.FunnelName);
			// The step id is passed through as the message holds it, alongside the name, so the
			// server receives both.
			request.SetEventAttribute("stepId", message.StepId);
			request.SetEventAttribute("stepName", message.StepName);
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessageHub.Publish(new LogFunnelMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			MessageHub.Publish(new LogFunnelMsg.Success(this));
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<LogFunnelMsg>();
		}
	}
}
