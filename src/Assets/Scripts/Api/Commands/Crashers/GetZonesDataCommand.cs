/*
 * Fetches zone and location definitions from the server, merges them into a cache shared across
 * command instances, turns each location package into a typed location object, and stores the
 * result on the user account. PrepareRequest sends the cached version once a download has
 * happened. HandleSuccessResponse either keeps the cached packages and copies only the per-player
 * fields from the new response, or replaces the cache when the version changed. FillLocationData
 * and GetLocationData then build each zone's LocationData map, after which the account raises its
 * change notification and a Success message carrying the zones is published.
 */
namespace Crashers
{
	using System.Collections.Generic;

	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;

	public class GetZonesDataCommand : GameSparksEventCommand<GetZonesDataMsg>
	{
		private const string LOG_TAG = "GetZoneDataCommand";
		private const string EVENT_CODE = "GetZonesData";

		IHappyMessengerHub MessengerHub;
		UserAccount UserAccount;

		/// <summary>
		/// Static, so every instance of the command shares it; null until the first successful
		/// response.
		/// </summary>
		static Dictionary<string, Dictionary<string, LocationPackage>> oldLocationData;
		/// <summary>
		/// Version that belongs to oldLocationData; it only has meaning once that cache is set.
		/// </summary>
		static int latestVersionDownloaded;

		public GetZonesDataCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
		{
			MessengerHub = messengerHub;
			UserAccount = userAccount;
		}

		protected override void PrepareRequest(LogEventRequest request, GetZonesDataMsg message)
		{
			request.SetDurable(true);
			if(oldLocationData != null)
			{
				// Sent only when a cache exists, so the first request carries no version.
				request.SetEventAttribute("version", latestVersionDownloaded);
			}
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new GetZonesDataMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			GSData zonesRaw = response.ScriptData.GetObject("ZonesData");
			GSData locationRaw = response.ScriptData.GetObject("LocationData");
			// Taking Value of the nullable int throws if the response has no version.
			int newVersion = response.ScriptData.GetInt("version").Value;
			
			Dictionary<string, ZoneInfo> zonesData = JsonUtils.ToObject<Dictionary<string, ZoneInfo>>(zonesRaw.JSON);
			// An Unlocks array holding a single empty object is rewritten as an empty array before
			// deserializing, so such a location ends up with no unlock entries.
			string lFixed = locationRaw.JSON.Replace("\"Unlocks\":[{}]", "\"Unlocks\":[]");
			Dictionary<string, Dictionary<string, LocationPackage>> locationDataPackage = JsonUtils.ToObject<Dictionary<string, Dictionary<string, LocationPackage>>>(lFixed);

			// Same version as the cache: the cached package objects are kept and only progression,
			// completion, lock time, default difficulty and the challenged flag are copied from
			// the new data. Every district and location in the response must already exist in the
			// cache, or the indexer throws.
			if(oldLocationData != null && latestVersionDownloaded == newVersion)
			{
				foreach(var district in locationDataPackage)
				{
					foreach(var location in district.Value)
					{
						oldLocationData[district.Key][location.Key].Progression = location.Value.Progression;
						oldLocationData[district.Key][location.Key].Completed = location.Value.Completed;
						oldLocationData[district.Key][location.Key].LockedUntil = location.Value.LockedUntil;
						oldLocationData[district.Key][location.Key].DefaultDifficulty = location.Value.DefaultDifficulty;
						oldLocationData[district.Key][location.Key].Challenged = location.Value.Challenged;
					}
				}

				// From here on the cached objects, now carrying the fresh per-player values, are
				// what gets turned into location data.
				locationDataPackage = oldLocationData;
			} else
			{
				// First load or a changed version: the fresh data becomes the cache along with its
				// version.
				oldLocationData = locationDataPackage;
				latestVersionDownloaded = newVersion;
			}

			FillLocationData(zonesData, locationDataPackage);

			UserAccount.Zones = zonesData;
			UserAccount.TriggerChangeMessage();
			MessengerHub.Publish(new GetZonesDataMsg.Success(this, zonesData));
		}

		void FillLocationData(Dictionary<string, ZoneInfo> zonesData, Dictionary<string, Dictionary<string, LocationPackage>> locationDataPackage)
		{
			// Each zone's LocationData map is rebuilt from scratch on every response, so no
			// entries survive from an earlier call.
			foreach(string zoneKey in zonesData.Keys)
			{
				zonesData[zoneKey].LocationData = new Dictionary<string, LocationData>();

				// Every zone key must also be a district key in the location data, or this lookup
				// throws KeyNotFoundException.
				foreach(string locationKey in locationDataPackage[zoneKey].Keys)
				{
					string key = locationKey;
					LocationData locationData = GetLocationData(locationDataPackage[zoneKey][locationKey]);

					zonesData[zoneKey].LocationData.Add(key, locationData);
				}
			}
		}

		/// <summary>
		/// Maps the package's Type string to a concrete LocationData class; for example "Daily"
		/// yields DailyChallengeLocationData. Any type not listed throws, which aborts the whole
		/// success handler before the account is updated.
		/// </summary>
		LocationData GetLocationData(LocationPackage locationPackage)
		{
			switch(locationPackage.Type)
			{
				case "Difficulty": return new DifficultyLocationData(locationPackage);
				case "Campaign": return new CampaignLocationData(locationPackage);
				case "Special": return new SpecialLocationData(locationPackage);
				case "Multiplayer": return new MultiplayerLocationData(locationPackage);
				case "Daily": return new DailyChallengeLocationData(locationPackage);
				default: throw new System.Exception("Unhandled Location-Type: " + locationPackage.Type);
			}
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<GetZonesDataMsg>();
		}
	}
}
