/*
 * Dev UI popup state. Load loads "UI_Dev" under its loader id, and Enter returns the task that
 * shows and prepares the UI for that id. Exit hides the UI and then unloads the assets. The
 * lifecycle methods are virtual so subclasses can override them.
 */
using Crashers;
using Crashers.GameStates;
using Crashers.UI;
using UnityEngine;
using Foundation;
using Happy.Messages;

namespace Crashers.GameStates
{
	public class DevUIPopupState : IGameState<GameStateId>
	{
		private const string LOADER_ID = "State://DevUIPopup";
		private const string ASSET_ID = "UI_Dev";

		private IAssetProvider AssetProvider;
		private IUISystem UISystem;

		public DevUIPopupState(IAssetProvider assetProvider, IUISystem uiSystem)
		{
			AssetProvider = assetProvider;
			UISystem = uiSystem;
		}

		public GameStateId Id
		{
			get
			{
				return GameStateId.DevUIPopup;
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

		public virtual Foundation.Task Load()
		{
			return AssetProvider.LoadAssetAsync(ASSET_ID, LOADER_ID);
		}

		public virtual Foundation.Task Enter(GameStateId oldStateId)
		{
			// Enter's task ends when the UI system has shown and prepared the UI.
			return UISystem.ShowAndPrepareUIForState(LOADER_ID);
		}

		public virtual void Pause()
		{		
		}
		
		public virtual void Resume()
		{
		}

		public virtual Foundation.Task Leave()
		{
			return Foundation.Task.EmptyTask;
		}

		public virtual void Exit()
		{
			// The UI is hidden before its asset group is unloaded.
			UISystem.HideUIForState(LOADER_ID, true);
			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}

		public void EnterComplete()
		{
		}
	}
}
