/*
 * Checks zone data from two sources. After a dummy-user reset, Co_Test asserts that the injected
 * IBalanceDataProvider holds non-null, non-empty ZoneBalanceData. It then sends GetZonesDataMsg
 * and fails if the request fails or the response's Zones is null or empty, and calls Pass at the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using Happy.Feedback_;
using Foundation;
using Happy.Utils;
using UnityEngine;
using Happy.Database;

namespace Crashers.IntegrationTests
{
    class GetZonesDataCommandTest : IInitializable
    {
        private const string LOG_TAG = "GetZoneDataCommandTest";

        GameSparksIntegrationTestUtil GameSparksUtil;
        private IBalanceDataProvider BalanceDataProvider;

        public GetZonesDataCommandTest(GameSparksIntegrationTestUtil gameSparksUtil, IBalanceDataProvider balanceDataProvider)
        {
            this.GameSparksUtil = gameSparksUtil;
            this.BalanceDataProvider = balanceDataProvider;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");
            TaskManager.StartRoutine(Co_Test());
        }

        private IEnumerator Co_Test()
        {
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));

            CheckZoneBalanceData();

            yield return TaskManager.StartRoutine(TestGetZonesData());

            IntegrationTest.Pass();
        }

        private IEnumerator TestGetZonesData()
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<GetZonesDataMsg, GetZonesDataMsg.Success, GetZonesDataMsg.Failure>(
            requestMessage: new GetZonesDataMsg(this),
            success: response =>
            {
                // Null is checked first, so Count below is read only on a non-null list.
                if (response.Zones == null)
                {
                    IntegrationTestUtils.Fail("ZonesData received was empty");
                }
                else if (response.Zones.Count == 0)
                {
                    IntegrationTestUtils.Fail("ZonesData received had 0 Elements");
                }
            },
            failure: response =>
            {
                IntegrationTestUtils.Fail("GetZonesData failed");
            });
        }

        /// <summary>
        /// A synchronous check on the provider's local balance data, run between the login and the
        /// server request.
        /// </summary>
        private void CheckZoneBalanceData()
        {
            IntegrationTestUtils.Assert(BalanceDataProvider.ZoneBalanceData != null, "ZoneBalanceData is null");
            IntegrationTestUtils.Assert(BalanceDataProvider.ZoneBalanceData.Count > 0, "ZoneBalanceData is empty");
        }
    }
}
