/*
 * Logs a purchase or other transaction with the server. The item, price, currency, category, type
 * and location are sent as attributes, plus up to four bundle items numbered from one. The outcome
 * is published as a payload-free Success or Failure, and the UserAccount argument is not stored.
 */
namespace Crashers
{
	using Happy.Messages;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;

	public class LogTransactionCommand : GameSparksEventCommand<LogTransactionMsg>
	{
        private const string LOG_TAG = "LogTransactionCommand";
		private const string EVENT_CODE = "LogTransaction";

		IHappyMessengerHub MessageHub;

        public LogTransactionCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
		{
			MessageHub = messageHub;
		}

		protected override void PrepareRequest(LogEventRequest request, LogTransactionMsg message)
		{
			request.SetEventAttribute("TransactionType", message.TransactionType);
			request.SetEventAttribute("Price", message.Price);
			request.SetEventAttribute("CurrencyType", message.CurrencyType);
			request.SetEventAttribute("ItemId", message.ItemId);
            request.SetEventAttribute("ItemCategory", message.ItemCategory);
            request.SetEventAttribute("ItemType", message.ItemType);
			request.SetEventAttribute("TransactionLocation", message.TransactionLocation);
			// Bundle items are numbered from 1 and capped at four. For example, six items send
			// TransactionBundleItem_1_Id and _Amount through TransactionBundleItem_4_Id and
			// _Amount, and the last two are dropped. An empty list adds no bundle attributes.
			for (int i = 1; i <= message.TransactionBundleItems.Count; i++) {
				if (i > 4) {
					break;
				}
				TransactionBundleItem item = message.TransactionBundleItems [i - 1];
				request.SetEventAttribute ("TransactionBundleItem_" + i + "_Id", item.ItemId);
				request.SetEventAttribute ("TransactionBundleItem_" + i + "_Amount", item.ItemAmount);
			}
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessageHub.Publish(new LogTransactionMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			MessageHub.Publish(new LogTransactionMsg.Success(this));
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<LogTransactionMsg>();
		}
	}
}
