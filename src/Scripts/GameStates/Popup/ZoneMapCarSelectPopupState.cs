/*
 * Popup state for zone-map car selection. Load loads "UI_Popup_ZoneMapCarSelect" under its loader
 * id, and Enter shows the UI for that id through a coroutine task. Exit hides the UI and unloads
 * the assets.
 */
using Crashers;
using Crashers.UI;
using UnityEngine;
using System.Collections;
using Foundation;
using Happy.Messages;

namespace Crashers.GameStates
{
	public class ZoneMapCarSelectPopupState : IGameState<GameStateId>
	{
		private const string LOADER_ID = "State://ZoneMapCarSelectPopup";
		private const string ASSET_ID = "UI_Popup_ZoneMapCarSelect";

		private IAssetProvider AssetProvider;
		private IUISystem UISystem;

		public ZoneMapCarSelectPopupState(IAssetProvider assetProvider, IUISystem uiSystem)
		{
			AssetProvider = assetProvider;
			UISystem = uiSystem;
		}

		public GameStateId Id
		{
			get
			{
				return GameStateId.ZoneMapCarSelectPopup;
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
			// The task is built from Co_Enter and started here, so the caller receives a task that
			// is already running. It ends once the UI task inside Co_Enter completes.
			Foundation.Task enterTask = new Foundation.Task(Co_Enter());
			enterTask.Start();
			return enterTask;
		}

		IEnumerator Co_Enter()
		{
			yield return UISystem.ShowAndPrepareUIForState(LOADER_ID).WaitInCoroutine();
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
			// The UI is hidden first, then everything loaded under LOADER_ID is unloaded.
			UISystem.HideUIForState(LOADER_ID, true);
			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}

		public void EnterComplete()
		{
		}
	}
}
