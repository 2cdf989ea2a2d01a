namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// The model has reached the crash point and stops moving: the car's main body is handed to physics with the car's
    /// velocity (gravity stays off until the cars touch), with its fine colliders, and the view waits for the collision of
    /// the two cars' MinBoundsColliders (CarViewCrashStrategy.OnCollisionEnter), which starts the kicks.
    /// </summary>
    public class CarViewCrashStateWaitForCollision : CarViewCrashStateBase
    {
        public CarViewCrashStateWaitForCollision(ICarModel carModel, CarView carView) : base(carModel, carView)
        {
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.WaitForCollision;
            }
        }

        public override void Enter()
        {
            Rigidbody body = this.View.MainBody.Rigidbody;

            this.View.MainBody.SwitchToFineColliderSet();
            body.isKinematic = false;
            body.useGravity = false;
            body.velocity = this.Model.Direction.normalized * this.Model.SpeedTotal;

            base.Enter();
        }
    }
}
