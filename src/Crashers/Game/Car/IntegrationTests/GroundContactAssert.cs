/*
 * A CarsHitMeAssert that only supplies its failure message about ground driving.
 */
namespace Crashers
{
    public class GroundContactAssert : CarsHitMeAssert
    {
        protected override string GetFailureMessage()
        {
            return "Cars dont drive on Ground";
        }
    }
}
