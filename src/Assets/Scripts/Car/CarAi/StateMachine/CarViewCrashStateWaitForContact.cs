namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// The slow-motion approach: the view follows the model, which the controller drives exactly onto the crash point.
    /// </summary>
    public class CarViewCrashStateWaitForContact : CarViewCrashStateBase
    {
        public CarViewCrashStateWaitForContact(ICarModel carModel, CarView carView) : base(carModel, carView)
        {
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.WaitForContact;
            }
        }

        public override void Update()
        {
            this.View.transform.root.position = this.Model.Position;
            base.Update();
        }
    }
}
