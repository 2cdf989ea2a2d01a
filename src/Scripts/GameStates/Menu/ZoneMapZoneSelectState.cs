/*
 * Zone-select sub-state of the zone map. It loads "UI_ZoneMap_ZoneSelect" under its loader id and
 * publishes ZoneMapZoneSelectEnteredMessage from EnterComplete. Exit unloads the asset group. On
 * machines with two or fewer processors, the asset load is given a nonzero sleep value.
 */
using Crashers.GameStates;
using Foundation;
using Happy.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Menu
{
	public class ZoneMapZoneSelectState : IGameState<ZonemapStateId>
	{
		private const string LOADER_ID = "State://Menu/ZoneMap/ZoneSelect";

		private IAssetProvider AssetProvider;
		private IHappyMessengerHub MessengerHub;
			


		public ZoneMapZoneSelectState(IAssetProvider assetProvider, IHappyMessengerHub messengerHub, UserAccount userAccount, IPopupSystem popupSystem)
		{
			AssetProvider = assetProvider;
			MessengerHub = messengerHub;
		}

		public ZonemapStateId Id
		{
			get
			{
				return ZonemapStateId.ZoneSelect;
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
			List<string> assetList = new List<string>
			{
				"UI_ZoneMap_ZoneSelect"
			};
			// This is to stop the game from locking up during the state transisiton
			int MainThreadSleepTime = 0;
			// Example: with 2 processors, 20 is passed to LoadAssetsAsync; with 4, 0 is passed.
			if (SystemInfo.processorCount <= 2) {
				MainThreadSleepTime = 20;
			}
			yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID, MainThreadSleepTime).WaitInCoroutine();
		}

		public Foundation.Task Enter(ZonemapStateId oldStateId)
		{
			return Foundation.Task.EmptyTask;
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}


		public Foundation.Task Leave()
		{
			return Foundation.Task.EmptyTask;
		}

		public void Exit()
		{
			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}

		public void EnterComplete()
		{
			// Published after entry completes, carrying this state's loader id.
			ZoneMapZoneSelectEnteredMessage msg = new ZoneMapZoneSelectEnteredMessage(this, LoaderId);
			MessengerHub.Publish<ZoneMapZoneSelectEnteredMessage>(msg);
		}
	}
}
