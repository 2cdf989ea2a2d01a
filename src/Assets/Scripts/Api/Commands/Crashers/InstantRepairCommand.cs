/*
 * Asks the server for an instant repair for the car's weight class, then applies the returned
 * health data and materials to the user account. On success the health is updated, the materials
 * are replaced and the account's change notification is raised, and only then is Success
 * published. Listeners of Success therefore already see the new state; errors only publish
 * Failure.
 */
namespace Crashers
{
	using System.Collections.Generic;

	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;

	internal class InstantRepairCommand : GameSparksEventCommand<InstantRepairMsg>
	{
		private const string LOG_TAG = "InstantRepairCommand";
		private const string EventCode = "InstantRepair";

		IHappyMessengerHub MessengerHub;
		UserAccount UserAccount;

		public InstantRepairCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EventCode)
		{
			MessengerHub = messengerHub;
			UserAccount = userAccount;
		}

		protected override void PrepareRequest(LogEventRequest request, InstantRepairMsg message)
		{
			// The weight class is sent as its enum name string, not as a number.
			request.SetEventAttribute("WeightClass", message.Car.WeightClass.ToString());
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new InstantRepairMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			// Health and materials are both set before TriggerChangeMessage, so one notification
			// covers both changes.
			UserAccount.UpdatePlayerHealthData(GetHealthDataFromResponse(response));
			UserAccount.Materials = GetMaterialsFromResponse(response);

			UserAccount.TriggerChangeMessage();
			
			MessengerHub.Publish(new InstantRepairMsg.Success(this));
		}

		private PlayerHealthData GetHealthDataFromResponse(LogEventResponse response)
		{
			GSData healthDataRaw = response.ScriptData.GetGSData("PlayerHealthData");

			// If the response has no PlayerHealthData, the account's current health is returned,
			// so UpdatePlayerHealthData gets the unchanged values rather than null.
			if(healthDataRaw == null) {
				return UserAccount.PlayerHealthData;
			}

			string rawJson = healthDataRaw.JSON;
			PlayerHealthData healthData = JsonUtils.ToObject<PlayerHealthData>(rawJson);
			
			return healthData;
		}

		private System.Collections.Generic.Dictionary<string, MaterialData> GetMaterialsFromResponse(LogEventResponse response)
		{
			// Unlike GiveMaterialsCommand, materials here deserialize directly into MaterialData;
			// the Materials object must be present in ScriptData.
			string rawJson = response.ScriptData.GetObject("Materials").JSON;
			return JsonUtils.ToObject<System.Collections.Generic.Dictionary<string, MaterialData>>(rawJson);
		}

		private CarConfigValues GetCarFromResponse(LogEventResponse response)
		{
			string rawJson = response.ScriptData.GetObject("Car").JSON;
			return JsonUtils.ToObject<CarConfigValues>(rawJson);
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<InstantRepairMsg>();
		}
	}
}
