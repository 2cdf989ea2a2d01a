/*
 * Refreshes daily bonus progress through the "DailyBonusUpdate" event, with no request attributes.
 * The reply's Progress replaces UserAccount.DailyBonusData before Success is published, so
 * subscribers read the new data from the message and from the account alike. Errors publish
 * Failure.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Feedback_;
using Happy.Messages;
using Happy.Utils;
using Crashers;

namespace Crashers.Commands
{
	internal class DailyBonusUpdateCommand : GameSparksEventCommand<DailyBonusUpdateMsg>
	{
		private const string LOG_TAG = "DailyBonusUpdateCommand";
		private const string EVENT_CODE = "DailyBonusUpdate";

		private IHappyMessengerHub MessengerHub;
		private UserAccount UserAccount;


		public DailyBonusUpdateCommand( IHappyMessengerHub messengerHub,
									    UserAccount userAccount ) : base( LOG_TAG, EVENT_CODE )
		{
			this.MessengerHub = messengerHub;
			this.UserAccount = userAccount;
		}

		protected override void PrepareRequest( LogEventRequest request, DailyBonusUpdateMsg message )
		{
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			this.MessengerHub.Publish( new DailyBonusUpdateMsg.Failure( this ) );
		}

		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			// StreakLost must be present, because .Value throws otherwise; a missing TimeToNext
			// defaults to 0 seconds.
			var streakLost = response.ScriptData.GetBoolean("StreakLost").Value;

			var dailyBonusData = (response.ScriptData.GetObject("Progress").JSON).ToObject<DailyBonusData>();
			var nextClaimTimeSeconds = response.ScriptData.GetInt("TimeToNext") ?? 0;

			this.UserAccount.DailyBonusData = dailyBonusData;

			this.MessengerHub.Publish( new DailyBonusUpdateMsg.Success( this, streakLost, dailyBonusData, nextClaimTimeSeconds ) );
		}

		public static void _ForceAoT() 
		{ 
			CommandDispatcher commandDispatcher = null;
			commandDispatcher.RegisterCommand< DailyBonusUpdateMsg >();
			CommandFactory factory = null;
			factory.Create<DailyBonusUpdateMsg>();
		}

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand< DailyBonusUpdateMsg >();
		}
	}
}
