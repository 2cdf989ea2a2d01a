/*
 * Tells the server that the player has seen a shop special offer and, once the server accepts,
 * records that offer in UserAccount.SpecialOffersSeen. The offer id is kept in a field from
 * PrepareRequest until the success handler, because the response is never read for it. An error
 * publishes a Failure message and, when it reports an expired session, also ends the session.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Happy.Utils;
using System.Collections.Generic;

namespace Crashers
{
	/// <summary>
	/// Command that tells the server that a player has seen a ShopSpecialOffer
	/// </summary>
	public class MarkShopSpecialOfferAsSeenCommand : GameSparksEventCommand<MarkShopSpecialOfferAsSeenMsg>
	{
		const string LOG_TAG = "MarkShopSpecialOfferAsSeenCommand";
		const string EVENT_CODE = "MarkShopSpecialOfferSeen";
		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;
		/// <summary>
		/// Holds the id from the most recent PrepareRequest call; HandleSuccessResponse records
		/// this value, not anything in the response.
		/// </summary>
		string OfferId;

		public MarkShopSpecialOfferAsSeenCommand( IHappyMessengerHub messageHub, UserAccount userAccount ): base( LOG_TAG, EVENT_CODE )
		{
			MessageHub = messageHub;
			UserAccount = userAccount;
		}
		
		protected override void PrepareRequest( LogEventRequest request, MarkShopSpecialOfferAsSeenMsg message )
		{
			OfferId = message.ShopSpecialOfferId;

			request.SetEventAttribute( "OfferId", message.ShopSpecialOfferId );
			request.SetEventAttribute( "SessionId", UserAccount.SessionId );
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessageHub.Publish( new MarkShopSpecialOfferAsSeenMsg.Failure( this ) );
			
			if( response.Errors.GetString( "locaId" ) == "SESSION EXPIRED" )
			{
				SessionEnder.EndSession();
			}
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			SeenSpecialOfferData newSpecialOfferSeenData = new SeenSpecialOfferData();
			newSpecialOfferSeenData.SpecialOfferId = OfferId;
			if ( UserAccount.SpecialOffersSeen != null )
			{
				// Appends without checking for an existing entry, so marking the same offer twice
				// leaves two records with that id.
				UserAccount.SpecialOffersSeen.Add(newSpecialOfferSeenData);
			}
			else
			{
				UnityEngine.Debug.LogError("UserAccount SpecialOfferSeen was null for some reason!");
				// A missing list is replaced with an empty one before the add, so the first seen
				// offer still gets recorded.
				UserAccount.SpecialOffersSeen = new List<SeenSpecialOfferData>();
				UserAccount.SpecialOffersSeen.Add(newSpecialOfferSeenData);
			}
			
			MessageHub.Publish( new MarkShopSpecialOfferAsSeenMsg.Success( this ) );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<MarkShopSpecialOfferAsSeenMsg>();
			CommandFactory factory = null;
			factory.Create<MarkShopSpecialOfferAsSeenMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<MarkShopSpecialOfferAsSeenMsg>();
		}
	}
}
