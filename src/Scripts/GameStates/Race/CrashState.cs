/*
 * Race crash state. Enter switches the track controller to the crash strategy, fetches the active
 * UI for its loader id as UI_Race, passes it to the controller and shows the crash. Leave waits
 * until that UI is hidden. Exit unloads the assets under the id and asks Unity to free unused
 * assets.
 */
using Crashers;
using Crashers.GameStates;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Race
{
	public class CrashState : IGameState<RaceStateId>
	{
		private TrackController TrackController;
		private IAssetProvider AssetProvider;
		private IUISystem UISystem;
		private GameObject RaceUIObject;
		private UI_Race RaceUI;

		public CrashState(TrackController trackController, IAssetProvider assetProvider, IUISystem uiSystem)
		{
			TrackController = trackController;
			AssetProvider = assetProvider;
			UISystem = uiSystem;
		}

		public RaceStateId Id
		{
			get
			{
				return RaceStateId.Crash;
			}
		}

		public string LoaderId
		{
			get
			{
				return "State://Crash";
			}
		}

		public string ForcedScreenOrderId
		{
			get;
			private set;
		}

		public Foundation.Task Load()
		{
			return Foundation.Task.EmptyTask;
		}

		public Foundation.Task Enter(RaceStateId oldStateId)
		{
			TrackController.SetActiveStrategy(Id);
			// The active UI for this loader id must be a UI_Race; otherwise the as-cast gives null
			// and ShowCrash throws.
			RaceUI = UISystem.GetActiveUIForState(LoaderId) as UI_Race;
			TrackController.SetUpRaceUI(RaceUI);
			RaceUI.ShowCrash();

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
			return Foundation.Task.StartCoroutineAsTask(Co_Leave(), string.Empty);
		}

		IEnumerator Co_Leave()
		{
			// Leave's task ends only when hiding is done.
			yield return UISystem.HideUIForState(LoaderId, true).WaitInCoroutine();
		}

		public void Exit()
		{
			AssetProvider.UnloadByLoaderId(LoaderId);
			// Runs after the loader-id unload, so anything that unload released can be freed; the
			// operation is not awaited.
			Resources.UnloadUnusedAssets();
		}

		public void EnterComplete() { }
	}
}
