using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The car hit (or missed) an interactable on the track.
    /// </summary>
    public class InteractableHitMessage : HappyMessageBase
    {
        public InteractableData Interactable;
        public InteractableHitTiming HitTiming;

        public InteractableType InteractableType { get { return Interactable.Type; } }

        public InteractableHitMessage(object sender, InteractableData interactable, InteractableHitTiming hitTiming) : base(sender)
        {
            Interactable = interactable;
            HitTiming = hitTiming;
        }
    }
}
