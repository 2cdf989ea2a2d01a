namespace Crashers
{
	/// <summary>
	/// The car stands in the hideout (garage, dealer): nothing moves it, its presentation is played by its view.
	/// </summary>
	public class CarControllerHideoutStrategy : ICarControllerStrategy
	{
		public CarStrategyId Id { get { return CarStrategyId.Hideout; } }

		public CarControllerHideoutStrategy()
		{

		}

		public void Activate()
		{

		}

		public void Update(float deltaTime)
		{
		}

		public void Deactivate()
		{

		}
	}
}
