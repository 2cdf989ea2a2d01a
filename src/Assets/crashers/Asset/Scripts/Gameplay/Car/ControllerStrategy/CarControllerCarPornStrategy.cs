/*
 * Implements the car controller strategy for the CarPorn id; its constructor, Activate, Update and
 * Deactivate are all empty, so switching to it changes no car state.
 */
using System.Xml.Schema;
using Happy.Messages;
using Zenject;
using UnityEngine;
using Crashers.PowerUps;
using Happy.Feedback_;
using Happy.Timing;
using Happy.Extensions;
using Happy.Balancing;


namespace Crashers
{
	public class CarControllerCarPornStrategy : ICarControllerStrategy
	{
		public CarStrategyId Id { get { return CarStrategyId.CarPorn; } }

		public CarControllerCarPornStrategy()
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
