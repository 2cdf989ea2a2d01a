/*
 * On each physics step, moves this rigidbody to the car body's position plus one tick of travel at
 * the car view's speed, and copies the body's rotation.
 */
using UnityEngine;

namespace Crashers
{
    public class PedPhysicsSyncBehaviour : MonoBehaviour
    {
        public Transform CarBody;
        public CarView CarView;

        private Rigidbody Rigidbody;

        private void Awake()
        {
            Rigidbody = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            Rigidbody.MovePosition(CarBody.position + CarView.transform.forward * CarView.Speed * Time.fixedDeltaTime);
            Rigidbody.MoveRotation(CarBody.rotation);
        }
    }
}
