/*
 * Defines the messages for logging the start of a race. The request carries the RaceData, Success
 * returns the player's health data, and Failure returns the health data together with the raw
 * LogEventResponse, so health data comes back from either outcome, though in Failure it may be
 * null.
 */
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Crashers
{
    public class LogRaceStartMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public PlayerHealthData PlayerHealth;

            public Success(object sender, PlayerHealthData PlayerHealth) : base(sender)
            {
                this.PlayerHealth = PlayerHealth;
            }
        }

        public class Failure : HappyMessageBase
        {
            public PlayerHealthData PlayerHealth;
            public LogEventResponse response;

            /// <summary>
            /// Both arguments are stored as given and may be null, as _ForceAOT passes null for
            /// each.
            /// </summary>
            public Failure(object sender, PlayerHealthData PlayerHealth, LogEventResponse response) : base(sender)
            {
                this.PlayerHealth = PlayerHealth;
                this.response = response;
            }
        }

        public static void _ForceAOT()
        {
            HappyMessengerHub messenger = null;

            messenger.Publish<LogRaceStartMsg>(new LogRaceStartMsg(null, null));
            messenger.Publish<Success>(new Success(null, new PlayerHealthData()));
            messenger.Publish<Failure>(new Failure(null, null, null));

            messenger.Subscribe<LogRaceStartMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public RaceData Race;

        public LogRaceStartMsg(object sender, RaceData race) : base(sender)
        {
            Race = race;
        }
    }
}
