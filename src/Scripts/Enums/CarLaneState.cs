namespace Crashers {
    public enum CarLaneState
    {
        Center,

        /// <summary>
        /// The vehicle is currently out on the binding on the left or right.
        /// </summary>
        MovingOut,

        /// <summary>
        /// The vehicle is currently moving over the binding to the other race track.
        /// </summary>
        Out,

        /// <summary>
        /// The vehicle is currently out on the other race track and moves back.
        /// </summary>
        MovingIn,

        /// <summary>
        /// In is an alias of Center (both 0), not a fifth state, so a switch cannot list both.
        /// </summary>
        In = Center,
    }
}
