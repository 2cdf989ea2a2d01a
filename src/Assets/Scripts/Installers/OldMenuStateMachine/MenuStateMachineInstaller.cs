/*
 * Builds the menu state machine. MenuStateFactory is bound as the MenuStateId state factory and
 * GameStateMachine<MenuStateId> as its machine. Twenty-five separate
 * IGameStateTransition<MenuStateId> instances follow, each naming a from state and a to state;
 * twenty-one are SimpleTransition and four are InterleavedGameStateTransition. From None the
 * machine can enter Hideout, ZoneMap, Arena or DarkWeb, while Shop is entered only from those four
 * states.
 */
namespace Crashers.Installers.GSM.Menu
{
	using GameStates.Menu;
	using Crashers.GSM.Transitions;
	using Zenject;

	internal class MenuStateMachineInstaller : Installer
	{
		public override void InstallBindings()
		{
			// Unlike the race factory, this factory is bound under the generic interface only.
			Container.Bind<IGameStateFactory<MenuStateId>>().ToSingle<MenuStateFactory>();
			Container.Bind<IGameStateMachine<MenuStateId>>().ToSingle<GameStateMachine<MenuStateId>>();

			// hideout
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.None, MenuStateId.Hideout));
			// Hideout and ZoneMap, and Hideout and DarkWeb below, each get a transition both ways.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Hideout, MenuStateId.ZoneMap));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.ZoneMap, MenuStateId.Hideout));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Hideout, MenuStateId.DarkWeb));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.DarkWeb, MenuStateId.Hideout));

			// carselect
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.ZoneMap, MenuStateId.Arena));
			// Returning from Arena to ZoneMap uses the interleaved type while the forward edge is
			// simple. This is one of four interleaved edges; the others are Shop to ZoneMap and
			// both directions between Arena and DarkWeb.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new InterleavedGameStateTransition<MenuStateId>(MenuStateId.Arena, MenuStateId.ZoneMap));
			// Hideout and Arena are joined both ways with simple transitions.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Hideout, MenuStateId.Arena));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Arena, MenuStateId.Hideout));

            // GenericPopup appears only as a source here, and Arena is its one exit.
            Container.Bind<IGameStateTransition<MenuStateId>>()
                     .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.GenericPopup, MenuStateId.Arena));

			// shop
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Hideout, MenuStateId.Shop));
			// With the Hideout edge above, Shop can be entered from Hideout, ZoneMap, Arena and
			// DarkWeb.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.ZoneMap, MenuStateId.Shop));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Arena, MenuStateId.Shop));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.DarkWeb, MenuStateId.Shop));
			// Shop exits to the same four states; only the ZoneMap exit is interleaved.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Shop, MenuStateId.Hideout));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Shop, MenuStateId.Arena));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new InterleavedGameStateTransition<MenuStateId>(MenuStateId.Shop, MenuStateId.ZoneMap));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.Shop, MenuStateId.DarkWeb));

			// zonemap
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.DarkWeb, MenuStateId.ZoneMap));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.ZoneMap, MenuStateId.DarkWeb));
			// With None to Hideout, these give four starting states; None to Shop is not bound.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.None, MenuStateId.ZoneMap));

			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.None, MenuStateId.Arena));

			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new SimpleTransition<MenuStateId>(MenuStateId.None, MenuStateId.DarkWeb));
			// Arena and DarkWeb are the one pair joined both ways by interleaved transitions.
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new InterleavedGameStateTransition<MenuStateId>(MenuStateId.Arena, MenuStateId.DarkWeb));
			Container.Bind<IGameStateTransition<MenuStateId>>()
			         .ToInstance(new InterleavedGameStateTransition<MenuStateId>(MenuStateId.DarkWeb, MenuStateId.Arena));
		}
	}
}
