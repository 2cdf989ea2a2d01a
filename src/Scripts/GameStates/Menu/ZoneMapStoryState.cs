/*
 * Story sub-state that plays a stored story sequence on the zone map. When UserAccount holds a
 * sequence, Load instantiates the story overlay and Enter plays the sequence through it. Otherwise
 * the finish is deferred to EnterComplete. The finish step always unblocks the zone map, clears
 * the stored sequence and publishes ZoneMapStoryFinishedMessage with the sub-state that was active
 * before. While the story runs, ZoneMap.IsBlockedByTutorial is true. Exit releases the overlay and
 * unloads its asset group.
 */
using Foundation;
using Happy.Coroutines;
using Happy.Messages;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Menu
{
	public class ZoneMapStoryState : IGameState<ZonemapStateId>
	{
		private const string LOADER_ID = "State://Menu/ZoneMap/Story";

		/// <summary>
		/// Set by Enter when there is nothing to play; read by EnterComplete and reset by Leave.
		/// </summary>
		private bool FinishOnEnterComplete;
		private IAssetProvider AssetProvider;
		private UserAccount UserAccount;
		private StoryOverlay StoryOverlay;
		private IHappyMessengerHub MessageHub;
		private ZonemapStateId PreviousStateId;
		private IPopupSystem PopupSystem;
		private ZoneMap ZoneMap;
		private IUnlockSystem<UnlockId> UnlockSystem;


		public ZoneMapStoryState(IAssetProvider assetProvider, UserAccount userAccount, IHappyMessengerHub messageHub, IPopupSystem popupSystem, ZoneMap zone, IUnlockSystem<UnlockId> unlockSystem)
		{
			AssetProvider = assetProvider;
			UserAccount = userAccount;
			MessageHub = messageHub;
			PopupSystem = popupSystem;
			ZoneMap = zone;
			UnlockSystem = unlockSystem;
		}

		public ZonemapStateId Id
		{
			get
			{
				return ZonemapStateId.Story;
			}
		}

		public string LoaderId
		{
			get
			{
				return LOADER_ID;
			}
		}

		public string ForcedScreenOrderId
		{
			get;
			private set;
		}

		public Foundation.Task Load()
		{
			return Foundation.Task.StartCoroutineAsTask(Co_Load(), string.Empty);
		}

		IEnumerator Co_Load()
		{
			if (StorySequenceExists())
			{
				yield return AssetProvider.LoadAssetAsync("UI_StoryOverlay", LoaderId).WaitInCoroutine();
				// Waits until the asset is registered, because Instantiate below looks it up by
				// id.
				yield return AssetProvider.AssetLoader.WaitForRegister("UI_StoryOverlay");

				GameObject overlayGo = AssetProvider.Instantiate("UI_StoryOverlay", GetType());
				StoryOverlay storyOverlay = overlayGo.GetComponent<StoryOverlay>();
				// Set only when a sequence existed at Load time; Exit checks it for null before
				// releasing.
				StoryOverlay = storyOverlay;
			}
			yield return null;
		}

		public Foundation.Task Enter(ZonemapStateId oldStateId)
		{
			// Kept so the finish message can report the sub-state that came before.
			PreviousStateId = oldStateId;
			// Stays true until FinishSequence runs, with or without a story.
			ZoneMap.IsBlockedByTutorial = true;
			if (StorySequenceExists())
			{
				StartRaceWithSequence();
			}
			else
			{
				// Finishing waits for EnterComplete, so the finish message is not published during
				// Enter.
				FinishOnEnterComplete = true;
			}

			return Foundation.Task.EmptyTask;
		}

		public void EnterComplete()
		{
			if (FinishOnEnterComplete)
			{
				FinishSequence();
			}
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public Foundation.Task Leave()
		{
			FinishOnEnterComplete = false;
			return Foundation.Task.EmptyTask;
		}

		public void Exit()
		{
			if (StoryOverlay != null)
			{
				AssetProvider.Release(StoryOverlay.gameObject, GetType());
			}

			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}

		private void FinishSequence()
		{
			ZoneMap.IsBlockedByTutorial = false;
			// Cleared so that the next entry finds no sequence and finishes at once.
			UserAccount.StoredZoneMapStorySequence = null;
			FinishStoryState();
		}

		private void FinishStoryState()
		{
			MessageHub.Publish<ZoneMapStoryFinishedMessage>(new ZoneMapStoryFinishedMessage(this, PreviousStateId));
		}

		private void StartRaceWithSequence()
		{
			Foundation.Task overlayTask = ShowStorySequence();
			// FinishSequence runs from the continuation once the overlay task ends.
			overlayTask.ContinueWith(t =>
			{
				FinishSequence();
			});
		}

		private Foundation.Task ShowStorySequence()
		{
			// Checking Count first keeps the [0] lookups within range.
			if (UserAccount.StoredZoneMapStorySequence.Count > 0)
			{
				// The banter funnel event is logged only while Boss10LightEncountered is locked;
				// unlocking it here stops the event from repeating.
				if (UnlockSystem.IsLocked(UnlockId.Boss10LightEncountered) && "LightWeight_MiniBoss1_Banter".Equals(UserAccount.StoredZoneMapStorySequence[0].LocalizedTextId))
				{
					UserAccount.LogFunnelEvent("nuf", "SC_intro.png");
					UserAccount.SetPersistentUnlock(UnlockId.Boss10LightEncountered, UnlockState.UnlockedNew);	
				}
				else if ("LightWeight_MiniBoss1_Won".Equals(UserAccount.StoredZoneMapStorySequence[0].LocalizedTextId))
				{
					UserAccount.LogFunnelEvent("nuf", "SC_defeat.png");
				}
			}
			Foundation.Task overlayTask = StoryOverlay.ShowStorySequence(UserAccount.StoredZoneMapStorySequence);
			return overlayTask;
		}

		private bool StorySequenceExists()
		{
			return UserAccount.StoredZoneMapStorySequence != null;
		}
	}
}
