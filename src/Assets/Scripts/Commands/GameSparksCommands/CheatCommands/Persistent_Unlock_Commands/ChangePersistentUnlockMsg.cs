using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Adds or removes one of the player's unlocks on the server (ChangePersistentUnlockCommand).
    /// </summary>
    public class ChangePersistentUnlockMsg : HappyMessageBase
    {
        /// <summary>
        /// Sent and answered by name: the server answers PERSISTENT for an unlock it keeps.
        /// </summary>
        public enum PersistentUnlockChangeType
        {
            Add,
            Remove,
            PERSISTENT
        }

        public string UnlockId;
        public PersistentUnlockChangeType Type;

        public ChangePersistentUnlockMsg(object sender, string unlockId, PersistentUnlockChangeType type) : base(sender)
        {
            UnlockId = unlockId;
            Type = type;
        }

        public class Success : HappyMessageBase
        {
            public string UnlockId;

            public Success(object sender, string unlockId) : base(sender)
            {
                UnlockId = unlockId;
            }
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender) : base(sender)
            {
            }
        }
    }
}
