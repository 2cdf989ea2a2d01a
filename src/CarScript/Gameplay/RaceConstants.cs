namespace Crashers
{
    /// <summary>
    /// Constants of the race shared by its parts.
    /// </summary>
    public static class RaceConstants
    {
        /// <summary>
        /// Transition ids of the player car's CarAnimation (the order of CarAnimationSettings.Transitions).
        /// </summary>
        public static class TransitionId
        {
            public const int Idle = (int)CarAninmationTransitions.Idle;
        }
    }
}
