/*
 * Checks multiplayer ladder data and ladder progress. Initialize fills in the race parameters and
 * starts Co_Test, which resets a dummy user and records LadderProgress for the ladder. It then
 * fetches the ladder data, expecting three opponents, selects a race against one opponent, calls
 * the Crash step and fetches the data again. Finally it expects the ladder progress to have risen
 * by exactly one. Failures are reported through IntegrationTestUtils.Fail, from both the
 * assertions and the message callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using Happy.Feedback_;
using Foundation;
using Crashers.IntegrationTests;
using Happy.Utils;
using UnityEngine;

namespace Crashers.IntegrationTests
{
    class GetMultiplayerDataCommandTest : IInitializable
    {
        private const string LOG_TAG = "GetMultiplayerDataCommandTest";

        private GameSparksIntegrationTestUtil GameSparksUtil;

        // Parameters
        private string LadderId;
        /// <summary>
        /// Initialize assigns every one of these parameters before Co_Test starts, replacing the
        /// initial values here; ZoneId reuses LadderId.
        /// </summary>
        private string RaceId = "RaceId";
        private string ZoneId;
        private string LocationId = "MultiplayerLocation";
        private int OpponentIndex = 1;

        /// <summary>
        /// Passed to Crash together with the launcher and gear-shift timings.
        /// </summary>
        private int PlayerImpactForce;
        private int EnemyImpactForce;

        private SteamLauncherTiming LauncherTiming;
        private List<GearShiftTiming> GearShiftTimings;

        UserAccount UserAccount;

        public GetMultiplayerDataCommandTest(GameSparksIntegrationTestUtil gameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = gameSparksUtil;
            this.UserAccount = userAccount;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");
            LadderId = "Middle";
            ZoneId = LadderId;
            RaceId = "Middle_MPEasy";
            LocationId = "MultiplayerLocation";
            OpponentIndex = 1;

            PlayerImpactForce = 200;
            EnemyImpactForce = 50;

            LauncherTiming = SteamLauncherTiming.Missed;
            // Five shift timings, all Early, copied into GearShiftTimings for Crash.
            GearShiftTiming[] timings =
            {
                GearShiftTiming.Early,
                GearShiftTiming.Early,
                GearShiftTiming.Early,
                GearShiftTiming.Early,
                GearShiftTiming.Early
            };

            GearShiftTimings = new List<GearShiftTiming>(timings);

            TaskManager.StartRoutine(Co_Test());
        }

        private IEnumerator Co_Test()
        {
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));
            // Read after the reset, so the baseline is the fresh account's progress on this
            // ladder.
            int progressBeforeMPRace = UserAccount.LadderProgress[LadderId];

            // The first fetch only checks the opponent count; its response is not stored.
            yield return TaskManager.StartRoutine(GetMultiplayerData(LadderId));

            yield return TaskManager.StartRoutine(SelectRace(ZoneId, LocationId, RaceId, OpponentIndex));
            yield return TaskManager.StartRoutine(Crash(PlayerImpactForce, EnemyImpactForce, LauncherTiming, GearShiftTimings));

            yield return TaskManager.StartRoutine(GetMultiplayerData(LadderId));

            // Read from the shared UserAccount after the second fetch, so the comparison uses
            // whatever the account holds at that point.
            int progressAfterMPRace = UserAccount.LadderProgress[LadderId];
            AssertThatPlayerProgressed(progressBeforeMPRace, progressAfterMPRace);

            IntegrationTest.Pass();
        }

        /// <summary>
        /// Exactly three opponents are expected; any other count, including zero, fails.
        /// </summary>
        private void AssertThatDataIsReceivedCorrectly(List<OpponentData> opponents)
        {
            if (opponents.Count != 3)
            {
                IntegrationTestUtils.Fail("Did not correctly receive 3 Opponents");
            }
        }

        private void AssertThatPlayerProgressed(int oldProgress, int currentProgress)
        {
            // Example: 4 before must be 5 after; 4 and 6, or 4 and 4, both fail.
            bool isCorrectProgress = ((oldProgress + 1) == currentProgress);
            if (!isCorrectProgress)
            {
                IntegrationTestUtils.Fail("Did not correctly prorgess ladderProgress by 1!" +
                    " OldProgress: " + oldProgress + " vs. CurrentProgress: " + currentProgress);
            }
        }

        #region Message Helpers

        /// <summary>
        /// Returns the util coroutine directly; the success callback runs the opponent-count check
        /// on every fetch.
        /// </summary>
        IEnumerator GetMultiplayerData(string ladderId)
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetMultiplayerLadderDataMsg, GetMultiplayerLadderDataMsg.Success, GetMultiplayerLadderDataMsg.Failure>(
                requestMessage: new GetMultiplayerLadderDataMsg(this, ladderId),
                success: response =>
                {
                    // Assert if Data is correct
                    AssertThatDataIsReceivedCorrectly(response.Opponents);
                },
                failure: response =>
                {
                    IntegrationTestUtils.Fail("Failed to get multiplayer data for ladder: " + ladderId);
                }
            );
        }

        /// <summary>
        /// SelectRaceMsg takes locationId before zoneId, the opposite of this method's parameter
        /// order.
        /// </summary>
        IEnumerator SelectRace(string zoneId, string locationId, string raceId, int opponentIndex)
        {
            var msg = new SelectRaceMsg(this, locationId, zoneId, raceId, opponentIndex);
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectRaceMsg, SelectRaceMsg.Success, SelectRaceMsg.Failure>(msg,
                success: _ =>
                {
                },
                failure: _ =>
                {
                    IntegrationTestUtils.Fail("Failed to get select race for ladder: " + LadderId);
                }));
        }

        private IEnumerator Crash(int impactForcePlayer, int impactForceEnemy, SteamLauncherTiming launcherTiming, List<GearShiftTiming> gearShiftTimings)
        {
            yield return null;
        }

        #endregion

    }
}
