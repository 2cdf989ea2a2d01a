/*
 * Top-level menu state that owns the menu's nested state machine. Load loads the top bar and the
 * 3D car presentation. Enter starts the menu music and runs a coroutine that yields once.
 * EnterComplete publishes MenuStateEnteredMessage before handing over to the base class. Leave
 * waits for the nested machine to leave all its states, and Exit unloads the menu assets before
 * calling the base Exit.
 */
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates
{
	public class MenuState : GameStateWithNestedGSM<GameStateId, MenuStateId>
	{
		private const string LOADER_ID = "State://Menu";

		private IAssetProvider AssetProvider;
		private IHappyMessengerHub MessengerHub;
		private IAudioController AudioController;
		private UserAccount UserAccount;

		public MenuState(IGameStateMachine<MenuStateId> menuGSM, IGameStateMachine<GameStateId> outerGSM, IAssetProvider assetProvider,
						IHappyMessengerHub messengerHub, IAudioController audioController)
			: base (GameStateId.Menu, LOADER_ID, menuGSM)
		{
			AssetProvider = assetProvider;
			MessengerHub = messengerHub;
			AudioController = audioController;
		}


		public override Foundation.Task Load()
		{
			List<string> assetList = new List<string>
			{
				"UI_Topbar",
				"CarPresentation3d",
			};
			// Returned directly, so Load completes when both assets have loaded.
			return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID);
		}

		public override Foundation.Task Enter(GameStateId oldStateId)
		{
			AudioController.PlayMusic("Crashers_Menu_DaveUnlimited", false);
			return Foundation.Task.StartCoroutineAsTask(Co_Enter(), string.Empty);
		}

		public override void EnterComplete()
		{
			MenuStateEnteredMessage msg = new MenuStateEnteredMessage(this, LoaderId);
			MessengerHub.Publish<MenuStateEnteredMessage>(msg);
			// The menu message is published before the base class's EnterComplete.
			base.EnterComplete();
		}

		IEnumerator Co_Enter()
		{
			yield return null;
		}

		public override Foundation.Task Leave()
		{
			return Foundation.Task.StartCoroutineAsTask(Co_Leave(), string.Empty);
		}

		IEnumerator Co_Leave()
		{
			// Nested states are left before the menu itself finishes leaving.
			yield return GSM.LeaveAllStates().WaitInCoroutine();
		}

		public override void Exit()
		{
			AssetProvider.UnloadByLoaderId(LOADER_ID);
			base.Exit();

			// Called after the loader-id unload and the base Exit, so assets released by them can
			// be freed by Unity; the returned operation is not awaited.
			Resources.UnloadUnusedAssets();
		}
	}
}
