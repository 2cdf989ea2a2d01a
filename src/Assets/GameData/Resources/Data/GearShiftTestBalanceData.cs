/*
 * Test balance data that sets every timing and boost field to fixed numbers in its constructor.
 */
using UnityEngine;
using Happy.Types;

/// <summary>
/// Global timing configuration for Gear Shift reaction.
/// </summary>
public class GearShiftTestBalanceData : GearShiftBalanceData
{
  public GearShiftTestBalanceData()
  {
    DistanceToFirstActionMoment = 100f;
    DistanceLastActionMomentToCenter = 50f;
    IntervalDistance = 160f;
    // Start is used on the approaching side and End on the passed side of the shift point.
    GoodReactionRange = new Range(12.5f, 7.5f); 
    PerfectReactionRange = new Range(7.5f, 5.0f); 
    GoodBoostAmount = 335; 
    PerfectBoostAmount = 835f; 
    BoostDuration = 0.2f;
    GearShiftIsTriggerableRange = 35f;
  }
}
