/*
 * Controls the car's chassis rigidbody and its two collider sets: one rough collider used while
 * the car is reset, and a list of fine colliders for crashing. Awake leaves the body kinematic on
 * the rough set and turns off collisions between objects on the CarCrash layer.
 * SwitchOnChassisToChassisCollision turns those collisions back on.
 */
namespace Crashers
{
    using UnityEngine;
    using System.Collections.Generic;

    public class CarMainBody : MonoBehaviour
    {
        public Rigidbody Rigidbody;
        public List<Collider> FineCollider;
        public Collider RoughCollider;

        public void Enable()
        {
            this.Rigidbody.isKinematic = false;
            this.Rigidbody.useGravity = true;
        }

        private void Awake()
        {
            this.Rigidbody.isKinematic = false;
            this.RoughCollider.enabled = false;

            foreach (var coll in this.FineCollider)
            {
                coll.enabled = true;
            }

            // The tensor and center are read while the fine colliders are enabled and then written
            // back. In Unity, setting them explicitly stops automatic recalculation, so later
            // collider switches no longer change them.
            var tensor = this.Rigidbody.inertiaTensor;
            var center = this.Rigidbody.centerOfMass;

            this.Rigidbody.inertiaTensor = tensor;
            this.Rigidbody.centerOfMass = center;

            this.SwitchToRoughCollider();
            this.Rigidbody.isKinematic = true;

            int layer = LayerMask.NameToLayer("CarCrash");
            // IgnoreLayerCollision is a global physics setting, so it affects every object on that
            // layer, not only this car.
            Physics.IgnoreLayerCollision(layer, layer, true);
        }

        public void Disable()
        {
             this.ResetElement();
        }

        public void ResetElement()
        {
            this.Rigidbody.isKinematic = true;
            this.Rigidbody.velocity = Vector3.zero;
            this.Rigidbody.angularVelocity = Vector3.zero;

            this.SwitchToRoughCollider();
        }

        public void SwitchToFineColliderSet()
        {
            foreach (var coll in this.FineCollider)
            {
                coll.enabled = true;
            }

            // The rough collider stays enabled but acts only as a trigger, so the fine set takes
            // the physical contacts.
            this.RoughCollider.isTrigger = true;
        }

        public void SwitchToRoughCollider()
        {
            foreach (var coll in this.FineCollider)
            {
                coll.enabled = false;
            }

            this.RoughCollider.enabled = true;
            this.RoughCollider.isTrigger = false;
        }

        public void SwitchOnChassisToChassisCollision()
        {
            int layer = LayerMask.NameToLayer("CarCrash");
            Physics.IgnoreLayerCollision(layer, layer, false);

            this.RoughCollider.enabled = false;
            this.RoughCollider.isTrigger = false;
        }
    }
}
