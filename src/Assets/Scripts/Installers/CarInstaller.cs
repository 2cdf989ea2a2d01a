
/*
 * Binds the car, controller and strategy factories as concrete singles, and the race mover and AI
 * factories behind their interfaces.
 */
namespace Crashers.Installers.Systems
{
	using Zenject;

	public class CarInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Bind<Car.Factory>().ToSingle();
			Container.Bind<CarController.Factory>().ToSingle();
			Container.Bind<CarControllerStrategyFactory>().ToSingle();
			Container.Bind<CarViewStrategyFactory>().ToSingle();

			Container.Bind<ICarRaceMoverFactory>().ToSingle<CarRaceMoverFactory>();
			Container.Bind<ICarAIFactory>().ToSingle<CarAIFactory>();
		}
	}
}
