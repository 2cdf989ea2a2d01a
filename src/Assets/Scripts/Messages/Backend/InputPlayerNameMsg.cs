/*
 * Defines the messages for submitting a chosen player name. The request carries the name through a
 * property with a private setter, while Success and Failure carry only their senders, so a
 * subscriber to either reply learns the outcome but not which name it concerned.
 */
using Happy.Messages;

namespace Crashers
{
    public class InputPlayerNameMsg : HappyMessageBase
    {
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

        public static void _ForceAoT()
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<InputPlayerNameMsg>(new InputPlayerNameMsg(null, null));
            messenger.Publish<Success>(new Success(null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<InputPlayerNameMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        /// <summary>
        /// The name is stored as given; null or empty names are not rejected here.
        /// </summary>
        public InputPlayerNameMsg(object sender, string chosenPlayerName) : base(sender)
        {
            ChosenPlayerName = chosenPlayerName;
        }

        /// <summary>
        /// this is the data available to all systems reacting to the message
        /// </summary>
        public string ChosenPlayerName { get; private set; }
    }
}
