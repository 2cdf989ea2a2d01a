/*
 * Checks that buying a multiplayer ticket with hard currency raises the dummy user's ticket count
 * by exactly one. Initialize starts Co_Test on TaskManager and returns without waiting for it.
 * Co_Test logs in and resets the dummy user, buys once, and then reads the baseline. It buys again
 * and reads the count a second time. Each purchase goes through
 * GameSparksUtil.Co_PublishMessageAndAwaitResponse, which takes a success callback and a failure
 * callback. Both counts come from the injected UserAccount, so the check depends on that object
 * holding the server's result once the purchase response has arrived.
 */
using System.Collections;
using Foundation;
using Happy.Feedback_;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    class BuyMultiplayerTicketCommandTest : IInitializable
    {
        /// <summary>
        /// Tag that Feedback.Log uses to label this class's log lines.
        /// </summary>
        const string LOG_TAG = "GetMultiplayerDataCommandTest";

        GameSparksIntegrationTestUtil GameSparksUtil;

        /// <summary>
        /// Set in Initialize and read only by the failure message in SelectRace.
        /// </summary>
        string LadderId;

        UserAccount UserAccount;

        public BuyMultiplayerTicketCommandTest(GameSparksIntegrationTestUtil gameSparksUtil, UserAccount userAccount)
        {
            GameSparksUtil = gameSparksUtil;
            UserAccount = userAccount;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");

            LadderId = "Middle";

            // Co_Test runs as a TaskManager routine, so Initialize returns before the test
            // finishes.
            TaskManager.StartRoutine(Co_Test());
        }

        IEnumerator Co_Test()
        {
            //Login
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser());

            // The baseline is read after this first purchase, so only the second purchase below is
            // measured.
            yield return TaskManager.StartRoutine(BuyTicket());

            var ticketsBeforeBuy = UserAccount.MultiplayerTickets.Amount;

            //Buy Multiplayer Ticket
            yield return TaskManager.StartRoutine(BuyTicket());

            var ticketsAfterBuy = UserAccount.MultiplayerTickets.Amount;
            
            //Validate 
            AssertThatGainedTicket(ticketsBeforeBuy, ticketsAfterBuy);

            IntegrationTest.Pass();
        }


        /// <summary>
        /// Passes only when the count rose by exactly one. For example, 3 then 4 passes, while 3
        /// then 3 or 3 then 5 fails.
        /// </summary>
        void AssertThatGainedTicket(int ticketsBeforeBuy, int ticketsAfterBuy)
        {
            if (ticketsBeforeBuy + 1 != ticketsAfterBuy)
            {
                IntegrationTestUtils.Fail("Did not correctly buy MPTicker. Old Amount " + ticketsBeforeBuy + " vs. new amount: " + ticketsAfterBuy);
            }
        }

        /// <summary>
        /// Returns the helper's enumerator without starting it, so a caller must run it through
        /// TaskManager.StartRoutine. A success response is accepted without any check.
        /// </summary>
        IEnumerator GetMultiplayerData(string ladderId)
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetMultiplayerLadderDataMsg, GetMultiplayerLadderDataMsg.Success, GetMultiplayerLadderDataMsg.Failure>(new GetMultiplayerLadderDataMsg(this, ladderId),
                            (response) =>
                            {
                            },
                            (response) =>
                            {
                                IntegrationTestUtils.Fail("Failed to get multiplayer data for ladder: " + ladderId);
                            });
        }

        /// <summary>
        /// Passes locationId before zoneId to SelectRaceMsg, which is the reverse of this method's
        /// own parameter order.
        /// </summary>
        IEnumerator SelectRace(string zoneId, string locationId, string raceId, int opponentIndex)
        {
            var selectRaceMsg = new SelectRaceMsg(this, locationId, zoneId, raceId, opponentIndex);

            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectRaceMsg, SelectRaceMsg.Success, SelectRaceMsg.Failure>(selectRaceMsg,
            /*Success*/(_) =>
            {

            },
            /*Failure*/(_) =>
            {
                IntegrationTestUtils.Fail("Failed to get select race for ladder: " + LadderId);
            }));

            yield break;
        }

        /// <summary>
        /// Waits one frame and ends. None of its arguments are read.
        /// </summary>
        IEnumerator Crash(int impactForcePlayer, int impactForceEnemy, SteamLauncherTiming launcherTiming, System.Collections.Generic.List<GearShiftTiming> gearShiftTimings)
        {
            yield return null;
        }

        /// <summary>
        /// Pays with hard currency and returns the enumerator unstarted, like GetMultiplayerData.
        /// The success callback does nothing, and only a failure response is reported.
        /// </summary>
        IEnumerator BuyTicket()
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyMultiplayerTicketMsg, BuyMultiplayerTicketMsg.Success, BuyMultiplayerTicketMsg.Failure>(new BuyMultiplayerTicketMsg(this, CurrencyId.HardCurrency),
                            /*Success*/
                            (response) =>
                            {
                            },
                            /*Failure*/
                            (response) =>
                            {
                                IntegrationTestUtils.Fail("Failed to buy ticket!");
                            });
        }
    }
}
