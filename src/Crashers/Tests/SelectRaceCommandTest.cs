/*
 * Logs in and resets a dummy user, then publishes a race selection for a fixed location, zone and
 * race id. The failure callback fails the test, and Pass is called once the message coroutine
 * returns.
 */
using System.Collections;
using Zenject;
using Foundation;
using Happy.Feedback_;

namespace Crashers.IntegrationTests
{
	class SelectRaceCommandTest : IInitializable
	{
        const string LOG_TAG = "SelectRaceCommandTest";

		GameSparksIntegrationTestUtil GameSparksUtil;

        public SelectRaceCommandTest(GameSparksIntegrationTestUtil GameSparksUtil)
		{
			this.GameSparksUtil = GameSparksUtil;
		}

		public void Initialize()
		{
            Feedback.Log(LOG_TAG, "Initializing");
            TaskManager.StartRoutine(Co_Test());
		}

		IEnumerator Co_Test()
		{
			yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser());

            // These fixed ids are passed unchanged into SelectRaceMsg. The race id here is the
            // zone id followed by the location id.
            string locationId = "GrindLocationEasy";
            string zoneId = "Middle";
            string raceId = "MiddleGrindLocationEasy";

            yield return TaskManager.StartRoutine(SelectRace(locationId, zoneId, raceId));

            IntegrationTest.Pass();
		}

        IEnumerator SelectRace(string locationId, string zoneId, string raceId)
        {
            // The success callback is empty, so reaching Pass only needs a response to arrive.
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse( new SelectRaceMsg(this, locationId, zoneId, raceId), delegate(SelectRaceMsg.Success response) {
            }, delegate(SelectRaceMsg.Failure response) {
                IntegrationTest.Fail("SelectRace failed");
            } );
        }
	}	
}
