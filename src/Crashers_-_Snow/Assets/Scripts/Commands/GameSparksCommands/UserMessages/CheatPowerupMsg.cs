/*
 * Message holding a map of power-up amounts, with nested Success and Failure replies that carry
 * only their sender.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: adds power-ups (power-up id: amount).
    /// </summary>
    public class CheatPowerupMsg : HappyMessageBase
    {
        /// <summary>
        /// The dictionary is stored by reference, so changing it after the message is built changes
        /// what the message carries.
        /// </summary>
        public Dictionary<string, int> Powerups;

        public CheatPowerupMsg(object sender, Dictionary<string, int> powerups) : base(sender)
        {
            Powerups = powerups;
        }

        public class Success : HappyMessageBase
        {
            public Success(object sender) : base(sender)
            {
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
