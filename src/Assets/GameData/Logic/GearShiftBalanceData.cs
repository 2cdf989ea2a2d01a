using UnityEngine;
using Happy.Types;

/// <summary>
/// Global timing configuration for Gear Shift reaction.
/// </summary>
public class GearShiftBalanceData : ScriptableObject
{
    public AnimationCurve GearShiftDistributionCurve;

    /// <summary>
    /// Distance from the time the player starts, to the first Gear Shift, (in seconds)
    /// </summary>
    public float DistanceToFirstActionMoment;

    /// <summary>
    /// This is a portion of the interval between Gear Shifts.
    /// Distance between the last Gear Shift and CENTER (in seconds)
    /// </summary>
    public float DistanceLastActionMomentToCenter;

    public float IntervalDistance;

    /// <summary>
    /// GearShiftHandler divides Start by the distance between action moments for the bound before a
    /// shift. It divides End by the negated distance for the bound after the shift.
    /// </summary>
    public Range GoodReactionRange;

    public Range PerfectReactionRange;

    /// <summary>
    /// Widest distance before a shift that still counts as Early, in the same units as the reaction
    /// ranges.
    /// </summary>
    public float GearShiftIsTriggerableRange;

    /// <summary>
    /// The "reward" received from hitting a good Gear Shift
    /// </summary>
    public float GoodBoostAmount;

    /// <summary>
    /// The "reward" received from hitting a perfect Gear Shift
    /// </summary>
    public float PerfectBoostAmount;

    /// <summary>
    /// How many seconds the boost will be visible/awarded
    /// </summary>
    public float BoostDuration;

}
