/*
 * Builds the zone map state machine. ZonemapStateFactory is bound as its state factory and
 * GameStateMachine<ZonemapStateId> as the machine, followed by eleven SimpleTransition instances.
 * The machine can start from None in Loading, Story or ZoneSelect. Loading only leads forward, to
 * Story or CarSelect, and no transition returns to it. Story, ZoneSelect and CarSelect are each
 * joined to one another in both directions.
 */
namespace Crashers.Installers.GSM.Menu
{
	using Crashers.GameStates.Menu;
	using Crashers.GSM.Transitions;
	using Zenject;

	internal class ZonemapStateMachineInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Bind<IGameStateFactory<ZonemapStateId>>().ToSingle<ZonemapStateFactory>();
			Container.Bind<IGameStateMachine<ZonemapStateId>>().ToSingle<GameStateMachine<ZonemapStateId>>();

			// CarSelect has no edge from None; it is reached only through Loading, Story or
			// ZoneSelect.
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.None, ZonemapStateId.Loading));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.None, ZonemapStateId.Story));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.None, ZonemapStateId.ZoneSelect));
			// Loading has no direct edge to ZoneSelect.
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.Loading, ZonemapStateId.Story));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.Loading, ZonemapStateId.CarSelect));
			// The remaining six bindings join every pair of Story, ZoneSelect and CarSelect both
			// ways.
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.Story, ZonemapStateId.ZoneSelect));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.Story, ZonemapStateId.CarSelect));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.ZoneSelect, ZonemapStateId.CarSelect));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.ZoneSelect, ZonemapStateId.Story));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.CarSelect, ZonemapStateId.ZoneSelect));
			Container.Bind<IGameStateTransition<ZonemapStateId>>().ToInstance(new SimpleTransition<ZonemapStateId>(ZonemapStateId.CarSelect, ZonemapStateId.Story));
		}
	}
}
