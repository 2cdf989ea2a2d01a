using UnityEngine;

namespace Crashers
{
	/// <summary>
	/// The car is parked in the hideout: its engine is silent; the hideout plays its in/out animations
	/// (CarAnimationController) and places it.
	/// </summary>
	public class CarViewHideoutStrategy : ICarViewStrategy
	{
		private CarView CarView;

		public CarViewHideoutStrategy(CarView carView)
		{
			CarView = carView;
		}

		public CarStrategyId Id { get { return CarStrategyId.Hideout; } }

		public void Activate()
		{
			CarView.StopDriveEngineSound();
		}

		public void Update(float deltaTime)
		{

		}

		public void Deactivate()
		{

		}

		public void OnCollisionEnter(Collision collision)
		{

		}

		public void OnTriggerEnter(Collider collider)
		{

		}
	}
}
