/*
 * A CarsHitMeAssert whose fail condition looks only at the car named by TargetCarName.
 */
namespace Crashers
{
    public class CrashCarLandingAreaAssert : CarsHitMeAssert
    {
        public string TargetCarName = "Car1";

        /// <summary>
        /// Only "Car1" and "Car2" are recognized; any other name never fails.
        /// </summary>
        protected override bool IsFailConditionHit()
        {
            if (TargetCarName == "Car1" && !Car1HitMe)
            {
                return true;
            }
            if (TargetCarName == "Car2" && !Car2HitMe)
            {
                return true;
            }
            return false;
        }

        protected override string GetFailureMessage()
        {
            return "Car: " + TargetCarName + " doesn't hit his landing area";
        }
    }
}
