using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// An area of a crash integration test scene (a trigger) that the test cars ("Car1", "Car2") are expected to reach
    /// during the crash; when the test scene ends, the test fails if its condition is not met (by default: both cars
    /// reached it).
    /// </summary>
    public abstract class CarsHitMeAssert : MonoBehaviour
    {
        protected bool Car1HitMe;
        protected bool Car2HitMe;

        public void OnTriggerEnter(Collider collider)
        {
            Transform root = collider.transform.root;
            if (root.name == "Car1")
            {
                Car1HitMe = true;
            }
            else if (root.name == "Car2")
            {
                Car2HitMe = true;
            }
        }

        private void OnDisable()
        {
            if (IsFailConditionHit())
            {
                IntegrationTest.Fail(GetFailureMessage());
            }
        }

        protected virtual bool IsFailConditionHit()
        {
            return !Car1HitMe || !Car2HitMe;
        }

        protected abstract string GetFailureMessage();
    }
}
