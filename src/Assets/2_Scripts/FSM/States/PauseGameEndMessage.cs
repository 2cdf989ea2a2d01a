using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The race is paused (Pause) or goes on.
    /// </summary>
    public class PauseGameEndMessage : HappyMessageBase
    {
        /// <summary>
        /// True when the race pauses, false when it goes on again.
        /// </summary>
        public bool Pause;

        public PauseGameEndMessage(object sender, bool pause) : base(sender)
        {
            Pause = pause;
        }
    }
}
