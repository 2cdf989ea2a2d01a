using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// An interactable is the next one ahead of the car.
    /// </summary>
    public class InteractableIsNextMessage : HappyMessageBase
    {
        public InteractableData Interactable;

        public InteractableIsNextMessage(object sender, InteractableData interactable) : base(sender)
        {
            Interactable = interactable;
        }
    }
}
