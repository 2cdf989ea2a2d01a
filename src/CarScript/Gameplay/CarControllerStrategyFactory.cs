/*
 * Maps a CarStrategyId to a new controller strategy, instantiated through the Zenject container on
 * every call. Most strategies receive the car model as an extra argument, but CarPorn and Hideout
 * are built from container bindings alone. An unknown id throws NotImplementedException.
 */
using UnityEngine;
using Happy.Actions;
using Happy.Messages;
using Zenject;

namespace Crashers
{
    public class CarControllerStrategyFactory : ICarControllerStrategyFactory
    {
        /// <summary>
        /// Filled by Zenject injection; Create needs it to be set.
        /// </summary>
        [Inject]
        DiContainer Container;

        /// <summary>
        /// Virtual, so a subclass can replace the mapping.
        /// </summary>
        public virtual ICarControllerStrategy Create(CarStrategyId strategyId, ICarModel_Writeable carModel)
        {
            switch (strategyId)
            {
                case CarStrategyId.CarPorn:
                    return Container.Instantiate<CarControllerCarPornStrategy>();
                case CarStrategyId.CountDown:
                    return Container.Instantiate<CarControllerCountDownStrategy>(carModel);
                case CarStrategyId.Crash:
                    return Container.Instantiate<CarControllerCrashStrategy>(carModel);
                case CarStrategyId.Race:
                    return Container.Instantiate<CarRaceControllerStrategy>(carModel);
                case CarStrategyId.Hideout:
                    return Container.Instantiate<CarControllerHideoutStrategy>();
                case CarStrategyId.LaneShiftSetup:
                    return Container.Instantiate<CarRaceControllerStrategyLaneAnimationSetup>(carModel);
                default:
                    throw new System.NotImplementedException("Unknown CarControllerStrategy requested: " + strategyId);
            }
        }
    }
}
