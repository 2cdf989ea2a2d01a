/*
 * Holds the car's current controller strategy and its model, and advances both on each Update.
 * SetStrategy deactivates the old strategy, creates the new one through
 * CarControllerStrategyFactory, activates it and records its id on the model.
 */
using Happy.Messages;
using UnityEngine;
using Zenject;
using Happy.Feedback_;
using Foundation;
namespace Crashers
{
    public class CarController
    {
        const string LOG_TAG = "CarController";

        public class Factory : Factory<ICarModel_Writeable, CarController>
        {
        }

        public ICarModel_Writeable Model;

        CarControllerStrategyFactory StrategyFactory;
        ActionMomentHandlerModel ActionMomentHandlerModel;

        ICarControllerStrategy _activeStrategy;

        public ICarControllerStrategy ActiveStrategy
        {
            get { return _activeStrategy; }
            protected set { _activeStrategy = value; }
        }

        public CarController(ICarModel_Writeable carModel, CarControllerStrategyFactory strategyFactory)
        {
            Model = carModel;
            StrategyFactory = strategyFactory;
        }

        /// <summary>
        /// The old strategy is deactivated before the new one is created. ActiveStrategyId is
        /// written only after Activate returns, so if Activate throws, the model keeps the previous
        /// id.
        /// </summary>
        public void SetStrategy(CarStrategyId strategyId)
        {
            Feedback.Log(LOG_TAG,"Switching to car strategy "+strategyId.ToString());
            if (ActiveStrategy != null)
            {
                ActiveStrategy.Deactivate();
            }

            ActiveStrategy = StrategyFactory.Create(strategyId, Model);
            ActiveStrategy.Activate();

            Model.ActiveStrategyId = strategyId;
        }

        public void AddImpactForceAtGearShift(int gearShiftIndex, int maxGearShifts, float successFactor)
        {

            // Float division, so shift 2 of 4 gives 0.5. The force is ImpactForceMaxStatic times
            // the curve value at 0.5 times successFactor, plus PowerTotal. A maxGearShifts of zero
            // yields infinity or NaN, not an exception.
            float gearLerp = (float)gearShiftIndex / maxGearShifts;
            float addImpactForce;
            addImpactForce = (Model.ImpactForceMaxStatic * Model.GearShiftCurve.Evaluate(gearLerp)* successFactor) + Model.PowerTotal;
            Model.IncreaseImpactForce(addImpactForce);
        }

        /// <summary>
        /// The model updates before the strategy, and the strategy is passed Time.fixedDeltaTime
        /// regardless of which loop calls this.
        /// </summary>
        public void Update()
        {
            Model.Update();

            if (ActiveStrategy != null)
            {
                ActiveStrategy.Update(Time.fixedDeltaTime);
            }
        }
    }
}
