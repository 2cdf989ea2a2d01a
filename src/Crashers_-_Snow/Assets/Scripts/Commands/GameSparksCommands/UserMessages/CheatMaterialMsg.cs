/*
 * Message holding a map of material amounts, with nested Success and Failure replies that carry
 * only their sender.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: adds materials (material id: amount).
    /// </summary>
    public class CheatMaterialMsg : HappyMessageBase
    {
        /// <summary>
        /// The dictionary is stored by reference, so changing it after the message is built changes
        /// what the message carries.
        /// </summary>
        public Dictionary<string, int> Materials;

        public CheatMaterialMsg(object sender, Dictionary<string, int> materials) : base(sender)
        {
            Materials = materials;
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
