/*
 * Maps a car strategy id to a view strategy, building it through the injected Zenject container so
 * the strategy receives the model and view as extra arguments and the rest of its dependencies
 * from the container.
 */
using UnityEngine;
using System;
using Zenject;

namespace Crashers
{
    public class CarViewStrategyFactory : IFactory<CarStrategyId, ICarModel, CarView, ICarViewStrategy>
    {
        /// <summary>
        /// Filled by field injection after construction, so Create only works once the container
        /// has injected this factory.
        /// </summary>
        [Inject]
        private DiContainer Container;

        public CarViewStrategyFactory()
        {
        }

        public ICarViewStrategy Create(CarStrategyId strategyId, ICarModel model, CarView view)
        {
            switch (strategyId)
            {
            case CarStrategyId.CarPorn:
                return Container.Instantiate<CarViewCarPornStrategy>(new object[] {model, view});
            case CarStrategyId.CountDown:
                return Container.Instantiate<CarViewCountDownStrategy>(new object[] {model, view});
            case CarStrategyId.Race:
            case CarStrategyId.LaneShiftSetup: // LaneShiftSetup has a variant of Race View
                return Container.Instantiate<CarViewRaceStrategy>(new object[] {model, view});
            case CarStrategyId.Crash:
                return Container.Instantiate<CarViewCrashStrategy>(new object[] {model, view});
            case CarStrategyId.Hideout:
                // The hideout strategy receives only the view; the model argument is not passed
                // for this id.
                return Container.Instantiate<CarViewHideoutStrategy>(new object[] {view});
            default:
                // Any id without a case throws here instead of returning null.
                throw new NotImplementedException("Unknown CarControllerStrategy requested: " + strategyId.ToString());
            }
        }
    }
}
