/*
 * Moves a car forward along z, easing its base speed toward a fixed target and storing the
 * per-call speed change on the model. For the player, it also keeps a queue of recent
 * bounds-center z values. The oldest of these is published as the gear-shift position, which
 * delays it by the user's input compensation setting.
 */
using System.Xml.Schema;
using Happy.Messages;
using Zenject;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Crashers.PowerUps;
using Happy.Extensions;
using Happy.Timing;

namespace Crashers
{
	public class CarRaceMoverSimpleLanes : ICarRaceMover
	{
		private UserAccount UserAccount;
		private ICarModel_Writeable CarModel;
		private ITimeProvider TimeProvider;

		private float Acceleration;
		private float Speed;

		public CarRaceMoverSimpleLanes(ICarModel_Writeable carModel, ITimeProvider timeProvider, UserAccount userAccount)
		{
			CarModel = carModel;
			TimeProvider = timeProvider;

			// The target speed is 65 and the lerp factor is 0.1 per Move call, not per second.
			// Starting from 0, the base speed goes to 6.5, then 12.35, and keeps approaching 65.
			Speed = 65;
			Acceleration = 0.1f;

			if (CarModel.Role == CarProvider.CarRole.Player)
			{
				UserAccount = userAccount;
			}
		}


		private Queue<float> m_storedCarPositions = new Queue<float>();

		public void Move(float deltaTime)
		{
			float prevSpeed = CarModel.SpeedTotal;

			CarModel.SpeedBase = Mathf.Lerp(CarModel.SpeedBase, Speed, Acceleration);

			float currentSpeed = CarModel.SpeedTotal;
			CarModel.SpeedDelta = currentSpeed - prevSpeed;
			// The distance travelled uses the time provider's delta rather than the deltaTime
			// argument.
			float positionDelta = currentSpeed * TimeProvider.DeltaTime;
			CarModel.Position = CarModel.Position.SetZ(CarModel.Position.z + positionDelta);

			if (CarModel.Role == CarProvider.CarRole.Player)
			{
				// gear shift input compensation
				m_storedCarPositions.Enqueue(CarModel.BoundsCenter.z);
				float pindex = 0;
				// The queue is trimmed until its length times fixedDeltaTime fits the compensation
				// window. For example, 0.02 s steps with 0.1 s compensation keep about 5 entries.
				// The counter stops the loop after 100 removals in one call.
				while (Time.fixedDeltaTime * m_storedCarPositions.Count > UserAccount.OptionsSettings.GearShiftInputCompensation)
				{
					pindex += 1f;
					if (pindex >= 100f)
					{
						Debug.LogError("QXV DEBUG - Car move got stuck! HnggH! dt: " + Time.fixedDeltaTime + " count: " + m_storedCarPositions.Count + " compensation: " + UserAccount.OptionsSettings.GearShiftInputCompensation);
						break;
					}
					m_storedCarPositions.Dequeue();
				}
				// Peek gives the oldest stored z, which is the position from roughly one
				// compensation window ago. When the queue is empty, the current center is used
				// instead.
				if (m_storedCarPositions.Count > 0)
					CarModel.CurrentGearShiftPosition = m_storedCarPositions.Peek();
				else CarModel.CurrentGearShiftPosition = CarModel.BoundsCenter.z;
			}
		}
	}
}
