namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// Prepares the car for the crash: its parts are armed (they break off once the crash force exceeds their break force)
    /// and the view keeps following the model, which the controller sets up to reach the crash point on an exact frame.
    /// </summary>
    public class CarViewCrashStateInitialize : CarViewCrashStateBase
    {
        public CarViewCrashStateInitialize(ICarModel carModel, CarView carView) : base(carModel, carView)
        {
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.Initialize;
            }
        }

        public override void Enter()
        {
            foreach (CarPart carPart in this.View.CarParts)
            {
                carPart.Enable(this.View.MainBody.Rigidbody);
            }
            base.Enter();
        }

        public override void Update()
        {
            this.View.transform.root.position = this.Model.Position;
            base.Update();
        }
    }
}
