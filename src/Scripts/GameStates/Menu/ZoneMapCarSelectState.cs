/*
 * Car-select sub-state of the zone map's nested state machine. Load loads the single
 * "UI_ZoneMap_CarSelect" asset under its own loader id, and Exit unloads everything registered
 * under that id. The other lifecycle calls either do nothing or return completed tasks.
 */
using Crashers;
using Crashers.GameStates;
using Foundation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Menu
{
	public class ZoneMapCarSelectState : IGameState<ZonemapStateId>
	{
		private const string LOADER_ID = "State://Menu/ZoneMap/CarSelect";

		private IAssetProvider AssetProvider;

		public ZoneMapCarSelectState(IAssetProvider assetProvider)
		{
			AssetProvider = assetProvider;
		}

		public ZonemapStateId Id
		{
			get
			{
				return ZonemapStateId.CarSelect;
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
			// The list is rebuilt on each load, so each Load call asks for the same single asset.
			List<string> assetList = new List<string> {
				"UI_ZoneMap_CarSelect"
			};
			yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID).WaitInCoroutine();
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
			// Frees what Co_Load loaded under LOADER_ID, so a later Load starts from nothing.
			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}

		public void EnterComplete()
		{
		}
	}
}
