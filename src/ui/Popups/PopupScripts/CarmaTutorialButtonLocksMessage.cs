using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Locks or unlocks the top bar's buttons during the carma tutorial.
    /// </summary>
    public class CarmaTutorialButtonLocksMessage : HappyMessageBase
    {
        /// <summary>
        /// True locks the buttons, false unlocks them again.
        /// </summary>
        public bool LockButtons;

        public CarmaTutorialButtonLocksMessage(object sender, bool lockButtons) : base(sender)
        {
            LockButtons = lockButtons;
        }
    }
}
