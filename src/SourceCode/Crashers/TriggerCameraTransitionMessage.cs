using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Plays a transition of the race camera, mirrored or not.
    /// </summary>
    public class TriggerCameraTransitionMessage : HappyMessageBase
    {
        public int TransitionId;
        public bool PlayMirrored;

        /// <summary>
        /// Both values are kept as given; the id gets no range check here.
        /// </summary>
        public TriggerCameraTransitionMessage(object sender, int transitionId, bool playMirrored) : base(sender)
        {
            TransitionId = transitionId;
            PlayMirrored = playMirrored;
        }
    }
}
