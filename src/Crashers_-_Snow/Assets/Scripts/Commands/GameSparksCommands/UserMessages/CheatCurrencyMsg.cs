/*
 * Message holding currency amounts and an action name, with nested Success and Failure replies
 * that carry only their sender.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: changes the player's currency (ActionType "Add" or "RemoveAll").
    /// </summary>
    public class CheatCurrencyMsg : HappyMessageBase
    {
        public Currency Currency;
        /// <summary>
        /// The constructor stores the currency and the action name exactly as given, checking
        /// neither.
        /// </summary>
        public string ActionType;

        public CheatCurrencyMsg(object sender, Currency currency, string actionType) : base(sender)
        {
            Currency = currency;
            ActionType = actionType;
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
