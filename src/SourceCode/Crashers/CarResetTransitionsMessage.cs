using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The car's animation goes back to its idle transitions.
    /// </summary>
    public class CarResetTransitionsMessage : HappyMessageBase
    {
        /// <summary>
        /// Carries nothing but the sender; receivers reset on arrival alone.
        /// </summary>
        public CarResetTransitionsMessage(object sender) : base(sender)
        {
        }
    }
}
