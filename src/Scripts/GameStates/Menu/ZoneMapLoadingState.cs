/*
 * Loading sub-state of the zone map's nested state machine. It loads "UI_ZoneMap_Loading" under
 * its loader id in Load and unloads that group in Exit. Enter and Leave finish at once, and the
 * other calls do nothing.
 */
using Foundation;
using Happy.Coroutines;
using Happy.Feedback_;
using Happy.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Menu
{
	public class ZoneMapLoadingState : IGameState<ZonemapStateId>
	{
		private const string LOADER_ID = "State://Menu/ZoneMap/Loading";

		/// <summary>
		/// Filled by Zenject field injection after construction, not through the constructor.
		/// </summary>
		[Inject]
		private UserAccount UserAccount;
		private IAssetProvider AssetProvider;

		public ZoneMapLoadingState(IAssetProvider assetProvider, GameSparksUtil gameSparksUtil, IHappyMessengerHub messageHub)
		{
			AssetProvider = assetProvider;
		}

		public ZonemapStateId Id
		{
			get
			{
				return ZonemapStateId.Loading;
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
			List<string> assetList = new List<string> {
				"UI_ZoneMap_Loading"
			};
			// Load's task ends when this asset load completes.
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
			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}

		public void EnterComplete()
		{
		}
	}
}
