/*
 * One numeric point of a gear shift curve; CarStats sums these.
 */
namespace Crashers
{

    public class GearShiftCurvePoint
    {
        public float Value;
    }
}
