namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// The model has reached the crash point and stops moving: the car's main body is handed to physics with the car's
    /// velocity (gravity stays off until the cars touch), with its fine colliders, and the view waits for the collision of
    /// the two cars' MinBoundsColliders (CarViewCrashStrategy.OnCollisionEnter), which starts the kicks. Without a physics
    /// engine no collision is sent: the cars touch when the car's controller has driven its crash point onto the crash
    /// position (its crash state End), and the view then does what that contact does.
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

        public override void Update()
        {
            CarViewCrashStrategy strategy = this.View.ActiveStrategy as CarViewCrashStrategy;
            if (this.Model.CurrentCrashStateId != CarCrashStateId.End || strategy == null)
            {
                return;
            }

            // both cars' contact colliders are MinBoundsColliders
            string contactCollider = this.View.MainBody.RoughCollider.name;
            CrashCollisionData contact = new CrashCollisionData(contactCollider, contactCollider);
            contact.AddContactPointOnLayer("Default", this.View.CrashPoint.position);

            this.View.MainBody.Rigidbody.useGravity = true;
            this.View.DisableLights();
            strategy.CalculateAndApplyForceToCar(new CrashCollision(contact), this.Id);
            strategy.ChangeStateToKick();
        }
    }
}
