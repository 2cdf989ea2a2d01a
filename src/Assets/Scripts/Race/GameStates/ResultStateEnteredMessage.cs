using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The race result state was entered (for the tutorials).
    /// </summary>
    public class ResultStateEnteredMessage : HappyMessageBase
    {
        /// <summary>
        /// TutorialEntry passes it on unchanged as the argument of OnResultStateIsReady.
        /// </summary>
        public string LoaderId;

        public ResultStateEnteredMessage(object sender, string loaderId) : base(sender)
        {
            LoaderId = loaderId;
        }
    }
}
