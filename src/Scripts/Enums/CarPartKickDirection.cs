namespace Crashers {
    /// <summary>
    /// Possible kick directions for parts crush on the road.
    /// </summary>
    public enum CarPartKickDirection
    {
        /// <summary>
        /// The values are implicit, from Up as 0 to Right as 5. Keep this order when adding
        /// directions.
        /// </summary>
        Up,
        Down,
        Forward,
        Backward,
        Left,
        Right
    }
}
