/*
 * Checks that the server returns a non-empty list of available cars. Initialize starts Co_Test,
 * which resets a dummy user, publishes GetListOfAvailableCarsMsg through GameSparksUtil and then
 * calls Pass. An empty list or a failure response calls IntegrationTest.Fail from inside the
 * response callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using Happy.Feedback_;
using Foundation;
using Crashers.IntegrationTests;
using UnityEngine;

namespace Crashers.IntegrationTests
{
    internal class GetListOfAvailableCarsCommandTest : IInitializable
    {
        // ---

        private const string LOG_TAG = "GetAvailableCarsListCommandTest";

        // ---

        private GameSparksIntegrationTestUtil GameSparksUtil;

        public GetListOfAvailableCarsCommandTest(GameSparksIntegrationTestUtil GameSparksUtil)
        {
            this.GameSparksUtil = GameSparksUtil;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");

            TaskManager.StartRoutine(Co_Test());
        }

        // ---

        private IEnumerator Co_Test()
        {
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));
            yield return TaskManager.StartRoutine(GetList());
            IntegrationTest.Pass();
        }

        /// <summary>
        /// Returns the util's coroutine directly instead of wrapping it in another iterator, and
        /// Co_Test yields on it through TaskManager.StartRoutine.
        /// </summary>
        private IEnumerator GetList()
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetListOfAvailableCarsMsg, GetListOfAvailableCarsMsg.Success, GetListOfAvailableCarsMsg.Failure>(
            requestMessage: new GetListOfAvailableCarsMsg(this),
            success: response =>
            {
                if (response.ListOfAvailableCars.Count == 0)
                {
                    IntegrationTest.Fail("List is empty");
                }
            },
            failure: response =>
            {
                IntegrationTest.Fail("Getting list of avilable cars failed");
            });
        }
    }


    /// <summary>
    /// Binds a single shared GameSparksIntegrationTestUtil, plus the test as the IInitializable
    /// that Zenject runs once the container is ready.
    /// </summary>
    public class GetListOfAvailableCarsCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            this.Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
            this.Container.Bind<IInitializable>().ToSingle<GetListOfAvailableCarsCommandTest>();
        }
    }
}
