namespace Crashers {
    /// <summary>
    /// The values are implicit, so PreCrash is 0 and End is 8. Inserting a member shifts every
    /// later number.
    /// </summary>
    public enum CarCrashStateId
    {
        /// <summary>
        /// Phase of the crash which happens before the crash itself,
        /// e.g. cars accelerate or cars stop.
        /// </summary>
        PreCrash,

        /// <summary>
        /// Short induction phase to prepare the actual crash animation.
        /// </summary>
        Initialize,

        /// <summary>
        /// Phase where we play slow-motion around the actual collision event.
        /// </summary>
        WaitForContact,

        /// <summary>
        /// Phase in which we wait until the crash has its complete
        /// full impact, e.g. until the crash animation is complete.
        /// </summary>
        WaitForCollision,

        Collision,
        LoserKick, 
        WinnerKick,
        Pose,
        End
    }
}
