/*
 * Flags when this Rigidbody's first contact point touches a collider whose name contains
 * MinBoundsCollider. Setup must cache the Rigidbody before the test moves it.
 */
using UnityEngine;

namespace Crashers.IntegrationTests
{
    public class BlendShapeTestCollider : MonoBehaviour
    {
        const string MINBOUNDSCOLLIDER_TAG = "MinBoundsCollider";

        public bool Collided;
        public Rigidbody Rigidbody;

        public void Setup()
        {
            Rigidbody = gameObject.GetComponent<Rigidbody>();
        }

        public void OnCollisionEnter(Collision unityCollision)
        {
            // Only the first contact point is checked. The flag stays true until the test clears
            // it.
            if (unityCollision.contacts[0].otherCollider.name.Contains(MINBOUNDSCOLLIDER_TAG))
            {
                Collided = true;
            }
        }
    }
}
