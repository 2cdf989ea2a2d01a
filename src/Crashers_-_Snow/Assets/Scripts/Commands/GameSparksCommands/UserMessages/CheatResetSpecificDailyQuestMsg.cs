/*
 * Message paired with nested Success and Failure replies, the shape that
 * Co_PublishMessageAndAwaitResponse takes as its type arguments; neither reply carries data.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: resets a daily quest.
    /// </summary>
    public class CheatResetSpecificDailyQuestMsg : HappyMessageBase
    {
        /// <summary>
        /// Position of the quest among the daily quests, stored as given, with no range check.
        /// </summary>
        public int DailyQuestIndex;

        public CheatResetSpecificDailyQuestMsg(object sender, int dailyQuestIndex) : base(sender)
        {
            DailyQuestIndex = dailyQuestIndex;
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
