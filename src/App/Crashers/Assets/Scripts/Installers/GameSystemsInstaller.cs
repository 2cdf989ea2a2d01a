/*
 * Installs the core game subsystems in a fixed order, from essential and asset systems through
 * track, car, camera, car effects and gameplay. It then asks Zenject's TypeAnalyzer for the
 * injection info of race-state, strategy and mover types, discarding each result.
 */
using Crashers.Installers.Systems;

namespace Crashers.Installers
{
	using Zenject;

	public class GameSystemsInstaller : Installer
	{
		public override void InstallBindings()
		{
			// CommandInstaller installs this same installer as well.
			Container.Install<EssentialSystemsInstaller>();
			Container.Install<AssetSystemInstaller>();
			Container.Install<TrackInstaller>();
			Container.Install<CarInstaller>();
			Container.Install<CameraManagerInstaller>();
			Container.Install<CarEffectsInstaller>();
			Container.Install<GameplayInstaller>();

			// Drive-phase types: the driving state, its track and car controller and view
			// strategies, and the mover factory and movers.
			TypeAnalyzer.GetInfo(typeof(GameStates.Race.DrivingState));

			TypeAnalyzer.GetInfo(typeof(TrackControllerDriveStrategy));
			TypeAnalyzer.GetInfo(typeof(CarRaceControllerStrategy));
			TypeAnalyzer.GetInfo(typeof(CarRaceMoverFactory));
			TypeAnalyzer.GetInfo(typeof(CarRaceMoverSimpleLanes));
			TypeAnalyzer.GetInfo(typeof(CarRaceMoverMirroringAI));
			TypeAnalyzer.GetInfo(typeof(TrackViewDriveStrategy));
			TypeAnalyzer.GetInfo(typeof(CarViewRaceStrategy));

			// Crash-phase counterparts, including CrashCommand.
			TypeAnalyzer.GetInfo(typeof(GameStates.Race.CrashState));
			TypeAnalyzer.GetInfo(typeof(TrackControllerCrashStrategy));
			TypeAnalyzer.GetInfo(typeof(CarControllerCrashStrategy));
			TypeAnalyzer.GetInfo(typeof(TrackViewCrashStrategy));
			TypeAnalyzer.GetInfo(typeof(CrashCommand));
			TypeAnalyzer.GetInfo(typeof(CarViewCrashStrategy));
		}
	}
}
