/*
 * Grades a gear shift's timing; None, value zero, is the default.
 */
namespace Crashers {
    public enum GearShiftTiming
    {
        None,
        Perfect,
        Good,
        Early,
        Late,
    }
}
