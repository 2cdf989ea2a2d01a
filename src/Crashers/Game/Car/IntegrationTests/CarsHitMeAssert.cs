using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// An area of an integration test scene that both test cars ("Car1", "Car2") are meant to hit: fails the test
    /// with the subclass's message if, once the wait time is over, they have not.
    /// </summary>
    public abstract class CarsHitMeAssert : MonoBehaviour
    {
        public float WaitTime = 3;

        protected bool Car1HitMe;

        protected bool Car2HitMe;

        private bool Checked;

        public void OnCollisionEnter(Collision collision)
        {
            string carName = collision.transform.root.name;
            Car1HitMe |= carName == "Car1";
            Car2HitMe |= carName == "Car2";
        }

        void Update()
        {
            WaitTime -= Time.deltaTime;
            if (WaitTime <= 0 && !Checked)
            {
                Checked = true;
                if (IsFailConditionHit())
                {
                    IntegrationTest.Fail(GetFailureMessage());
                }
            }
        }

        protected virtual bool IsFailConditionHit()
        {
            return !Car1HitMe || !Car2HitMe;
        }

        protected abstract string GetFailureMessage();
    }
}
