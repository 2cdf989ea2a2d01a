/*
 * Hideout state for the car dealer. Load fetches the car icons and the dealer UI under this
 * state's loader id, and Exit unloads them. Enter, Leave, Pause, Resume and EnterComplete do no
 * work.
 */
using Foundation;
using Happy.Messages;

namespace Crashers.GameStates.Menu
{
	public class HideoutCarDealerState : IGameState<HideoutStateId>
	{
		private const string LOADER_ID = "State://Menu/Hideout/CarDealer";
		private IAssetProvider AssetProvider;

		private IHappyMessengerHub MessageHub;

		public HideoutCarDealerState(
			IAssetProvider assetProvider, 
			IHappyMessengerHub messageHub)
		{
			AssetProvider = assetProvider;
			MessageHub = messageHub;
		}

		public HideoutStateId Id
		{
			get { return HideoutStateId.CarDealer; }
		}

		public string LoaderId
		{
			get { return LOADER_ID; }
		}

		public string ForcedScreenOrderId { get; private set; }

		public Task Load()
		{
			return Task.StartCoroutineAsTask(Co_Load());
		}

		private System.Collections.IEnumerator Co_Load()
		{
			System.Collections.Generic.List<string>  assetList = new System.Collections.Generic.List<string>(); 
			assetList.Add("CarIcons");
			assetList.Add("UI_CarDealer");

			yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID, 0).WaitInCoroutine();

			// Published from Load once the assets have loaded, rather than from Enter or
			// EnterComplete, so listeners receive it only after the dealer assets are present.
			MessageHub.Publish(new CarDealerStateEnteredMessage(this, LoaderId));
		}

		public Task Enter(HideoutStateId oldStateId)
		{
			return Task.EmptyTask;
		}

		public void Pause()
		{}

		public void Resume()
		{}

		public Task Leave()
		{
			return Task.EmptyTask;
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
