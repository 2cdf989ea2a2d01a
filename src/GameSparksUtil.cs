/*
 * Wraps GameSparks calls as Unity coroutines that yield once per frame until a callback sets a
 * completion flag. The balance fetch sends the locally stored checksums and then fills the shared
 * balance data provider from the response script data. Each versioned section comes either from
 * the response or from a PlayerPrefs cache, and the updated checksums are saved at the end. The
 * IAP and balance fetches resend their request after every error and finish only on success. A
 * generic helper publishes a message on the messenger hub and waits for whichever success or
 * failure message arrives first.
 */
namespace Crashers {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;
	using Happy.Feedback_;
	using Happy.Messages;
	using Happy.Utils;
	using UnityEngine;

	/// <summary>
	/// Game sparks util.
	/// </summary>
	public class GameSparksUtil {
		private const string LOG_TAG = "GameSparksUtil";

		/// <summary>
		/// Private shape used only to deserialize each weight class's main-location campaign race
		/// ids from the ZonesBalanceData section; no other zone fields are mapped here.
		/// </summary>
		private class ZoneBalanceData2 {
			public class ZoneBalanceDataRace {
				public class ZBLocation {
					public class ZBMainLocation {
						public struct ZBRace {
							public string ImgId;
							public string RaceId;
						}

						public List<ZBRace> Campaign;
					}

					public ZBMainLocation MainLocation;
				}

				public ZBLocation Locations;
			}

			public ZoneBalanceDataRace Light;
			public ZoneBalanceDataRace Middle;
			public ZoneBalanceDataRace Cruiser;
			public ZoneBalanceDataRace Heavy;
			public ZoneBalanceDataRace SuperHeavy;
		}

		/// <summary>
		/// Static, so every instance reads and writes the same counter through CommandCount.
		/// </summary>
		private static int _commandCount;

		/// <summary>
		/// Shared target for every fetched balance section; each successful fetch overwrites its
		/// properties.
		/// </summary>
		private IBalanceDataProvider BalanceDataProvider;
		private IHappyMessengerHub MessengerHub;
		private HappyMessageSubscriptionToken RequestAccountDetailsToken;

		public GameSparksUtil(IBalanceDataProvider balanceDataProvider, IHappyMessengerHub messengerHub, IPopupSystem popupSystem) {
			this.BalanceDataProvider = balanceDataProvider;
			this.MessengerHub = messengerHub;
		}

		public int CommandCount {
			get { return _commandCount; }
			set { _commandCount = value; }
		}

		/// <summary>
		/// Publishes message, then yields once per frame until a TSuccess or TFailure message
		/// arrives. Whichever comes first runs its callback and removes both subscriptions, so a
		/// later message of either type is ignored. If neither ever arrives, the coroutine never
		/// ends.
		/// </summary>
		public IEnumerator Co_PublishMessageAndAwaitResponse<TMessage, TSuccess, TFailure>(TMessage message, Action<TSuccess> successCb, Action<TFailure> failureCb)
			where TMessage : class, IHappyMessage
			where TSuccess : class, IHappyMessage
			where TFailure : class, IHappyMessage {
			var complete = false;

			// Declared null before subscribing so each handler can capture both tokens; both are
			// assigned before the publish below.
			HappyMessageSubscriptionToken successToken = null;
			HappyMessageSubscriptionToken failureToken = null;

			successToken = this.MessengerHub.Subscribe<TSuccess>(response => {
				this.MessengerHub.Unsubscribe<TSuccess>(successToken);
				this.MessengerHub.Unsubscribe<TFailure>(failureToken);

				// The callback runs before complete is set, so the waiting coroutine resumes on
				// the frame after it returns.
				successCb(response);
				complete = true;
			});

			failureToken = this.MessengerHub.Subscribe<TFailure>(response => {
				this.MessengerHub.Unsubscribe<TSuccess>(successToken);
				this.MessengerHub.Unsubscribe<TFailure>(failureToken);

				failureCb(response);
				complete = true;
			});

			// Publishing only after both subscriptions exist means a response delivered
			// synchronously during Publish is still caught.
			this.MessengerHub.Publish(message);

			while (!complete) {
				yield return null;
			}
		}

		/// <summary>
		/// Polls GS.Available once per frame and ends on the first frame it is true.
		/// </summary>
		public IEnumerator Co_WaitForGameSparks() {
			Feedback.Info(LOG_TAG, "Waiting for GameSparks");
			while (!GS.Available) yield return null;
			Feedback.Log(LOG_TAG, "GameSparks is available now");
		}

		public IEnumerator Co_FetchInAppPurchaseItemList() {
			Feedback.Log(LOG_TAG, "Fetching IAP item list...");

			// One request object is built once and resent on every retry.
			ListVirtualGoodsRequest request = new ListVirtualGoodsRequest();
			bool isComplete = false;
			bool kick_off_request = true;
			// kick_off_request allows only one request in flight: it is cleared on send and set
			// again only by the error callback, so the next frame resends. There is no retry limit
			// and no delay beyond one frame.
			while (!isComplete) {
				if (kick_off_request) {
					Feedback.Log(LOG_TAG, "Kicking off a fetch IAP list request, this needs to not fail!");
					kick_off_request = false;
					request.Send(
						successResponse => {
							// ToList stores the response goods in a new list before completion is
							// flagged and FetchedIAPDataSuccessMessage is published.
							this.BalanceDataProvider.AvailableVirtualGoods = successResponse.VirtualGoods.ToList();
							isComplete = true;
							MessengerHub.Publish(new FetchedIAPDataSuccessMessage(this));
						},
						errorResponse => {
							kick_off_request = true;
							isComplete = false;
							Feedback.Log(LOG_TAG, "Failed to fetch IAP data from GameSparks! - " + errorResponse.Errors.JSON);
						});
				}
				yield return null;
			}
		}

		/// <summary>
		/// Reads a named sub-object and deserializes its JSON as T. Returns default(T), which is
		/// null for reference types, when the field is absent or has no JSON.
		/// </summary>
		public static T SafeGetGSDataField<T>(GSData pScriptdata, string field) {
			GSData fieldData = pScriptdata.GetGSData(field);

			if (fieldData == null) {
				return default(T);
			}

			string fieldJson = fieldData.JSON;

			if (fieldJson == null) {
				return default(T);
			}

			return JsonUtils.ToObject<T>(fieldJson);
		}

		/// <summary>
		/// Same lookup, but hands the JSON and the caller's existing instance to
		/// JsonUtils.PopulateObject instead of creating a new object. Returns that same instance on
		/// success and default(T), not the instance, when the field is missing.
		/// </summary>
		public static T SafeGetGSDataField<T>(T theObject, GSData pScriptdata, string field) {
			GSData fieldData = pScriptdata.GetGSData(field);

			if (fieldData == null) {
				return default(T);
			}

			string fieldJson = fieldData.JSON;

			if (fieldJson == null) {
				return default(T);
			}

			JsonUtils.PopulateObject(fieldJson, theObject);

			return theObject;
		}

		/// <summary>
		/// Sends a GetBalanceData event carrying the stored checksums and, on success, writes every
		/// balance section into BalanceDataProvider. Retries like the IAP fetch, but builds a fresh
		/// request on each attempt.
		/// </summary>
		public IEnumerator Co_FetchBalanceDataFromGS() {
			Feedback.Log(LOG_TAG, "Fetching balance data from GameSparks...");

			bool isComplete = false;
			bool kick_off_request = true;
			while (!isComplete) {
				if (kick_off_request) {
					Feedback.Log(LOG_TAG, "Kicking off a fetch balance data request, this needs to not fail!");
					kick_off_request = false;

					var request = new LogEventRequest();
					request.SetEventKey("GetBalanceData");

					// PlayerPrefs gives an empty string when no checksums were saved yet; the
					// parsed map falls back to empty whenever ToObject yields null.
					string localChecksumsJSON = PlayerPrefs.GetString("Checksums");

					Dictionary<string, string> localChecksums = JsonUtils.ToObject<Dictionary<string, string>>(localChecksumsJSON);
					if (localChecksums == null) {
						localChecksums = new Dictionary<string, string>();
					}

					// The attribute carries the stored string as read, not the re-parsed map.
					request.SetEventAttribute("Checksums", localChecksumsJSON);

					request.Send(
						successReponse => {
							if (successReponse == null) {
								return;
							}

							GSData scriptData = successReponse.ScriptData;

							if (scriptData == null) {
								return;
							}

							// The server checksums decide, per section name, whether the versioned
							// reads below take fresh JSON from the response or the cached copy.
							Dictionary<string, string> newChecksums = SafeGetGSDataField<Dictionary<string, string>>(scriptData, "Checksums");


							// FUNNEL DATA

							BalanceDataProvider.MetricsFunnelData = SafeGetGSDataField<Dictionary<string, FunnelData>>(scriptData, "Funnels");

							// TUNING DATA

							GSData multiplayerBalanceData = scriptData.GetGSData("MultiplayerBalanceData");
							MultiplayerBalanceData mpBalanceData = JsonUtils.ToObject<MultiplayerBalanceData>(multiplayerBalanceData.JSON);
							BalanceDataProvider.MultiplayerBalanceData = mpBalanceData;

							GSData MultiplayerDropTablesGSData = scriptData.GetGSData("MultiplayerDropTables");
							Dictionary<string, MultiplayerDropTable> MPDropTables =
								JsonUtils.ToObject<Dictionary<string, MultiplayerDropTable>>(MultiplayerDropTablesGSData.JSON);
							BalanceDataProvider.MPDropTables = MPDropTables;

							// GearShiftBalanceData is a ScriptableObject, so it is created through
							// CreateInstance and passed to the three-argument SafeGetGSDataField,
							// which fills that instance.
							GearShiftBalanceData gearShiftBalanceData = ScriptableObject.CreateInstance("GearShiftBalanceData") as GearShiftBalanceData;
							BalanceDataProvider.GearShiftBalanceData = SafeGetGSDataField<GearShiftBalanceData>(gearShiftBalanceData, scriptData, "ActionMomentBalanceData");

							// Versioned reads go through SafeGetGSDataFieldVersioned, which can
							// also update localChecksums and the PlayerPrefs cache for that
							// section.
							CurrencyFallback.LoadAndInit(this.SafeGetGSDataFieldVersioned<Dictionary<string, CurrencyStructure>>(scriptData, "CurrencyFallbackData", localChecksums, newChecksums));

							this.BalanceDataProvider.PlayerHealthBalanceData = SafeGetGSDataField<PlayerHealthBalanceData>(scriptData, "PlayerHealthBalanceData");

							this.BalanceDataProvider.CarBaseValues = this.SafeGetGSDataFieldVersioned<Dictionary<string, CarBaseValues>>(scriptData, "CarBaseValues", localChecksums, newChecksums);

							this.BalanceDataProvider.CarUpgrades = this.SafeGetGSDataFieldVersioned<Dictionary<string, Dictionary<CarUpgrade.SlotType, List<CarUpgrade>>>>(scriptData, "CarUpgrades", localChecksums, newChecksums);

							this.BalanceDataProvider.CrashBalanceData = this.SafeGetGSDataFieldVersioned<CrashBalanceValues>(scriptData, "CrashBalanceValues", localChecksums, newChecksums);

							this.BalanceDataProvider.DailyBonusBalanceData = SafeGetGSDataField<DailyBonusBalanceData>(scriptData, "DailyBonus");

							// Interactable asset ids are not taken from the response. A new object
							// is built on each fetch with fixed ids: six pedestrian variants for
							// both pedestrian types and a single Powerup asset for every pickup
							// type.
							this.BalanceDataProvider.InteractableBalanceData = new InteractableBalanceData();

							var interactableBalanceData = this.BalanceDataProvider.InteractableBalanceData;

							interactableBalanceData.AssetIds = new Dictionary<InteractableType, List<string>>();
							
							var assetIDs = interactableBalanceData.AssetIds;
							assetIDs.Add(InteractableType.Pedestrian, new List<string> { "Pedestrian_01", "Pedestrian_02", "Pedestrian_03", "Pedestrian_04", "Pedestrian_05", "Pedestrian_06"});
							assetIDs.Add(InteractableType.Ped_speed, new List<string> { "Pedestrian_01", "Pedestrian_02", "Pedestrian_03", "Pedestrian_04", "Pedestrian_05", "Pedestrian_06" });
							assetIDs.Add(InteractableType.Cash_50_Pick, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.Cash_100_Pick, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.Cash_200_Pick, new List<string> {"Powerup" });
							assetIDs.Add(InteractableType.Cash_500_Pick, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.Self_Shield, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.Armor, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.Invincibility, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.NitroRefill, new List<string> { "Powerup" });
							assetIDs.Add(InteractableType.Missile, new List<string> { "Powerup" });

							this.BalanceDataProvider.PowerUps = this.SafeGetGSDataFieldVersioned<Dictionary<string, PowerUpBalanceData>>(scriptData, "PowerUps", localChecksums, newChecksums);
							this.BalanceDataProvider.Sponsors = this.SafeGetGSDataFieldVersioned<Dictionary<string, SponsorBalanceData>>(scriptData, "SponsorsBalanceData", localChecksums, newChecksums);
							this.BalanceDataProvider.RaceBalanceData = this.SafeGetGSDataFieldVersioned<Dictionary<string, RaceData>>(scriptData, "RaceBalanceData", localChecksums, newChecksums);

							this.BalanceDataProvider.SteamLauncherBalanceData = SafeGetGSDataField<SteamLauncherBalanceData>(scriptData, "SteamLauncherBalanceData");

							this.BalanceDataProvider.PlayerExperienceBalanceData = SafeGetGSDataField<PlayerExperienceBalanceData>(scriptData, "PlayerExperience");
							this.BalanceDataProvider.WeightclassBalanceData = this.SafeGetGSDataFieldVersioned<Dictionary<string, WeightclassBalanceData>>(scriptData, "WeightclassBalanceData", localChecksums, newChecksums);
							this.BalanceDataProvider.ZoneBalanceData = this.SafeGetGSDataFieldVersioned<Dictionary<string, ZoneBalanceData>>(scriptData, "ZonesBalanceData", localChecksums, newChecksums);

							// load these balance data differently
							string jsonMaterialData = Resources.Load<TextAsset>("JSON/MaterialData").text;
							// Material frontend data comes from the bundled JSON/MaterialData text
							// asset rather than from the response; Initialize is called once it is
							// deserialized.
							this.BalanceDataProvider.MaterialFrontendData = JsonUtils.ToObject<MaterialFrontendData>(jsonMaterialData);
							this.BalanceDataProvider.MaterialFrontendData.Initialize();

							// Discounts sit one level down inside MaterialDiscountBalanceData;
							// when that section is absent, the provider keeps whatever value it
							// already had.
							GSData materialDiscountData = scriptData.GetGSData("MaterialDiscountBalanceData");
							if(materialDiscountData != null)
							{
								this.BalanceDataProvider.MaterialDiscountBalanceData = SafeGetGSDataField<MaterialDiscountBalanceData>(materialDiscountData,"Discounts");

							}


							this.BalanceDataProvider.TutorialRaceCounter = SafeGetGSDataField<Dictionary<string, TutorialRaceCounterData[]>>(scriptData, "TutorialRaceCounter");
							this.BalanceDataProvider.TutorialEntryPoint = SafeGetGSDataField<Dictionary<string, TutorialEntryPointData[]>>(scriptData, "TutorialEntryPoint");


							//SPONSERS ITEMS
							if (materialDiscountData != null) {
								this.BalanceDataProvider.MaterialDiscountBalanceData = SafeGetGSDataField<MaterialDiscountBalanceData>(materialDiscountData, "Discounts");
							}
							// SponsorsBalanceData is read a second time under a different value
							// type, and its values become the AvailableSponsors list.
							Dictionary<string, SponsorInfo> sponsorMaterials = this.SafeGetGSDataFieldVersioned<Dictionary<string, SponsorInfo>>(scriptData, "SponsorsBalanceData", localChecksums, newChecksums);
							this.BalanceDataProvider.AvailableSponsors = sponsorMaterials.Values.ToList();

							this.BalanceDataProvider.StoryData = this.SafeGetGSDataFieldVersioned<Dictionary<string, StoryData>>(scriptData, "StoryData", localChecksums, newChecksums);

							// CAMPAIGN STUFF
							ZoneBalanceData2 zoneBalanceData2 = this.SafeGetGSDataFieldVersioned<ZoneBalanceData2>(scriptData, "ZonesBalanceData", localChecksums, newChecksums);

							// Campaign race ids are collected per weight class, in campaign order,
							// by re-reading ZonesBalanceData through the private ZoneBalanceData2
							// shape.
							List<string> lightIDs = new List<string>();
							List<ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace> lightCampaignData = zoneBalanceData2.Light.Locations.MainLocation.Campaign;
							foreach (ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace zbLocation in lightCampaignData)
								lightIDs.Add(zbLocation.RaceId);

							List<string> middleIDs = new List<string>();
							List<ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace> middleCampaignData = zoneBalanceData2.Middle.Locations.MainLocation.Campaign;
							foreach (ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace zbLocation in middleCampaignData)
								middleIDs.Add(zbLocation.RaceId);
							// The middle campaign drops its first race id, so ids [m1, m2, m3]
							// become [m2, m3]; an empty middle campaign makes RemoveAt throw
							// ArgumentOutOfRangeException.
							middleIDs.RemoveAt(0);

							List<string> cruiserIDs = new List<string>();
							List<ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace> cruiserCampaignData = zoneBalanceData2.Cruiser.Locations.MainLocation.Campaign;
							foreach (ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace zbLocation in cruiserCampaignData)
								cruiserIDs.Add(zbLocation.RaceId);

							List<string> heavyIDs = new List<string>();
							List<ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace> heavyCampaignData = zoneBalanceData2.Heavy.Locations.MainLocation.Campaign;
							foreach (ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace zbLocation in heavyCampaignData)
								heavyIDs.Add(zbLocation.RaceId);

							List<string> superheavyIDs = new List<string>();
							List<ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace> superheavyCampaignData = zoneBalanceData2.SuperHeavy.Locations.MainLocation.Campaign;
							foreach (ZoneBalanceData2.ZoneBalanceDataRace.ZBLocation.ZBMainLocation.ZBRace zbLocation in superheavyCampaignData)
								superheavyIDs.Add(zbLocation.RaceId);

							CampaignData campaignData = new CampaignData();
							campaignData.LightCampaign = lightIDs;
							campaignData.MiddleCampaign = middleIDs;
							campaignData.CruiserCampaign = cruiserIDs;
							campaignData.HeavyCampaign = heavyIDs;
							campaignData.SuperheavyCampaign = superheavyIDs;

							this.BalanceDataProvider.CampaignData = campaignData;


							Feedback.Log(LOG_TAG, "Fetching balance data complete!");
							isComplete = true;
							// The checksum map, updated by each versioned read above, is written
							// back only here. A handler run that stops earlier leaves the
							// previously stored checksums in place.
							PlayerPrefs.SetString("Checksums", JsonUtils.ToJson<Dictionary<string, string>>(localChecksums));
						},
						errorResponse => {
							// Setting kick_off_request makes the next loop pass build and send a
							// new request.
							Feedback.Log(LOG_TAG, "Failed to fetch balance data from GameSparks! - " + errorResponse.Errors.JSON + " Trying again...");
							kick_off_request = true;
							isComplete = false;
						});
				}
				yield return null;
			}
		}

		/// <summary>
		/// Returns default(T) when GetVersionedJson yields null; otherwise it deserializes
		/// whichever JSON was chosen.
		/// </summary>
		private T SafeGetGSDataFieldVersioned<T>(GSData pScriptdata, string name, Dictionary<string, string> localChecksums, Dictionary<string, string> newChecksums) {
			string json = this.GetVersionedJson(name, localChecksums, newChecksums, pScriptdata);

			if (json == null) {
				return default(T);
			}

			return JsonUtils.ToObject<T>(json);
		}

		/// <summary>
		/// Chooses the JSON for one section. If the server listed a checksum for name, the response
		/// JSON is cached in PlayerPrefs under name and its checksum is copied into localChecksums.
		/// Otherwise the cached JSON is used. Example: with newChecksums {CarUpgrades: x},
		/// CarUpgrades comes from the response and localChecksums["CarUpgrades"] becomes x, while
		/// CarBaseValues is read from PlayerPrefs.
		/// </summary>
		private string GetVersionedJson(string name, Dictionary<string, string> localChecksums, Dictionary<string, string> newChecksums, GSData scriptData) {
			// replace the checksums
			if (newChecksums.ContainsKey(name)) {
				string json = scriptData.GetGSData(name).JSON;

				// Save JSON
				PlayerPrefs.SetString(name, json);

				// Save checksum
				localChecksums[name] = newChecksums[name];

				return json;
			}

			string json1 = PlayerPrefs.GetString(name);
			// PlayerPrefs.GetString yields an empty string for a key never stored, which triggers
			// the fallback to the response.
			if (json1 == string.Empty) {
				json1 = scriptData.GetGSData(name).JSON;
			}

			return json1;
		}

		#region Authentication

		public IEnumerator Co_AuthenticateFacebook(Action<AuthenticationResponse> successCb, Action<AuthenticationResponse> errorCb) {
			bool complete = true;
			Feedback.Info(LOG_TAG, "Authenticating with Facebook");
			while (!complete)
				yield return null;
		}

		/// <summary>
		/// Only publishes a navigation request to the Hideout overview state through the messenger
		/// hub.
		/// </summary>
		private void UpdateToNewFacebookAccount(RequestAccountDetailsMsg.Success obj) {
			GotoGSMState<Crashers.GameStates.Menu.HideoutStateId> gotoHideout = new GotoGSMState<Crashers.GameStates.Menu.HideoutStateId>(this, Crashers.GameStates.Menu.HideoutStateId.Overview, true, false);
			MessengerHub.Publish(gotoHideout);
		}


		#endregion
	}
}
