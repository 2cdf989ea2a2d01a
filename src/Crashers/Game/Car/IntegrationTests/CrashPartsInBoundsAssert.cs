/*
 * A collision entering this object's collider fails the running integration test as a part flying
 * out of bounds.
 */
using UnityEngine;

namespace Crashers
{
    public class CrashPartsInBoundsAssert : MonoBehaviour
    {
        public void OnCollisionEnter(Collision collision)
        {
            IntegrationTest.Fail("Car Parts fly out of bounds");
        }
    }
}
