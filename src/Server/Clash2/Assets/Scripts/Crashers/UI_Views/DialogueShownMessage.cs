using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// A story dialogue text was shown.
    /// </summary>
    public class DialogueShownMessage : HappyMessageBase
    {
        /// <summary>
        /// The id of the dialogue text that was shown, as given.
        /// </summary>
        public string TextId;

        public DialogueShownMessage(object sender, string textId) : base(sender)
        {
            TextId = textId;
        }
    }
}
