/*
 * Sends a materials grant to the server and replaces the account's materials with the totals the
 * server returns. PrepareRequest flattens the message's materials into a name-to-amount map, which
 * it sends as a JSON string attribute. On success the returned Materials object is converted
 * through the account into MaterialData, the account raises its change notification, and Success
 * carries the new materials. Errors only publish Failure.
 */
namespace Crashers
{
	using System.Collections.Generic;

	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;


	public class GiveMaterialsCommand : GameSparksEventCommand<GiveMaterialsMsg>
	{
		private const string LOG_TAG = "GiveMaterialsCommand";
		private const string EventCode = "GiveMaterials";

		IHappyMessengerHub MessengerHub;
		UserAccount UserAccount;

		public GiveMaterialsCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EventCode)
		{
			MessengerHub = messengerHub;
			UserAccount = userAccount;
		}

		protected override void PrepareRequest(LogEventRequest request, GiveMaterialsMsg message)
		{
			// Only the Amount of each entry is sent; for example an entry keyed "steel" with
			// Amount 3 becomes the JSON {"steel":3}.
			Dictionary<string, int> materialDict = new Dictionary<string, int>();
			foreach (var material in message.Materials)
			{
				materialDict.Add(material.Key, material.Value.Amount);
			}

			string materialJson = JsonUtils.ToJson(materialDict);
			request.SetEventAttribute("Materials", materialJson);
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new GiveMaterialsMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			// The server's result replaces the whole dictionary instead of being added to the
			// current one.
			UserAccount.Materials = GetMaterialsFromResponse(response);
			UserAccount.TriggerChangeMessage();
			MessengerHub.Publish(new GiveMaterialsMsg.Success(this, UserAccount.Materials));
		}

		private System.Collections.Generic.Dictionary<string, MaterialData> GetMaterialsFromResponse(LogEventResponse response)
		{
			// Expects Materials as an object of names to integers; the account converts those raw
			// counts to MaterialData.
			string rawJson = response.ScriptData.GetObject("Materials").JSON;
			return UserAccount.ConvertRawMaterialsToMaterialData(JsonUtils.ToObject<System.Collections.Generic.Dictionary<string, int>>(rawJson));
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<GiveMaterialsMsg>();
		}
	}
}
