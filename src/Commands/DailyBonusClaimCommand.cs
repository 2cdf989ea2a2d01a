/*
 * Claims the daily bonus through the GameSparks "DailyBonusClaim" event, which sends no
 * attributes, and applies the reply to UserAccount. On success it stores experience, adds the
 * rewarded power-ups, replaces the currency and works out the difference. It then publishes the
 * currency change and the claim success, and only after that stores the new daily bonus data. Any
 * error publishes Failure.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Feedback_;
using Happy.Messages;
using Happy.Utils;
using Zenject;
using Crashers;
using UnityEngine;

namespace Crashers.Commands
{
	internal class DailyBonusClaimCommand : GameSparksEventCommand<DailyBonusClaimMsg>
	{
		private const string LOG_TAG = "DailyBonusClaimCommand";
		private const string EVENT_CODE = "DailyBonusClaim";

		[Inject]
		NotificationUtils NotificationUtils;

		private IHappyMessengerHub MessengerHub;
		private UserAccount UserAccount;


		public DailyBonusClaimCommand( IHappyMessengerHub messengerHub,
									   UserAccount userAccount ) : base( LOG_TAG, EVENT_CODE )
		{
			this.MessengerHub = messengerHub;
			this.UserAccount = userAccount;
		}

		protected override void PrepareRequest( LogEventRequest request, DailyBonusClaimMsg message )
		{
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			this.MessengerHub.Publish( new DailyBonusClaimMsg.Failure( this ) );
		}

		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			// The keys Reward, PlayerExperience, Currency and DailyBonusData must all be in the
			// reply, since each is read without a check.
			var rawRewardData = response.ScriptData.GetGSData("Reward").JSON;
			var rewardData = rawRewardData.ToObject<RewardData>();
			rewardData.RewardMaterials = this.UserAccount.ConvertRawMaterialsToMaterialData(rewardData.Materials);

			var experience = response.ScriptData.GetInt("PlayerExperience").Value;

			var currencyData = response.ScriptData.GetGSData("Currency").JSON;
			var currency = currencyData.ToObject<Currency>();

			var newDailyBonusData = ( response.ScriptData.GetGSData("DailyBonusData").JSON ).ToObject<DailyBonusData>();

			// Only Experience is updated; the other experience fields, such as Level, keep their
			// values.
			this.UserAccount.ExperienceData.Experience = experience;
			this.UserAccount.AddPowerups( rewardData.PUps );

			// Save this locally to see how much of what the user claimed was soft/hard currency
			Currency previousCurrency = new Currency( this.UserAccount.Currency.SoftCurrency, this.UserAccount.Currency.HardCurrency );

			this.UserAccount.Currency = currency;

			// The change is new minus old for each currency, e.g. soft 100 to 150 and hard 5 to 5
			// gives a change of 50 soft and 0 hard.
			Currency currencyChange = new Currency( this.UserAccount.Currency.SoftCurrency - previousCurrency.SoftCurrency, this.UserAccount.Currency.HardCurrency - previousCurrency.HardCurrency );
			

			this.MessengerHub.Publish( new PlayerCurrencyChangedMsg( this, previousCurrency, currencyChange, true ) );
			this.MessengerHub.Publish( new DailyBonusClaimMsg.Success( this, rewardData ) );

			// DailyBonusData is written after both messages are published, so their subscribers
			// still see the previous bonus data on UserAccount.
			this.UserAccount.DailyBonusData = newDailyBonusData;
		}

		public static void _ForceAoT() 
		{ 
			CommandDispatcher commandDispatcher = null;
			commandDispatcher.RegisterCommand< DailyBonusClaimMsg >();
			CommandFactory factory = null;
			factory.Create<DailyBonusClaimMsg>();
		}

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand< DailyBonusClaimMsg >();
		}
	}
}
