using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Sits on the object of an interactable on the track (a pedestrian, a power-up pick-up) and carries its data; a hit
    /// knocks its body away (physics).
    /// </summary>
    public class InteractableBehaviour : MonoBehaviour
    {
        private const float HIT_UP_SPEED = 8f;

        public InteractableData InteractableData;

        public Rigidbody MainRigidBody;

        private void Awake()
        {
            if (MainRigidBody == null)
            {
                MainRigidBody = GetComponentInChildren<Rigidbody>();
            }
        }

        public void Hit(Vector3 carVelocity)
        {
            MainRigidBody.isKinematic = false;
            MainRigidBody.useGravity = true;
            MainRigidBody.velocity = carVelocity + Vector3.up * HIT_UP_SPEED;
        }
    }
}
