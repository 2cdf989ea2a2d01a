/*
 * Weight-class selection screen of the hideout, whose only work is asset lifetime. Load fetches
 * the selection UI and car icons tagged with LOADER_ID, and Exit unloads everything under that id.
 * Every other lifecycle method does nothing or returns an already empty task.
 */
namespace Crashers
{
    using System.Collections;
    using System.Collections.Generic;
    using Crashers.GameStates.Menu;
    using Foundation;

    public class HideoutWeightclassSelectionState : IGameState<HideoutStateId>
    {
        private const string LOADER_ID = "State://Menu/Hideout/WeightclassSelection";

        private IAssetProvider AssetProvider;

        public HideoutWeightclassSelectionState(IAssetProvider assetProvider)
        {
            AssetProvider = assetProvider;
        }

        public HideoutStateId Id
        {
            get { return HideoutStateId.WeightclassSelection; }
        }

        public string LoaderId
        {
            get { return LOADER_ID; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public Task
        Load()
        {
            return Task.StartCoroutineAsTask(Co_Load(), string.Empty);
        }

        private IEnumerator Co_Load()
        {
            var assetList = new List<string>
            {
                "UI_WeightclassSelection",
                "CarIcons"
            };

            // Exit later uses this loader id as the key to unload both assets together.
            yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID).WaitInCoroutine();
        }

        public Task
        Enter(HideoutStateId oldStateId)
        {
            return Task.EmptyTask;
        }

        public Task
        Leave()
        {
            return Task.EmptyTask;
        }

        public void Exit()
        {
            AssetProvider.UnloadByLoaderId(LOADER_ID);
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void
        EnterComplete()
        {
        }
    }
}
