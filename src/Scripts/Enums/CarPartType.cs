namespace Crashers {
	/// <summary>
	/// The values are implicit, so None is 0 and is the default of any unset field. An unset part
	/// therefore reads as already splintered.
	/// </summary>
	public enum CarPartType
    {
        /// <summary>
        /// This part type is used if this part is already splinted into
        /// several small pieces so that no further splintering is needed.
        /// </summary>
        None,

        Window,
        Door,

        /// <summary>
        /// This part is a massive part like engine block.
        /// </summary>
        Heavy,
        Light,
        Bumper,
        Wheel,
        HeavyMetal,
        ThinMetal,

        /// <summary>
        /// Most parts of the cleaver blade are bigger and can
        /// even break walls.
        /// </summary>
        Blade,
        Plastic,
        SmallPlastic
    }
}
