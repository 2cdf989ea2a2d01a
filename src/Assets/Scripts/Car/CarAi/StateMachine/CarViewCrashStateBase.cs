/*
 * Gives every car crash state a shared shape: it holds the car model and view, and its Enter logs
 * the car's object name with the state id. Update and Leave do nothing by default.
 */
namespace Crashers
{
    using UnityEngine;

    public abstract class CarViewCrashStateBase : Happy.SimpleStateMachine.ISimpleState<CarCrashStateId>
    {
        private const string LOG_TAG = "CarViewCrashStateBase";

        public abstract CarCrashStateId Id { get; }
        protected ICarModel Model;
        protected CarView View;

        public CarViewCrashStateBase(ICarModel carModel, CarView carView)
        {
            this.Model = carModel;
            this.View = carView;
        }

        /// <summary>
        /// The shown subclasses call this last, so the log line follows their own entry work.
        /// </summary>
        public virtual void Enter()
        {
            Happy.Feedback_.Feedback.Log(LOG_TAG, this.View.gameObject.name + " Entering " + this.Id.ToString());
        }

        public virtual void Update()
        {
        }

        public virtual void Leave()
        {
        }
    }
}
