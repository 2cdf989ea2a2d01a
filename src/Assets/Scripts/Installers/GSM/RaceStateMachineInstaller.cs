/*
 * Sets up the race state machine. RaceStateFactory is bound under both the race-specific and the
 * generic factory interface, and GameStateMachine<RaceStateId> is bound as the machine. Five
 * SimpleTransition instances form one chain: None, CarPorn, CountDown, Drive, Crash, Result.
 */
namespace Crashers.Installers.GSM.Race
{
	using Crashers.GSM.Transitions;
	using GameStates.Race;
	using Zenject;

	public class RaceStateMachineInstaller : Installer
	{

		public override void InstallBindings()
		{
			Container.Bind<IRaceStateFactory>().ToSingle<RaceStateFactory>();
			Container.Bind<IGameStateFactory<RaceStateId>>().ToSingle<RaceStateFactory>();
			Container.Bind<IGameStateMachine<RaceStateId>>().ToSingle<GameStateMachine<RaceStateId>>();
			// Each binding adds one more IGameStateTransition instance rather than replacing the
			// last; none here leaves Result or steps backwards.
			Container.Bind<IGameStateTransition<RaceStateId>>().ToInstance(new SimpleTransition<RaceStateId>(RaceStateId.None, RaceStateId.CarPorn));
			Container.Bind<IGameStateTransition<RaceStateId>>().ToInstance(new SimpleTransition<RaceStateId>(RaceStateId.CarPorn, RaceStateId.CountDown));
			Container.Bind<IGameStateTransition<RaceStateId>>().ToInstance(new SimpleTransition<RaceStateId>(RaceStateId.CountDown, RaceStateId.Drive));
			Container.Bind<IGameStateTransition<RaceStateId>>().ToInstance(new SimpleTransition<RaceStateId>(RaceStateId.Drive, RaceStateId.Crash));
			Container.Bind<IGameStateTransition<RaceStateId>>().ToInstance(new SimpleTransition<RaceStateId>(RaceStateId.Crash, RaceStateId.Result));
		}
	}
}
