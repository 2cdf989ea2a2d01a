/*
 * Registers the arena sub-state machine with its factory, plus four fixed transition instances
 * bound to the same contract.
 */
using Zenject;
using Crashers;
using Crashers.GameStates.Menu;
using Crashers.GSM.Transitions;

namespace Crashers.Installers.GSM.Menu
{
    public class ArenaStateMachineInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<IGameStateFactory<ArenaStateId>>().ToSingle<ArenaStateFactory>();
            Container.Bind<IGameStateMachine<ArenaStateId>>().ToSingle<GameStateMachine<ArenaStateId>>();
            // From None, either Loading or Overview can be entered; Loading and Overview pair in
            // both directions, and no pair leads back to None.
            Container.Bind<IGameStateTransition<ArenaStateId>>().ToInstance(new SimpleTransition<ArenaStateId>(ArenaStateId.None, ArenaStateId.Loading));
            Container.Bind<IGameStateTransition<ArenaStateId>>().ToInstance(new SimpleTransition<ArenaStateId>(ArenaStateId.Loading, ArenaStateId.Overview));
            Container.Bind<IGameStateTransition<ArenaStateId>>().ToInstance(new SimpleTransition<ArenaStateId>(ArenaStateId.None, ArenaStateId.Overview));
            Container.Bind<IGameStateTransition<ArenaStateId>>().ToInstance(new SimpleTransition<ArenaStateId>(ArenaStateId.Overview, ArenaStateId.Loading));
        }
    }
}
