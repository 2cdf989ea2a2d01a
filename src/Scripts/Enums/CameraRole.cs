namespace Crashers {
    /// <summary>
    /// All possible roles the 3D Camera can take on.
    /// </summary>
    public enum CameraRole
    {
        /// <summary>
        /// The camera is currently not bound to a logic station.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that the camera is currently moving over a
        /// racing track to follow an opponent.
        /// </summary>
        FollowCamera = 1,

        /// <summary>
        /// The camera is currently rotating around the crash site
        /// of two colliding opponents.
        /// </summary>
        CrashCamera = 2,

        /// <summary>
        /// Numbers are set explicitly, so reordering members does not change them. A new role needs
        /// an unused number, not the next position.
        /// </summary>
        UI_Hideout = 3,

        UI_CarDealer = 4,

        UI_ZoneMap = 5,

        /// <summary>
        /// Indicates that the camera is showing the car porn of the player opponent.
        /// </summary>
        CarPornPlayer = 6,

        /// <summary>
        /// Indicates that the camera is showing the car porn of the enemy opponent.
        /// </summary>
        CarPornEnemy = 7,

        /// <summary>
        /// The camera is currently deactivated.
        /// </summary>
        ClearCamera = 8,
    }
}
