/*
 * Builds a race mover through the Zenject container and passes in the car model. AI-enabled cars
 * get a mover that mirrors the opposite car; all other cars get the simple lane mover.
 */
using Zenject;

namespace Crashers
{
	public class CarRaceMoverFactory : ICarRaceMoverFactory
	{
		private DiContainer Container;

		public CarRaceMoverFactory(DiContainer container)
		{
			Container = container;
		}

		public ICarRaceMover Create(ICarModel_Writeable carModel)
		{
			if (carModel.AIEnabled)
			{
				return Container.Instantiate<CarRaceMoverMirroringAI>(new object[]{ carModel });
			}
			else
			{
				return Container.Instantiate<CarRaceMoverSimpleLanes>(new object[] { carModel });
			}
		}
	}
}
