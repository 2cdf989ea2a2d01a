/*
 * Claims the pending level-up reward and applies the reply to the player's currency and experience
 * state. HandleSuccessResponse reads three fields of one ScriptData payload through the three get
 * helpers, and each helper deserializes the payload into UpdateClaimResponse. It swaps in the new
 * currency total and publishes a PlayerCurrencyChangedMsg whose earned amount is the difference
 * from the old total. Only after that does it store the remaining unclaimed currency and the claim
 * flag. An error publishes a Failure and changes nothing.
 */
using UnityEngine;
using Happy.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Api.Requests;
using Happy.Utils;

namespace Crashers
{
    public class ClaimLevelUpCommand : GameSparksEventCommand<ClaimLevelUpMsg> {
		const string LOG_TAG = "ClaimLevelUpCommand";
		const string EVENT_CODE = "ClaimLevelUp";
		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;

		public ClaimLevelUpCommand (IHappyMessengerHub messageHub, UserAccount userAccount) : base (LOG_TAG, EVENT_CODE) {
			this.UserAccount = userAccount;
			this.MessageHub = messageHub;
		}

		protected override void PrepareRequest (LogEventRequest request, ClaimLevelUpMsg message) { }

		protected override void HandleErrorResponse (LogEventResponse response) {
            MessageHub.Publish(new ClaimLevelUpMsg.Failure(this));
        }

        protected override void HandleSuccessResponse (LogEventResponse response) {
			Currency currency = getCurrencyFromResponse(response); 
			Currency unclaimedCurrency = getUnclaimedCurrencyFromResponse(response); 
			bool levelCanClaim = getLevelCanClaimFromResponse(response);

			// Hack to get the update currency message for claiming level up
			Currency previousCurrency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
			// The copy above has to be taken first, because this assignment replaces the account's
			// Currency object with the one from the reply.
			UserAccount.Currency = currency;
			// purchased currency is 0 in this case
			Currency earnedCurrency = new Currency(UserAccount.Currency.SoftCurrency - previousCurrency.SoftCurrency,
												   UserAccount.Currency.HardCurrency - previousCurrency.HardCurrency);

			// Earned is the new total minus the old one, per currency. For example, an old soft of
			// 100 and a new soft of 250 gives 150 soft earned, and an unchanged hard total gives
			// 0. Subscribers still see the old ExperienceData, because those fields are set after
			// this publish.
			MessageHub.Publish(new PlayerCurrencyChangedMsg(this, previousCurrency, earnedCurrency, true));

			UserAccount.ExperienceData.UnclaimedCurrency = unclaimedCurrency;
			UserAccount.ExperienceData.LevelCanClaim = levelCanClaim;
		}

		/// <summary>
		/// Each of the three helpers parses the same ScriptData JSON on its own and returns one
		/// field of it.
		/// </summary>
		private Currency getCurrencyFromResponse(LogEventResponse response) {
			var json = response.ScriptData.JSON;
			var currencyResponse = JsonUtils.ToObject<UpdateClaimResponse>(json);
			return currencyResponse.Currency;
		}

		private Currency getUnclaimedCurrencyFromResponse(LogEventResponse response) {
			var json = response.ScriptData.JSON;
			var currencyResponse = JsonUtils.ToObject<UpdateClaimResponse>(json);
			return currencyResponse.UnclaimedCurrency;
		}

		private bool getLevelCanClaimFromResponse(LogEventResponse response) {
			var json = response.ScriptData.JSON;
			var currencyResponse = JsonUtils.ToObject<UpdateClaimResponse>(json);
			return currencyResponse.LevelCanClaim;
		}

		public new static void _ForceAoT () {
			CommandDispatcher obj = null;
			obj.RegisterCommand<ClaimLevelUpMsg>();

			CommandFactory factObj = null;
			factObj.Create<ClaimLevelUpMsg>();
		}

		public static void RegisterWithDispatcher (ICommandDispatcher dispatcher) {
			dispatcher.RegisterCommand<ClaimLevelUpMsg>();
		}

		/// <summary>
		/// Mirrors the ScriptData JSON that the three helpers read: the new currency total, the
		/// currency still unclaimed and whether another level can be claimed.
		/// </summary>
		public class UpdateClaimResponse {
			public Currency Currency;
			public Currency UnclaimedCurrency;
			public bool LevelCanClaim;

			public UpdateClaimResponse() {}
		}
	}
}
