namespace Crashers {

    /// <summary>
    /// Indicates the distance from the current pos with the frequency
    /// for the player to shift a gear.
    /// </summary>
    public enum GearShiftDistanceIndicator
    {
        /// <summary>
        /// None is 0, the default of any unset indicator value.
        /// </summary>
        None,
        Far,
        Close,
        Closer,
        Perfect,
        Missed,
        ShiftNow
    }
}
