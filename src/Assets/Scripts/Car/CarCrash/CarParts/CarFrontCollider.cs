/*
 * Manages the car's front crash body. Setup collects the child resettable transforms and the
 * colliders under the CrashDetection rigidbody. DetachFromCar releases that body into the physics
 * world with a share of the car's motion. ResetElement makes it kinematic again, turns its
 * colliders off and resets the stored children. Setup must run before the other two, since both
 * walk the cached collider array.
 */
namespace Crashers
{
    using System.Collections.Generic;
    using UnityEngine;

    public sealed class CarFrontCollider : ResetableTransform
    {
        public Rigidbody CrashDetection;

        private List<ResetableTransform> Children;
        private Collider[] CrashObjectColliders;

        public override void Setup()
        {
            this.StoreChildren();
            this.GetColliders();
            base.Setup();
        }

        private void GetColliders()
        {
            this.CrashObjectColliders = this.CrashDetection.GetComponentsInChildren<Collider>();
        }

        private void StoreChildren()
        {
            this.Children = new List<ResetableTransform>();
            var childrenOfThis = this.gameObject.GetComponentsInChildren<ResetableTransform>();
            foreach (var resetableTransform in childrenOfThis)
            {
                // GetComponentsInChildren also returns the component on this object, so it is
                // skipped here to keep Setup and ResetElement from calling back into themselves.
                if (resetableTransform == this)
                {
                    continue;
                }

                resetableTransform.Setup();
                this.Children.Add(resetableTransform);
            }
        }

        public override void ResetElement()
        {
            this.ResetFrontCollider();
            this.ResetChildren();
            base.ResetElement();
        }

        public void ResetFrontCollider()
        {
            this.CrashDetection.isKinematic = true;
            this.CrashDetection.useGravity = true;
            this.CrashDetection.velocity = Vector3.zero;
            this.CrashDetection.angularVelocity = Vector3.zero;

            foreach (var coll in this.CrashObjectColliders)
            {
                coll.enabled = false;
            }
        }

        private void ResetChildren()
        {
            foreach (var child in this.Children)
            {
                child.ResetElement();
            }

            // The list is emptied after the reset, so a later ResetElement resets no children
            // until Setup runs again.
            this.Children.Clear();
        }

        public void DetachFromCar(Rigidbody parentRigidBody)
        {
            // The body is made non-kinematic first so that the velocities set below take effect.
            this.CrashDetection.isKinematic = false;
            this.CrashDetection.useGravity = true;

            this.CrashDetection.transform.SetParent(null);

            float mass = this.CrashDetection.mass;
            float parentMass = parentRigidBody.mass;
            // Velocities are scaled by the mass ratio: a body of mass 20 on a car of mass 1000
            // gets a factor of 0.02, so a car speed of 10 becomes 0.2.
            float factor = mass / parentMass;

            this.CrashDetection.velocity = parentRigidBody.velocity * factor;
            this.CrashDetection.angularVelocity = parentRigidBody.angularVelocity * factor;

            foreach (var coll in this.CrashObjectColliders)
            {
                coll.enabled = true;
            }
        }
    }
}
