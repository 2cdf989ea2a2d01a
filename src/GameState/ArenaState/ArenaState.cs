/*
 * Parent arena menu state that owns the nested arena state machine. Load fetches the arena UI.
 * Enter starts the nested machine at its loading step by publishing a GotoGSMState, then announces
 * entry. Exit unloads the arena UI before the base exit.
 */
namespace Crashers.GameStates.Menu
{
    using System.Collections;
    using System.Collections.Generic;
    using Foundation;
    using Happy.Messages;
  

    public class ArenaState : GameStateWithNestedGSM<MenuStateId, ArenaStateId>
    {
        private const string LOADER_ID = "State://Menu/Arena";
        private IAssetProvider AssetProvider;

        private IHappyMessengerHub MessageHub;

        private readonly List<string> AssetList = new List<string>
        {
            "UI_Arena"
        };

        public ArenaState(IGameStateMachine<ArenaStateId> arenaGSM,
                           IAssetProvider assetProvider,
                           IHappyMessengerHub messageHub)
            : base(MenuStateId.Arena, LOADER_ID, arenaGSM)
        {
            AssetProvider = assetProvider;

            MessageHub = messageHub;
        }

        public override Task
        Load()
        {
            return Task.StartCoroutineAsTask(Co_Load(), string.Empty);
        }

        private IEnumerator Co_Load()
        {            
            yield return AssetProvider.LoadAssetsAsync(AssetList, LOADER_ID).WaitInCoroutine();
        }

        public override Task
        Enter(MenuStateId oldStateId)
        {
            // Every entry goes through Loading first, which either fetches or replays ladder data
            // before moving to Overview.
            MessageHub.Publish(new GotoGSMState<ArenaStateId>(this, ArenaStateId.Loading, false, false));
            MessageHub.Publish(new ArenaStateEnteredMessage(this, LoaderId));
            return Task.EmptyTask;
        }

        public override void
        Exit()
        {
            AssetProvider.UnloadByLoaderId(LOADER_ID);
            base.Exit();
        }
    }

}
