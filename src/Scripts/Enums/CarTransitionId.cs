namespace Crashers {
    /// <summary>
    /// Idle is 0, so an unset transition field defaults to Idle.
    /// </summary>
    public enum CarTransitionId
    {
        /// <summary>
        /// This transition is currently used whenever the car is not audible.
        /// </summary>
        Idle,
        LaneShiftOut,
        LaneShiftIn,
    }
}
