/*
 * Top-level state that loads the UI_Restart asset and, on enter, waits for that UI's show task. As
 * soon as entering completes, it asks for a transition back to Race, so a race restart passes
 * through this state. Exit hides and unloads the UI under this state's own loader id.
 */
using Foundation;
using Happy.Messages;

namespace Crashers.GameStates
{
    public class RestartGameState : IGameState<GameStateId>
    {
        private const string LOADER_ID = "State://RestartGame";
        private const string UI_RESULT_ASSET_ID = "UI_Restart";

        private IAssetProvider AssetProvider;
        private IUISystem UISystem;
        private IHappyMessengerHub MessengerHub;

        public RestartGameState(IAssetProvider assetProvider, IUISystem uiSystem, IHappyMessengerHub messengerHub)
        {
            AssetProvider = assetProvider;
            UISystem = uiSystem;
            MessengerHub = messengerHub;
        }

        public GameStateId Id
        {
            get { return GameStateId.RestartGame; }
        }

        public string LoaderId
        {
            get { return LOADER_ID; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public virtual Task Load()
        {
            // Loaded under LOADER_ID so Exit can unload it by that id.
            return AssetProvider.LoadAssetAsync(UI_RESULT_ASSET_ID, LOADER_ID);
        }

        public virtual Task Enter(GameStateId oldStateId)
        {
            // Enter finishes when the UI's show task finishes. The as cast gives null if the
            // active UI is of another type.
            UI_Restart ui = UISystem.GetActiveUIForState(LoaderId) as UI_Restart;
            return ui.GetShowTask();
        }

        public void EnterComplete()
        {
            // Published only after entering completes, so the Race request goes out once the
            // restart UI has been shown.
            MessengerHub.Publish(new GotoGSMState<GameStateId>(this, GameStateId.Race, false, false));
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
            UISystem.HideUIForState(LOADER_ID, true);
            AssetProvider.UnloadByLoaderId(LOADER_ID);
        }
    }
}
