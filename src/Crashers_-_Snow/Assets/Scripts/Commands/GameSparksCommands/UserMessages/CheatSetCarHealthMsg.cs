/*
 * Message naming a car by its id, with nested Success and Failure replies carrying only their
 * sender.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: sets the health of a car (CheatSetCarHealthCommand).
    /// </summary>
    public class CheatSetCarHealthMsg : HappyMessageBase
    {
        /// <summary>
        /// Only the car id travels with the message; no health value is part of it.
        /// </summary>
        public string CarId;

        public CheatSetCarHealthMsg(object sender, string carId) : base(sender)
        {
            CarId = carId;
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
