/*
 * Reports a finished crash race to the GameSparks "Crash" event and applies the server's reply to
 * the player's UserAccount. PrepareRequest copies race statistics from the CrashMsg, plus race
 * context from UserAccount, into event attributes. HandleSuccessResponse then runs a fixed series
 * of Update steps that overwrite cars, XP, currency, materials, race results, zone progress and
 * loss messaging. After that it loads power items and health, fires the account change triggers
 * and publishes CrashMsg.Success with the stored race result. An error either ends the session or
 * publishes CrashMsg.Failure. Most reply keys are read without presence checks, so a missing one
 * throws partway through.
 */
using Happy.Messages;
using System;
using System.Collections.Generic;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Core;
using Zenject;
using Happy;
using GameSparks.Api.Responses;
using UnityEngine;
using Happy.Feedback_;

namespace Crashers
{
	public class CrashCommand : GameSparksEventCommand<CrashMsg>
	{
		private const string LOG_TAG = "CrashCommand";

		// remote command event
		private const string EventCode = "Crash";

		[Inject]
		private NotificationUtils NotificationUtils;

		[Inject]
		private GameSparksUtil GameSparksUtil;

		// commands
		private IHappyMessengerHub MessageHub;
		
		// models
		private UserAccount UserAccount;
		private IBalanceDataProvider BalanceDataProvider;
		
		// services
		private Crashers.Telemetry.INudge Nudge;
		private IUnlockSystem<UnlockId> UnlockSystem;

		/// <summary>
		/// The five services arrive through the constructor, while NotificationUtils and
		/// GameSparksUtil are filled by Zenject field injection after construction, so
		/// GameSparksUtil can't be used inside the constructor.
		/// </summary>
		public CrashCommand( IHappyMessengerHub messageHub, UserAccount userAccount, IBalanceDataProvider balanceData, Crashers.Telemetry.INudge nudge, IUnlockSystem<UnlockId> unlockSystem ) : base(LOG_TAG, EventCode)
		{
			this.MessageHub = messageHub;
			this.UserAccount = userAccount;
			this.BalanceDataProvider = balanceData;
			this.Nudge = nudge;

			this.UnlockSystem = unlockSystem;
		}

		/// <summary>
		/// Stays true until UnlockId.ThirdCrash is unlocked; while it is true, UpdateCar stores the
		/// car but skips all Nudge tracking.
		/// </summary>
		private Boolean IsTutorialRace
		{
			get
			{
				// On the first and second crash, a special flow happens
				return !this.UnlockSystem.IsUnlocked(UnlockId.ThirdCrash);
			}
		}

		protected override void PrepareRequest( LogEventRequest request, CrashMsg msg )
		{
			// Force data refresh after a crash (it's needed for Missions being properly refreshed after)
			Crashers.GameStates.Menu.ZoneMapState.LastFetch = DateTime.MinValue;
			Crashers.GameStates.Menu.ArenaLoadingState.LastMultiplayerData = null;

			// Marks the GameSparks request as durable, so the SDK keeps it for resending instead
			// of dropping it when no connection is available.
			request.SetDurable(true);

			// The long casts drop any fractional part of the impact forces, e.g. 1234.7 is sent as
			// 1234.
			request.SetEventAttribute("PlayerImpactForce", (long)msg.PlayerImpactForce);
			request.SetEventAttribute("EnemyImpactForce", (long)msg.EnemyImpactForce);

			request.SetEventAttribute("LaunchTiming", msg.LaunchTiming.ToString());
			// The message's GearShiftTimings go out under the attribute name ActionMomentTimings,
			// and each element is sent as its ToString text.
			request.SetEventAttribute("ActionMomentTimings", msg.GearShiftTimings.ConvertAll(t => t.ToString()));
			request.SetEventAttribute("PedTimings", msg.PedTimings.ConvertAll(t => t.ToString()));
			request.SetEventAttribute("ExtraPeds", msg.ExtraPeds);
			request.SetEventAttribute("SessionId", UserAccount.SessionId);
			request.SetEventAttribute("PUPAmount", msg.PUPAmount );
			request.SetEventAttribute("CarCount", msg.CarCount );
			request.SetEventAttribute("UnlockCount", msg.UnlockCount );
			// SelectedRaceData.Opponent must be set before a crash is reported, because its CarId
			// is read without a null check.
			request.SetEventAttribute("CarIdOverride", UserAccount.SelectedRaceData.Opponent.CarId);
			// Sent as an integer flag: 1 for a restarted race, 0 otherwise.
			request.SetEventAttribute("IsRaceRestart", UserAccount.IsRaceRestart ? 1 : 0);
			request.SetEventAttribute("OpponentMaxIF", (long)UserAccount.CurrentRaceOpponentMaximumIF);
			request.SetEventAttribute("SwervesAmount", msg.SwervesAmount);
			request.SetEventAttribute("AmountOfTouches", msg.AmountOfTouches );
			
			// Mission
			if (UserAccount.LastSelectedLocation != null)
			{
				request.SetEventAttribute("District", UserAccount.LastSelectedLocation.RaceTitleId);
			}
			else
			{
				// With no selected location the server still receives a District value, in the
				// form of this fixed placeholder string.
				request.SetEventAttribute("District", "district_unspecified");
			}
			
			request.SetEventAttribute("Difficulty", UserAccount.CurrentRaceOpponentDifficulty.ToString());
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			// Only a "locaId" error equal to "SESSION EXPIRED" ends the session, and then no
			// Failure is published, so listeners waiting on this command get no message. Any other
			// error, including one without a locaId, publishes Failure with the command's Message.
			if ( response.Errors.GetString("locaId") == "SESSION EXPIRED" )
				SessionEnder.EndSession();
			else
				MessageHub.Publish<CrashMsg.Failure>( new CrashMsg.Failure(this, Message) );
		}

		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			// The order matters. UpdateCar writes one entry into OwnedCars, then UpdateResults may
			// replace the whole OwnedCars dictionary and sets Currency a second time, so its
			// values win. UpdateResults also sets LastRaceResult, which the Success message reads
			// at the end. If UpdateCar throws on an unknown location, none of the later steps run
			// and no Success is published.
			UpdateCar(response);
			UpdateXP(response);
			UpdateCurrency(response);
			UpdateMaterials(response);
			UpdateResults(response);
			UpdateZoneProgress(response);
			UpdateLossMessagingState(response);

			var powerItemDatas = response.ScriptData.GetGSDataList("PowerItems");

			// EquippedPowerups is replaced on every success, while BossOffer is replaced only when
			// its key exists, so an earlier offer survives a reply without one.
			UserAccount.EquippedPowerups = GameSparksUtil.SafeGetGSDataField<Dictionary<string,string>>( response.ScriptData, "EquippedPowerups" );

			if ( response.ScriptData.ContainsKey( "BossOffer" ) )
			{
				UserAccount.BossOffer = GameSparksUtil.SafeGetGSDataField<Crashers.BossOfferData>( response.ScriptData, "BossOffer" );
			}

			// Each power item's JSON is turned into a PowerItem, and the complete list is handed
			// to SetupPowerUpsAndSponsors.
			var powerItems = new List<PowerItem>();
			foreach ( var powerItem in powerItemDatas )
			{
				var json = powerItem.JSON;
				powerItems.Add( json.ToObject<PowerItem>() );
			}
			UserAccount.SetupPowerUpsAndSponsors(powerItems);

			// The current health is captured before UpdatePlayerHealthData overwrites the health
			// data; swapping these two lines would record the post-race value as the pre-race one.
			UserAccount.CurrentHealthBeforeRace = UserAccount.PlayerHealth.UpdatedCurrentHealth;
			UserAccount.UpdatePlayerHealthData(GetHealthDataFromResponse(response));
			
			// The triggers fire after every account field above has been written, so their
			// listeners read the updated values.
			UserAccount.TriggerChangeMessage();
			UserAccount.TriggerCurrentCarUpdate();

			var successMessage = new CrashMsg.Success( this );
			successMessage.Rewards = UserAccount.LastRaceResult;

			MessageHub.Publish<CrashMsg.Success>( successMessage );
		}

		private void UpdateZoneProgress(LogEventResponse response)
		{
			// The reply's ZoneInfo is stored under the reply's ZoneId in Zones, and the unlocked
			// cars are then recomputed from that same ZoneInfo.
			var zoneInfoData = response.ScriptData.GetGSData("ZoneInfo").JSON;
			var zoneInfo = JsonUtils.ToObject<ZoneInfo>(zoneInfoData);
			var zoneId = response.ScriptData.GetString("ZoneId");

			UserAccount.Zones[zoneId] = zoneInfo;
			UserAccount.UnlockedCars.UpdateUnlockedCars( zoneInfo );
		}

		private void UpdateCar( LogEventResponse response )
		{
			// The returned OwnCar is written into OwnedCars under its CarId before the tutorial
			// check, so it is stored even during tutorial races.
			var ownCarData = response.ScriptData.GetGSData("OwnCar").JSON;
			var ownCar = JsonUtils.ToObject<CarConfigValues>(ownCarData);
			UserAccount.OwnedCars[ownCar.CarId] = ownCar;

			if ( IsTutorialRace )
			{
				// no tracking here
				return;
			}

			String locationId = UserAccount.LastSelectedLocation.Id;

			// A missing PlayerIsWinner in BaseData counts as a loss.
			Boolean isWinner = response.BaseData.GetBoolean("PlayerIsWinner") ?? false;
			// Substring checks run in this order, so an id that contains both MainLocation and
			// GrindLocation is tracked as MainLocation. For each pair, a win sends the first value
			// and a loss the second, e.g. a GrindLocation win sends 3 and a loss sends 4.
			if ( locationId.Contains("MainLocation") )
			{
				var param = (Crashers.Telemetry.CustomParamters)(isWinner ? 0 : 1);
				this.Nudge.TrackEvent( param );
			}
			else if ( locationId.Contains("GrindLocation") )
			{
				var param = (Crashers.Telemetry.CustomParamters)(isWinner ? 3 : 4);
				this.Nudge.TrackEvent( param );
			}
			else if ( locationId.Contains("SpecialLocation") || locationId.Contains("SpecificLocation") )
			{
				var param = (Crashers.Telemetry.CustomParamters)(isWinner ? 9 : 10);
				this.Nudge.TrackEvent( param );
			}
			else if ( locationId == "MultiplayerLocation" )
			{
				// Multiplayer matches only the exact id, and it only logs a warning with no
				// tracking.
				Feedback.Warning( LOG_TAG, "Multiplayer not handled in Nudge." );
			}
			else
			{
				// Any other id throws out of HandleSuccessResponse, so XP, currency and every
				// later update are skipped for this reply.
				throw new Exception("Unknown location ID: "+locationId);
			}
		}

		private void UpdateXP( LogEventResponse response )
		{
			// Every value here is read with .Value, so each key must be present; a missing one
			// throws InvalidOperationException.
			var experience = response.ScriptData.GetInt("PlayerExperience").Value;
			var experienceToNextLevel= response.ScriptData.GetInt("PlayerExperienceToNextLevel").Value;
			var levelCanClaim = response.ScriptData.GetBoolean("LevelCanClaim").Value;
			var level = response.ScriptData.GetInt("PlayerLevel").Value;
			var levelCurrency = response.ScriptData.GetGSData("UnclaimedCurrency").JSON.ToObject<Currency>();

			UserAccount.ExperienceData.Experience = experience;
			UserAccount.ExperienceData.ExperienceToNextLevel = experienceToNextLevel;
			UserAccount.ExperienceData.LevelCanClaim = levelCanClaim;
			UserAccount.ExperienceData.UnclaimedCurrency = levelCurrency;
			UserAccount.ExperienceData.Level = level;
		}

		private void UpdateCurrency( LogEventResponse response )
		{
			var currencyData = response.ScriptData.GetGSData("Currency").JSON;
			// Currency is replaced as a whole here, and UpdateResults replaces it again from the
			// same "Currency" key.
			var currency = JsonUtils.ToObject<Currency>(currencyData);
			UserAccount.Currency = currency;
		}

		private void UpdateMaterials( LogEventResponse response )
		{
			// convert the dictionary into the material data until that is new data is synced
			var materialsData = response.ScriptData.GetGSData("Materials").JSON;
			var newRawMaterials = JsonUtils.ToObject<Dictionary<String, Int32>>(materialsData);

			// Materials are replaced as a whole, not merged with the current values.
			UserAccount.Materials = UserAccount.ConvertRawMaterialsToMaterialData(newRawMaterials);
		}
		
		private void UpdateResults( LogEventResponse response )
		{
			// Each bonus key must be present, because ParseReward reads its JSON without a null
			// check; the key strings are used exactly as the server sends them.
			var rewards = new RaceResultData();
			rewards.VictoryBonus = ParseReward(response, "Rewards");
			rewards.LaunchBonus = ParseReward(response, "LaunchBonus");
			rewards.GearShiftBonus = ParseReward(response, "GearShiftBonus");
			rewards.PedBonus = ParseReward(response, "PedBonus");
			rewards.SponsorBonus = ParseReward(response, "SponsorBonus");
			rewards.PerfectRunBonus = ParseReward(response, "PefectRunBonus");
			rewards.ZoneBonus = ParseReward(response, "ZoneBonus");

		    var ownershipGain = response.ScriptData.GetFloat("ZoneOwnershipGain");
            // A missing ZoneOwnershipGain becomes 0 instead of throwing.
            rewards.ZoneOwnershipGain = (ownershipGain == null) ? 0 : ownershipGain.Value;

			// The impact forces come from the command's Message, not from the response.
			rewards.PlayerImpactForce = Message.PlayerImpactForce;
			rewards.EnemyImpactForce = Message.EnemyImpactForce;
			// Now also can be returned from the script side (the ZoneId actual if the player owns one)
			// they still should specify it if it's not the actual owned one (being available)
			rewards.ZoneId = response.ScriptData.GetString("ZoneId");
			rewards.RaceId = response.ScriptData.GetString("RaceId");
			rewards.BossRewardData = ParseBossRewardData(response);

			var newCurrency = GetCurrencyFromResponse(response);
			var unlockIds = GetUnlocksFromResponse(response);
			var selectedCars = GetSelectedCarsFromResponse(response);
			var ownCars = GetOwnedCarsFromResponse(response);
			
			// OwnedCars and unlocks are replaced only when the reply includes them, and null means
			// keep the current ones. Currency and SelectedCars are always overwritten, so the
			// reply must carry both.
			if (ownCars != null)
			{
				UserAccount.OwnedCars = ownCars;
			}
			
			UserAccount.Currency = newCurrency;

			if ( unlockIds != null )
			{
				UserAccount.SetUnlocks(unlockIds);
			}

			UserAccount.SelectedCars = selectedCars;

			// HandleSuccessResponse later attaches this stored result to the Success message.
			UserAccount.LastRaceResult = rewards;

			// Save off the story if it exists for this race - this will be run by the zone map state
			if( UserAccount.StorySequenceExistsForCurrentRace() )
			{
				// Any value other than true in PlayerIsWinner selects the OnLose sequence of the
				// story for the selected race's SequenceId.
				if( rewards.PlayerIsWinner == true )
				{
					UserAccount.StoredZoneMapStorySequence = BalanceDataProvider.StoryData[UserAccount.SelectedRaceData.SequenceId].OnWin;
				}
				else
				{
					UserAccount.StoredZoneMapStorySequence = BalanceDataProvider.StoryData[UserAccount.SelectedRaceData.SequenceId].OnLose;
				}
			}
		}

		/// <summary>
		/// When the reply has no PlayerHealthData, this falls back to the account's current
		/// PlayerHealthData, so the health update then receives the existing value.
		/// </summary>
		private PlayerHealthData GetHealthDataFromResponse( LogEventResponse response )
		{
			var healthData = response.ScriptData.GetGSData("PlayerHealthData");
			if( healthData == null )
			{
				return UserAccount.PlayerHealthData;
			}
			
			var healthJson = healthData.JSON;

			var healthInfo = healthJson.ToObject<PlayerHealthData>();

			return healthInfo;
		}

		/// <summary>
		/// Returns null when OwnedCars is absent, and UpdateResults treats null as keep the current
		/// cars.
		/// </summary>
		private Dictionary<string, CarConfigValues> GetOwnedCarsFromResponse( LogEventResponse response )
		{
			var ownedCarsData = response.ScriptData.GetObject("OwnedCars");
			if (ownedCarsData == null)
			{
				return null;
			}
			
			var ownedCarsJson = ownedCarsData.JSON;
			
			return ownedCarsJson.ToObject<Dictionary<string, CarConfigValues>>();
		}
		
		/// <summary>
		/// This has no presence check, so a reply without SelectedCars throws on .JSON; the keys
		/// are deserialised into WeightClass values.
		/// </summary>
		private Dictionary< WeightClass, string > GetSelectedCarsFromResponse( LogEventResponse response )
		{
			var selectedCarsData = response.ScriptData.GetObject("SelectedCars");				
			var selectedCarsJson = selectedCarsData.JSON;
			
			return selectedCarsJson.ToObject<Dictionary<WeightClass, string>>();
		}

		private CarConfigValues GetCarFromResponse( LogEventResponse response )
		{
			var carData = response.ScriptData.GetObject("OwnCar");
			
			var carJson = carData.JSON;
			
			return carJson.ToObject< CarConfigValues >();
		}

		private Currency GetCurrencyFromResponse( LogEventResponse response )
		{
			var currencyData = response.ScriptData.GetObject("Currency");

			var currencyJson = currencyData.JSON;
			
			return currencyJson.ToObject<Currency>(); 
		}
		
		/// <summary>
		/// Each string must exactly match an UnlockId name, e.g. "ThirdCrash" becomes
		/// UnlockId.ThirdCrash; an unknown name makes Enum.Parse throw ArgumentException.
		/// </summary>
		private List< UnlockId > GetUnlocksFromResponse( LogEventResponse response )
		{
			// if there's no unlock key, just return without changing the current unlocks
			var unlocks = response.ScriptData.GetStringList("Unlocks");
			if ( unlocks == null )
				return null;
			
			// create unlock ids from the returned strings
			return unlocks.ConvertAll( s => (UnlockId)Enum.Parse( typeof( UnlockId ), s )); 
		}

		// Look in the response for the provided reward ID and convert its materials into the expected format
		private RewardData ParseReward( LogEventResponse response, string rewardId )
		{
			// The reward key must exist. ToObject fills the raw Materials, and RewardMaterials is
			// then derived from them through UserAccount.
			var rewardData = response.ScriptData.GetGSData( rewardId ).JSON;
			var reward = rewardData.ToObject<RewardData>();

			// Convert all the materials data into materials format
			reward.RewardMaterials = UserAccount.ConvertRawMaterialsToMaterialData( reward.Materials );

			return reward;
		}

		/// <summary>
		/// Returns null when the reply has no BossReward key, leaving BossRewardData null for races
		/// without a boss reward.
		/// </summary>
		private BossRewardData ParseBossRewardData( LogEventResponse response )
		{
			if( response.ScriptData.ContainsKey( "BossReward" ) )
			{
				return response.ScriptData.GetObject( "BossReward" ).JSON.ToObject<BossRewardData>();
			}

			return null;
		}

		private void UpdateLossMessagingState( LogEventResponse response )
		{
			// With no LossRecord the state becomes None. A record whose four flags are all false
			// only logs an error and leaves LossMessagingState at its previous value.
			GSData lossRecord = response.ScriptData.GetGSData( "LossRecord" );

			if( lossRecord != null )
			{
				var wasLaunchNonPerfect = lossRecord.GetBoolean( "WasLaunchNonPerfect" );
				var wasGearShiftMissed = lossRecord.GetBoolean( "WasGearShiftMissed" );
				var wasRaceImpossible = lossRecord.GetBoolean( "WasRaceImpossible" );
				var wasRaceImpossibleWithCurrentUpgrades = lossRecord.GetBoolean( "WasRaceImpossibleWithCurrentUpgrades" );

				// A missing flag counts as false. The mapping is: only launch gives MissedLaunch;
				// only gear shift gives MissedGearShifts; no launch or gear-shift fault with the
				// upgrades flag set gives ImpossibleWithoutUpgrading, whatever the plain
				// impossible flag is; only plain impossible gives Impossible. Any other mix, e.g.
				// launch and gear shift both true, gives Multiple.
				var isLaunchNonPerfect = wasLaunchNonPerfect.HasValue && wasLaunchNonPerfect.Value;
				var isGearShiftMissed = wasGearShiftMissed.HasValue && wasGearShiftMissed.Value;
				var isRaceImpossible = wasRaceImpossible.HasValue && wasRaceImpossible.Value;
				var isRaceImpossibleWithCurrentUpgrades = wasRaceImpossibleWithCurrentUpgrades.HasValue && wasRaceImpossibleWithCurrentUpgrades.Value;

				if( (!isLaunchNonPerfect && !isGearShiftMissed && !isRaceImpossible && !isRaceImpossibleWithCurrentUpgrades ) )
				{
					// a loss record was returned but nothing was actually wrong - bugtime
					Debug.LogError( "A loss record was returned but nothing was done wrong - faulty loss record!" );
				}
				else if( isLaunchNonPerfect == true && isGearShiftMissed == false && isRaceImpossible == false && isRaceImpossibleWithCurrentUpgrades == false )
				{
					UserAccount.LossMessagingState = LossMessagingState.MissedLaunch;
				}
				else if( isLaunchNonPerfect == false && (isGearShiftMissed == true || (isRaceImpossible == false && isRaceImpossibleWithCurrentUpgrades == false)) && isRaceImpossible == false && isRaceImpossibleWithCurrentUpgrades == false )
				{
					// Once the all-false case is excluded above, this condition holds only when
					// the gear-shift flag alone is true, because the nested OR reduces to true
					// whenever both impossible flags are false.
					UserAccount.LossMessagingState = LossMessagingState.MissedGearShifts;
				}
				else if( isLaunchNonPerfect == false && isGearShiftMissed == false && isRaceImpossibleWithCurrentUpgrades == true )
				{
					UserAccount.LossMessagingState = LossMessagingState.ImpossibleWithoutUpgrading;
				}
				else if( isLaunchNonPerfect == false && isGearShiftMissed == false && isRaceImpossible == true && isRaceImpossibleWithCurrentUpgrades == false )
				{
					UserAccount.LossMessagingState = LossMessagingState.Impossible;
				}
				else
				{
					UserAccount.LossMessagingState = LossMessagingState.Multiple;
				}
			}
			else
			{
				UserAccount.LossMessagingState = LossMessagingState.None;
			}
		}

		public static void _ForceAoT() 
		{ 
			CommandDispatcher commandDispatcher = null;
			commandDispatcher.RegisterCommand< CrashMsg >();
			CommandFactory factory = null;
			factory.Create<CrashMsg>();
		}

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			// Registers this command with the dispatcher under the CrashMsg message type.
			dispatcher.RegisterCommand< CrashMsg >();
		}
	}
}
