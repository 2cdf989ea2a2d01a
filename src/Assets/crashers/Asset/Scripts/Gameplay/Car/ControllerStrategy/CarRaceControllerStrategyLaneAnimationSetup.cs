/*
 * Provides a controller strategy that reports the Race id. Its constructor discards the model and
 * messenger arguments, and Activate, Update and Deactivate do nothing.
 */
using Zenject;
using UnityEngine;
using Happy.Timing;
using Happy.Messages;
using Happy.Feedback_;

namespace Crashers
{
    public class CarRaceControllerStrategyLaneAnimationSetup : ICarControllerStrategy
    {
        private ITimeProvider TimeProvider;


        public CarRaceControllerStrategyLaneAnimationSetup(ICarModel_Writeable model, IHappyMessengerHub messageHub)
        {
        }

        /// <summary>
        /// This is the same id that CarRaceControllerStrategy reports.
        /// </summary>
        public CarStrategyId Id { get { return CarStrategyId.Race; } }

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
