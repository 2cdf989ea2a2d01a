/*
 * Nested race state for the result screen. Load brings in UI_Victory, and Enter finishes at once.
 * Once entering completes, it announces itself and publishes DynamicRaceDataReleasedMsg. Exit
 * hides the UI and unloads its assets by loader id.
 */
using Foundation;
using Happy.Messages;

namespace Crashers.GameStates.Race
{
    public class ResultState : IGameState<RaceStateId>
    {
        private const string LOADER_ID = "State://Result";
        private const string UI_RESULT_ASSET_ID = "UI_Victory";

        private IAssetProvider AssetProvider;
        private IUISystem UISystem;
        private IHappyMessengerHub MessengerHub;

        public ResultState(IAssetProvider assetProvider, IUISystem uiSystem, IHappyMessengerHub messengerHub)
        {
            AssetProvider = assetProvider;
            UISystem = uiSystem;
            MessengerHub = messengerHub;
        }

        public RaceStateId Id
        {
            get { return RaceStateId.Result; }
        }

        public string LoaderId
        {
            get { return LOADER_ID; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public virtual Task Load()
        {
            return AssetProvider.LoadAssetAsync(UI_RESULT_ASSET_ID, LOADER_ID);
        }

        public virtual Task Enter(RaceStateId oldStateId)
        {
            return Task.EmptyTask;
        }

        /// <summary>
        /// The message carries only this state as its sender.
        /// </summary>
        private void SendDynamicDataReleasedMsg()
        {          
            DynamicRaceDataReleasedMsg msg = new DynamicRaceDataReleasedMsg(this);
            MessengerHub.Publish(msg);
        }

        public void EnterComplete()
        {
            // The entered message is published first, then the release message.
            MessengerHub.Publish(new ResultStateEnteredMessage(this, LoaderId));
            SendDynamicDataReleasedMsg();         
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }

        public virtual Task Leave()
        {
            return Task.EmptyTask;
        }

        public virtual void Exit()
        {
            // The UI is hidden first, then the assets behind it are unloaded.
            UISystem.HideUIForState(LOADER_ID, true);
            AssetProvider.UnloadByLoaderId(LOADER_ID);
        }
    }
}
