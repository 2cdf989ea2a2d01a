/*
 * Sets up the game's state machines in the container. It installs the root machine, then the
 * nested menu, hideout, race, zonemap and arena machines, then the top-level GameStateId machine
 * with its factory and allowed state pairs. Every transition is a fixed instance bound to the same
 * contract, so each call adds one more entry rather than replacing the last.
 */
using Zenject;
using Crashers;
using Crashers.GameStates;
using Crashers.GSM.Transitions;
using Crashers.Installers.GSM.Menu;
using Crashers.Installers.GSM.Race;

namespace Crashers.Installers.GSM
{
    public class GameStateMachineInstaller : Installer
    {
        public override void InstallBindings()
        {
            InstallRootGameStateMachine();

            Container.Install<MenuStateMachineInstaller>();
            Container.Install<HideoutStateMachineInstaller>();
            Container.Install<RaceStateMachineInstaller>();
            Container.Install<ZonemapStateMachineInstaller>();
            Container.Install<ArenaStateMachineInstaller>();

            Container.Bind<IGameStateFactory<GameStateId>>().ToSingle<GameStateFactory>();
            Container.Bind<IGameStateMachine<GameStateId>>().ToSingle<GameStateMachine<GameStateId>>();
            // Initializing is paired with both TapToStart and Race; TapToStart reaches Menu
            // through a preloading transition.
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new SimpleTransition<GameStateId>(GameStateId.Initializing, GameStateId.TapToStart));
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new PreloadingTransition<GameStateId>(GameStateId.TapToStart, GameStateId.Menu));
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new SimpleTransition<GameStateId>(GameStateId.Initializing, GameStateId.Race));
            // Menu to Race uses an interactive loading screen with the Versus id; the other pairs
            // use plain, preloading, interleaved or default loading-screen transitions.
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new InteractiveLoadingScreenTransition<GameStateId>(GameStateId.Menu, GameStateId.Race, LoadingScreenId.Versus));
            // Both ids are Race, so Race is paired with itself as well as with Menu.
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new SimpleTransition<GameStateId>(GameStateId.Race, GameStateId.Race));
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new SimpleTransition<GameStateId>(GameStateId.Race, GameStateId.Menu));
            // Restarting passes through RestartGame: Race pairs with it through an interleaved
            // transition, and RestartGame pairs back to Race behind the Default loading screen.
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new InterleavedGameStateTransition<GameStateId>(GameStateId.Race, GameStateId.RestartGame));
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new LoadingScreenTransition<GameStateId>(GameStateId.RestartGame, GameStateId.Race, LoadingScreenId.Default));
            // Menu and LoadOtherAccount are paired in both directions.
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new SimpleTransition<GameStateId>(GameStateId.Menu, GameStateId.LoadOtherAccount));
            Container.Bind<IGameStateTransition<GameStateId>>().ToInstance(new SimpleTransition<GameStateId>(GameStateId.LoadOtherAccount, GameStateId.Menu));
        }

        #region Helpers

        /// <summary>
        /// Registers the RootStateId machine under both its machine interface and IDisposable, plus
        /// its factory and a single None-to-Root pair.
        /// </summary>
        private void InstallRootGameStateMachine()
        {
            Container.Bind<IGameStateMachine<RootStateId>>().ToSingle<RootGameStateMachine<RootStateId>>();
            Container.Bind<System.IDisposable>().ToSingle<RootGameStateMachine<RootStateId>>();
            Container.Bind<IGameStateFactory<RootStateId>>().ToSingle<RootStateFactory>();
            Container.Bind<IGameStateTransition<RootStateId>>().ToInstance(new SimpleTransition<RootStateId>(RootStateId.None, RootStateId.Root));
        }

        #endregion
    }
}
