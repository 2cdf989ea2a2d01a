/*
 * Defines the messages for loading a multiplayer ladder. The request names the ladder by LadderId,
 * Success returns the player's progress, place, crate flag, opponent list and ticket info, and
 * Failure carries only its sender. Nothing here ties a reply to its request beyond the message
 * type.
 */
using Happy.Messages;
using UnityEngine;
using GameSparks.Core;
using System.Collections.Generic;
using GameSparks.Api.Messages;

namespace Crashers
{
    public class GetMultiplayerLadderDataMsg : HappyMessageBase 
    {
        /// <summary>
        /// Set by the constructor, but the field stays public and writable afterwards; null is
        /// accepted.
        /// </summary>
        public string LadderId;

        public class Success : HappyMessageBase
        {
            public int LadderProgress;
            public int LadderPlace;
            public bool MysteryCrateAvailable;
            public List<OpponentData> Opponents;
            public MultiplayerTicketInfo MPTickets;

            /// <summary>
            /// Parameters arrive in a different order from the assignments below, but each lands in
            /// its matching field. No range or null checks are made, so -1 values and null lists
            /// pass straight through.
            /// </summary>
            public Success(object sender, 
                int ladderProgress,     
                int ladderPlace,
                bool crateAvailable,
                List<OpponentData> opponents,
                MultiplayerTicketInfo mpTickets
                )
                : base(sender)
            {
                this.LadderProgress = ladderProgress;
                this.LadderPlace = ladderPlace;
                this.MysteryCrateAvailable = crateAvailable;
                this.MPTickets = mpTickets;
                this.Opponents = opponents;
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
            messenger.Publish<GetMultiplayerLadderDataMsg>(new GetMultiplayerLadderDataMsg(null, null));
            messenger.Publish<Success>(new Success(null, -1, -1, false, null, null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<GetMultiplayerLadderDataMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public GetMultiplayerLadderDataMsg(object sender, string ladderId) : base(sender)
        {
            this.LadderId = ladderId;
        }
    }
}
