namespace Crashers {
    /// <summary>
    /// All possible car modes.
    /// </summary>
    public enum CarStrategyId
    {
        /// <summary>
        /// Car is hiding.
        /// </summary>
        None = 0,

        /// <summary>
        /// Car is hideout (car needed for ui).
        /// </summary>
        Hideout = 1,

        /// <summary>
        /// Car is showing to camera.
        /// </summary>
        CarPorn = 2,

        /// <summary>
        /// Car is waiting at start of a race.
        /// </summary>
        CountDown = 3,

        /// <summary>
        /// Car is racing.
        /// </summary>
        Race = 4,

        /// <summary>
        /// Car is crashing into another car.
        /// </summary>
        Crash = 5,

        /// <summary>
        /// Car is entering a lane change and waiting for it to happen.
        /// </summary>
        LaneShiftSetup = 6
    }
}
