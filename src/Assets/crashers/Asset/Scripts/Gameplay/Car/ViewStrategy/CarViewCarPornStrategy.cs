/*
 * Shows the car in the CarPorn view mode. Activate resets the view, enables its animator, places
 * the view's root at the model's position and rotation, and sets both street-cone glow intensities
 * to half. Update, Deactivate, the distance check and the collision and trigger callbacks do
 * nothing.
 */
using Crashers.PowerUps;
using Happy.Balancing;
using Happy.EffectSystem;
using Happy.Extensions;
using Happy.Feedback_;
using Happy.Timing;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class CarViewCarPornStrategy : ICarViewStrategy
	{
		private ICarModel CarModel;
		private CarView CarView;

		public CarViewCarPornStrategy(ICarModel carModel, CarView carView)
		{
			CarModel = carModel;
			CarView = carView;
		}

		public CarStrategyId Id { get { return CarStrategyId.CarPorn; } }

		public void Activate()
		{
			CarView.ResetCarView();


			CarView.CarPornAnimator.enabled = true;

			// The root transform is moved, so the whole hierarchy containing the view follows the
			// model's pose.
			CarView.transform.root.position = CarModel.Position;
			CarView.transform.root.rotation = CarModel.Rotation;

			SetupLights();
		}

		private void SetupLights()
		{
			CarView.GlowLightStreetConeRelativeIntensityBack = 0.5f;
			CarView.GlowLightStreetConeRelativeIntensityFront = 0.5f;
		}

		public void Update(float deltaTime)
		{

		}

		public void Deactivate()
		{

		}

		public void CheckDistanceToEnemy(float distance)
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
