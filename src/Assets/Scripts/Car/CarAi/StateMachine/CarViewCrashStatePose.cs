namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// The car is not kicked but stays posed where the crash has brought it: its main body is at rest again.
    /// </summary>
    public class CarViewCrashStatePose : CarViewCrashStateBase
    {
        public CarViewCrashStatePose(ICarModel carModel, CarView carView) : base(carModel, carView)
        {
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.Pose;
            }
        }

        public override void Enter()
        {
            this.View.MainBody.Disable();
            base.Enter();
        }
    }
}
