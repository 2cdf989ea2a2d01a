/*
 * Defines the leaderboard request and its replies. The request names a leaderboard, maps that name
 * to a data name, and carries paging options; Success returns rows as Entry structs and Failure
 * carries nothing. The map must resolve in the constructor, so only its six keys yield a request.
 */
using System;
using System.Collections.Generic;
using Happy.Messages;

namespace Crashers
{
    public class LeaderboardRequestMsg : HappyMessageBase
    {
        public string Name; // Name of leaderboard to Request
        public string DataName; // Name of data tied to the leaderboard

        public struct Entry
        {
            public long Rank;
            public string Name;
            public long Score;
            public string Player;
        }

        public class Success : HappyMessageBase
        {
            public List<Entry> Table;

            public Success(object sender, List<Entry> table) : base(sender)
            {
                Table = table;
            }
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender)
                : base(sender)
            {
            }
        }

        public static void _ForceAoT() 
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<LeaderboardRequestMsg>(new LeaderboardRequestMsg(null, String.Empty));
            messenger.Publish<Success>(new Success(null, null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<LeaderboardRequestMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        /// <summary>
        /// Defaults are Count 10, Offset 0 and AroundMe true; callers change them after
        /// construction.
        /// </summary>
        public long Count = 10;
        public long Offset;
        public bool AroundMe = true;

        enum LeaderboardType
        {
            ImpactForce,
            MaximumEarnings,
            PedKills,
            TotalEarnings,
            WinningStreak,
            Wins
        }

        /// <summary>
        /// Keys match the LeaderboardType member names; two values differ from their keys,
        /// "PedKills" mapping to "PeddKilled" and "Wins" to "Win". As a field initializer it is
        /// filled before the constructor body reads it.
        /// </summary>
        Dictionary<string, string> DataNames = new Dictionary<string, string>()
        {
            {"ImpactForce", "ImpactForce"},
            {"MaximumEarnings", "MaximumEarnings"},
            {"PedKills", "PeddKilled"},
            {"TotalEarnings", "TotalEarnings"},
            {"WinningStreak", "WinningStreak"},
            {"Wins", "Win"}
        };

        public LeaderboardRequestMsg(object sender, string LeaderboardName) : base(sender)
        {
            Name = LeaderboardName;
            // Example: "Wins" gives Name "Wins" and DataName "Win"; a name not in DataNames throws
            // KeyNotFoundException, and null throws ArgumentNullException.
            DataName = DataNames[LeaderboardName];
        }
    }
}
