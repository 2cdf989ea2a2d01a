/*
 * Outer menu state that owns the nested zone-map state machine. Load builds a ZoneMap from the
 * user account and binds it in the DI container so nested states can receive it. It then applies
 * any preselected zone or race location and loads "UI_ZoneMap". Enter first refreshes zone data
 * through GameSparksUtil, at most once per ten minutes and with one retry, falling back to the
 * hideout overview if both tries fail. It then refreshes or replays daily quests, moves the nested
 * machine to ZoneSelect or Story, and publishes ZoneMapOverviewEnteredMessage. Static fields carry
 * preselections and fetch bookkeeping across instances of this state.
 */
using Foundation;
using Happy.Coroutines;
using Happy.Feedback_;
using Happy.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Menu
{
	public class ZoneMapState : GameStateWithNestedGSM<MenuStateId, ZonemapStateId>
	{
		private const string LOADER_ID = "State://Menu/ZoneMap";

		private IAssetProvider AssetProvider;
		private DiContainer Container;
		private UserAccount UserAccount;
		private GameSparksUtil GameSparksUtil;

		private ZoneMap ZoneMap;
		private IBalanceDataProvider BalanceDataProvider;
		private IHappyMessengerHub MessageHub;
		private IUnlockSystem<UnlockId> UnlockSystem;

		private bool isActiveState;
		/// <summary>
		/// Static so other code can set it before this state loads; Co_Enter clears it after
		/// reading it.
		/// </summary>
		public static LocationData PreSelectedRaceLocation;
		public static string PreSelectedZoneId;
		/// <summary>
		/// Server command count, minus the excluded message types, recorded at the last daily-quest
		/// request.
		/// </summary>
		public static int LastDailyQuestCommandCount;
		/// <summary>
		/// Last successful daily-quest response, replayed when no relevant commands have run since;
		/// set to null when a request fails.
		/// </summary>
		private static GetDailyQuestsMsg.Success OldDailyQuestsResponse;
		/// <summary>
		/// Defaults to DateTime.MinValue, so the first zone fetch is never skipped.
		/// </summary>
		public static DateTime LastFetch;
		/// <summary>
		/// Set by the failure callback and read by Co_Enter to decide whether to retry.
		/// </summary>
		private bool Error;


		public ZoneMapState(IGameStateMachine<ZonemapStateId> zonemapGSM, IAssetProvider assetProvider, UserAccount userAccount, 
			GameSparksUtil gameSparksUtil, DiContainer container, IBalanceDataProvider balanceDataProvider, IHappyMessengerHub messageHub,
			IUnlockSystem<UnlockId> unlockSystem) : base(MenuStateId.ZoneMap, LOADER_ID, zonemapGSM)
		{
			AssetProvider = assetProvider;
			UserAccount = userAccount;
			Container = container;
			BalanceDataProvider = balanceDataProvider;
			GameSparksUtil = gameSparksUtil;
			MessageHub = messageHub;
			UnlockSystem = unlockSystem;
		}

		public override Foundation.Task Load()
		{
			return Foundation.Task.StartCoroutineAsTask(Co_Load(), string.Empty);
		}

		IEnumerator Co_Load()
		{
			List<string> assetList = new List<string> {
				"UI_ZoneMap",
			};

			// A fresh ZoneMap is created on each Load and subscribed to zone changes; Exit undoes
			// both.
			ZoneMap = new ZoneMap(UserAccount, GameSparksUtil, BalanceDataProvider);
			ZoneMap.OnSelectedZoneChanged += UpdateSelectedZone;
			// ZoneMapStoryState's constructor asks for a ZoneMap, so this binding must exist
			// before the factory creates that state.
			Container.Bind<ZoneMap>().ToInstance(ZoneMap);

			// The account's zone is applied first, so the preselections below override it.
			ZoneMap.GetZoneFromAccount();
			if (PreSelectedZoneId != null)
			{
				ZoneMap.SelectZone(PreSelectedZoneId);
			}
			if (PreSelectedRaceLocation != null)
			{
				ZoneMap.SelectedRaceLocation = PreSelectedRaceLocation;
			}

			yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID).WaitInCoroutine();
        }



		/// <summary>
		/// Returns null and skips the request when the last fetch was under ten minutes ago and the
		/// first zone already has LocationData; in that case only each zone's previous ownership is
		/// updated. Example: LastFetch four minutes ago gives diff 4, so the cached data is used.
		/// Math.Abs also treats a LastFetch up to ten minutes in the future as recent.
		/// </summary>
		private Happy.Coroutines.Coroutine GetZoneMapFromGameSparks()
		{
			DateTime currentFetch = DateTime.UtcNow;
			var diff = (currentFetch - LastFetch).TotalMinutes;
			if (Math.Abs(diff) < 10)
			{
				// Zones must not be empty here, because First() throws on an empty sequence.
				if (UserAccount.Zones.First().Value.LocationData != null)
				{
					foreach (var zone in UserAccount.Zones)
					{
						zone.Value.UpdatePreviousZoneOwnership();
					}
					return null;
				}
			}
			// LastFetch is stamped before the request; if the request fails, the failure callback
			// resets it.
			LastFetch = currentFetch;
			// Cleared so that the retry in Co_Enter sees only this request's outcome.
			Error = false;

			return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetZonesDataMsg, GetZonesDataMsg.Success, GetZonesDataMsg.Failure>(
				new GetZonesDataMsg(this), (response) =>
				{
					Feedback.Log("ZoneMapState", "GetZonesDataMsg.Success");
				},
				(response) =>
				{
					Feedback.Log("ZoneMapState", "GetZonesDataMsg.Failure " + isActiveState);
					Error = true;
					// With LastFetch at MinValue, the next diff is huge, so the cache check cannot
					// skip the retry.
					LastFetch = DateTime.MinValue;
				}));
		}

		public override Foundation.Task Enter(MenuStateId oldStateId)
		{
			return Foundation.Task.StartCoroutineAsTask(Co_Enter(), string.Empty);
		}

		IEnumerator Co_Enter()
		{
			isActiveState = true;
			ZonemapStateId targetState;
			// The target is chosen before the preselections are cleared below.
			if (PreSelectedRaceLocation != null)
			{
				targetState = ZonemapStateId.ZoneSelect;
			}
			else
			{
				targetState = ZonemapStateId.Story;
			}
			// Preselections are used once; a later entry without new ones goes to Story.
			PreSelectedZoneId = null;
			PreSelectedRaceLocation = null;
			
			yield return GetZoneMapFromGameSparks();

			// One retry only. If the second try also fails, the hideout overview is requested and
			// the coroutine ends without entering a nested state or publishing the overview
			// message.
			if (Error)
			{
				yield return GetZoneMapFromGameSparks();
				if (Error)
				{
					MessageHub.Publish<GotoGSMState<HideoutStateId>>(new GotoGSMState<HideoutStateId>(this, HideoutStateId.Overview, false, false));
					yield break;
				}
			}

			// These message types are left out, so commands of those types do not count as a
			// reason to refetch daily quests.
			int dailyQuestCommandCount = GameSparksEventCommand<GetDailyQuestsMsg>.CommandCount
				+ GameSparksEventCommand<GetMultiplayerLadderDataMsg>.CommandCount
				+ GameSparksEventCommand<MarkDailyQuestsAsSeenMsg>.CommandCount
				+ GameSparksEventCommand<MarkShopSpecialOfferAsSeenMsg>.CommandCount
				+ GameSparksEventCommand<GetTimedOffersMsg>.CommandCount
				+ GameSparksEventCommand<SelectRaceMsg>.CommandCount;

			// Example: a total of 12 with 5 excluded gives a count of 7; if
			// LastDailyQuestCommandCount is also 7, the cached response is replayed instead of
			// sending a request.
			int count = GameSparksUtil.CommandCount - dailyQuestCommandCount;
			if (count != LastDailyQuestCommandCount)
			{
				yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetDailyQuestsMsg, GetDailyQuestsMsg.Success, GetDailyQuestsMsg.Failure>(new GetDailyQuestsMsg(this),
					(response) =>
					{
						OldDailyQuestsResponse = response;
					}, (response) =>
					{
						OldDailyQuestsResponse = null;
					}));
				// Recorded after the request whether it succeeded or failed; after a failure the
				// cached response is null, so nothing is replayed next time.
				LastDailyQuestCommandCount = count;
			}
			else
			{
				if (OldDailyQuestsResponse != null)
				{
					// Republishes the cached success so listeners receive quests just as after a
					// real fetch.
					MessageHub.Publish<GetDailyQuestsMsg.Success>(OldDailyQuestsResponse);
				}
			}

			// The nested transition is awaited, so the overview message follows it.
			yield return GSM.GoToState(targetState).WaitInCoroutine();

			MessageHub.Publish<ZoneMapOverviewEnteredMessage>(new ZoneMapOverviewEnteredMessage(this, LOADER_ID));
		}

		private void UpdateSelectedZone(ZoneInfo newSelectedZone)
		{
			// Each zone change records the zone id; only unlocked zones also change the weight
			// class.
			UserAccount.CurrentZoneId = newSelectedZone.ZoneId;
			if (newSelectedZone.Unlocked)
			{
				// ZoneId is parsed as a WeightClass member name, so an unlocked zone's id must
				// match a WeightClass name or Enum.Parse throws.
				UserAccount.SetWeightClass((WeightClass)Enum.Parse(typeof(WeightClass), newSelectedZone.ZoneId));
			}
		}

		public override Foundation.Task Leave()
		{
			// Only the failure log reads this flag.
			isActiveState = false;
			return base.Leave();
		}

		void UpdateSelectedCar()
		{
		}

		public override void Exit()
		{
			// Reverses Co_Load: the ZoneMap is unbound and unsubscribed, then its assets are
			// unloaded before the base class exits.
			Container.Unbind<ZoneMap>();
			ZoneMap.OnSelectedZoneChanged -= UpdateSelectedZone;
			ZoneMap = null;
			AssetProvider.UnloadByLoaderId(LOADER_ID);

			base.Exit();
		}

	}
}
