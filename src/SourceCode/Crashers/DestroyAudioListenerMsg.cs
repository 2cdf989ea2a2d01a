using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The audio controller has its own listener: other audio listeners go.
    /// </summary>
    public class DestroyAudioListenerMsg : HappyMessageBase
    {
        /// <summary>
        /// No payload: the message type alone says what to do.
        /// </summary>
        public DestroyAudioListenerMsg(object sender) : base(sender)
        {
        }
    }
}
