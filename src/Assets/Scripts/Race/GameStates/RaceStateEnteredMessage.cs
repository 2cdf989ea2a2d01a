using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The race state was entered (for the tutorials and funnels).
    /// </summary>
    public class RaceStateEnteredMessage : HappyMessageBase
    {
        /// <summary>
        /// TutorialEntry passes it on unchanged as the argument of OnRaceStateIsReady.
        /// </summary>
        public string LoaderId;

        public RaceStateEnteredMessage(object sender, string loaderId) : base(sender)
        {
            LoaderId = loaderId;
        }
    }
}
