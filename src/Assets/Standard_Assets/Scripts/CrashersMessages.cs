/*
 * Defines messages sent over the Happy message hub. Each one derives from HappyMessageBase, which
 * receives the sender, and adds a few public payload fields set once in the constructor. They
 * cover AI feedback on impact-force bonuses, gear-shift timing and power-up timing, plus arena
 * loading changes and arena state entry.
 */
using Foundation;
using Happy.Messages;

namespace Crashers
{
    public class AIImpactForceBonusMessage : HappyMessageBase
	{
        /// <summary>
        /// Public fields, so any subscriber can read them and can also change them.
        /// </summary>
        public float Amount;
        public ImpactForceSource Source;

        public AIImpactForceBonusMessage(object sender, float amount, ImpactForceSource source) : base(sender)
        {
            Amount = amount ;
            Source = source;
        }
    }

    public class AIGearShiftTimingMessage : HappyMessageBase
    {
        public GearShiftTiming Timing ;

        public AIGearShiftTimingMessage(object sender, GearShiftTiming timing) : base(sender)
        {
            Timing = timing;
        }
    }

    public class AIPowerupTimingMessage : HappyMessageBase
    {
        public InteractableHitTiming Timing;
        public float BoostValue;
        /// <summary>
        /// Stores the hit timing together with the boost value in one message.
        /// </summary>
        public AIPowerupTimingMessage(object sender, InteractableHitTiming timing, float boostValue) : base(sender)
        {
            this.BoostValue = boostValue;
            Timing = timing;
        }
    }

	public class ArenaLoadingStateChangedMsg : HappyMessageBase
    {
        /// <summary>
        /// Copied from newLoadingState, so its meaning is whatever the publisher passes.
        /// </summary>
        public bool LoadingFinished;
        public ArenaLoadingStateChangedMsg(object sender, bool newLoadingState) : base(sender)
        {
            LoadingFinished = newLoadingState;
        }
    }
    
    public class ArenaOverviewStateEnteredMessage : HappyMessageBase
    {
        /// <summary>
        /// Carries no payload; the message type alone is the signal.
        /// </summary>
        public ArenaOverviewStateEnteredMessage(object sender) : base(sender)
        { }
    }

    public class ArenaStateEnteredMessage : HappyMessageBase
    {
        public string LoaderId;
        public ArenaStateEnteredMessage(object sender, string loaderId) : base(sender)
        {
            LoaderId = loaderId;
        }
    }
}
