/*
 * A CarsHitMeAssert that only supplies its failure message about mid-area crashes.
 */
namespace Crashers
{
    public class CrashAreaAssert : CarsHitMeAssert
    {
        protected override string GetFailureMessage()
        {
            return "Cars dont crash in middle";
        }
    }
}
