/*
 * Shop menu state that loads four shop UI assets under one loader id and unloads them again on
 * Exit. The loader id is the link between loading and unloading: whatever Co_Load registers under
 * LOADER_ID is what Exit releases. EnterComplete publishes a ShopStateEnteredMessage carrying that
 * id. Enter and Leave return completed tasks, and Pause and Resume do nothing.
 */
using Foundation;
using Happy.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Menu
{
	public class ShopState : IGameState<MenuStateId>
	{
		/// <summary>
		/// Used both to load and to unload, and exposed through LoaderId, so both sides always name
		/// the same group of assets.
		/// </summary>
		private const string LOADER_ID = "State://Menu/ShopState";

		private IAssetProvider AssetProvider;
		private IHappyMessengerHub MessengerHub;

		/// <summary>
		/// Every name here is loaded together by Co_Load, so an asset added to this list is also
		/// released by Exit.
		/// </summary>
		private readonly List<string> AssetList = new List<string>()
		{
			"UI_Shop",
			"UIShopSinglePage",
			"UISpecialsPage",
			"UIShopSinglePagePowerItems",
		};

		public ShopState(IAssetProvider assetProvider, IHappyMessengerHub messengerHub)
		{
			AssetProvider = assetProvider;
			MessengerHub = messengerHub;
		}

		public MenuStateId Id
		{
			get
			{
				return MenuStateId.Shop;
			}
		}

		public string LoaderId
		{
			get {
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
			// The caller's Task completes only once LoadAssetsAsync has finished for the whole
			// list.
			return Foundation.Task.StartCoroutineAsTask(Co_Load(), string.Empty);
		}

		IEnumerator Co_Load()
		{
			yield return AssetProvider.LoadAssetsAsync(AssetList, LOADER_ID).WaitInCoroutine();
		}

		public Foundation.Task Enter(MenuStateId oldStateId)
		{
			return Foundation.Task.EmptyTask;
		}

		public void EnterComplete()
		{
			// Sent from EnterComplete rather than Enter, so listeners hear of it only once entry
			// has been reported complete.
			ShopStateEnteredMessage msg = new ShopStateEnteredMessage(this, LoaderId);
			MessengerHub.Publish<ShopStateEnteredMessage>(msg);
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
	}
}
