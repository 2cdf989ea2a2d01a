/*
 * A hub message carrying the amount of impact force gained and its source; UI_Ingame re-raises
 * both as its OnImpactForceBonus event.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The player's car gained impact force.
    /// </summary>
    public class ImpactForceBonusMessage : HappyMessageBase
    {
        public float Amount;
        public ImpactForceSource Source;

        public ImpactForceBonusMessage(object sender, float amount, ImpactForceSource source) : base(sender)
        {
            Amount = amount;
            Source = source;
        }
    }
}
