/*
 * Debug command that flips the timed-offer platform on the server and logs each stage as a
 * warning. The request carries no attributes. On success it publishes Success and, only when the
 * DarkwebIntroDone unlock is set, asks for fresh timed offers for the current car. On error it
 * publishes a Failure.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;

namespace Crashers {
	public class CheatToggleTimedOfferPlatformCommand : GameSparksEventCommand<CheatToggleTimedOfferPlatformMsg> {

		const string LOG_TAG = "CheatToggleTimedOfferPlatformCommand";
		const string EVENT_CODE = "CheatToggleTimedOfferPlatform";

		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;
		IUnlockSystem<UnlockId> UnlockSystem;

		public CheatToggleTimedOfferPlatformCommand( IHappyMessengerHub messageHub, UserAccount userAccount, IUnlockSystem<UnlockId> unlockSystem ) : base( LOG_TAG, EVENT_CODE ) {
			MessageHub = messageHub;
			UserAccount = userAccount;
			this.UnlockSystem = unlockSystem;
		}

		protected override void PrepareRequest ( LogEventRequest request, CheatToggleTimedOfferPlatformMsg message ) {
			// Logging only; no attributes are set on the request.
			UnityEngine.Debug.LogWarning("Preparing toggle");
		}

		protected override void HandleErrorResponse (LogEventResponse response) {
			UnityEngine.Debug.LogWarning("Failure on toggle");
			MessageHub.Publish<CheatToggleTimedOfferPlatformMsg.Failure>(new CheatToggleTimedOfferPlatformMsg.Failure(this));
		}

		protected override void HandleSuccessResponse ( LogEventResponse response ) {
			UnityEngine.Debug.LogWarning("Success on toggle");
			// Success is published before any offers refresh is requested.
			MessageHub.Publish<CheatToggleTimedOfferPlatformMsg.Success>(new CheatToggleTimedOfferPlatformMsg.Success(this));
			// While DarkwebIntroDone is locked, a toggle yields only the Success message and no
			// GetTimedOffersMsg.
			if (UnlockSystem.IsUnlocked(UnlockId.DarkwebIntroDone)) {
				MessageHub.Publish<GetTimedOffersMsg>(new GetTimedOffersMsg(this, UserAccount.CurrentCar));
			}
		}

		public new static void _ForceAoT() {
			CommandDispatcher obj = null;
			obj.RegisterCommand<CheatToggleTimedOfferPlatformMsg>();

			CommandFactory factObj = null;
			factObj.Create<CheatToggleTimedOfferPlatformMsg>();
		}

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher ) {
			dispatcher.RegisterCommand<CheatToggleTimedOfferPlatformMsg>();
		}
	}
}
