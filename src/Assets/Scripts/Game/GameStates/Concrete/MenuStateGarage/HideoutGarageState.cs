/*
 * Garage screen of the hideout. Load fetches the garage UI and car icons under this state's loader
 * id, and Exit unloads them by the same id. Its only other behaviour is publishing a
 * GarageStateEnteredMessage from EnterComplete. Enter, Leave, Pause and Resume do nothing.
 */
#define FEEDBACK_LOG_ENABLED

namespace Crashers
{
    using System.Collections;
    using System.Collections.Generic;
    using Crashers.GameStates.Menu;
    using Foundation;
    using Happy.Messages;

    public class HideoutGarageState : IGameState<HideoutStateId>
    {
        private const string LOADER_ID = "State://Menu/Hideout/Garage";

        private IAssetProvider AssetProvider;
        private IHappyMessengerHub MessageHub;

        public HideoutGarageState(IAssetProvider assetProvider, IHappyMessengerHub messageHub)
        {
            AssetProvider = assetProvider;
            MessageHub = messageHub;
        }

        public HideoutStateId Id
        {
            get { return HideoutStateId.Garage; }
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
                "UI_Garage",
                "CarIcons"
            };

            yield return AssetProvider.LoadAssetsAsync(assetList, LOADER_ID).WaitInCoroutine();

        }

        public Task
        Enter(HideoutStateId oldStateId)
        {
            return Task.EmptyTask;
        }

        public void
        EnterComplete()
        {
            // Sent from EnterComplete rather than Enter, so it goes out only once entry is
            // complete. It carries this state's loader id.
            MessageHub.Publish(new GarageStateEnteredMessage(this, LoaderId));
        }        

        public Task Leave()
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
    }
}
