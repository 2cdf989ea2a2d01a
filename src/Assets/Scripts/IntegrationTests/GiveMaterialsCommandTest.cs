/*
 * Checks the server's give-materials command. Initialize starts Co_Test, which resets a dummy
 * user, snapshots UserAccount.Materials, sends a GiveMaterialsMsg granting Material1Common,
 * snapshots again and compares the two snapshots key by key. Each expected amount is the starting
 * amount plus whatever was given for that key. Mismatches and a failure response go through Fail,
 * which also stops the coroutines on TaskManager.Instance.
 */
using UnityEngine;
using Zenject;
using Happy.Feedback_;
using Foundation;
using Crashers.IntegrationTests;
using System.Collections;
using Happy.Utils;
using Happy.Core;
using Happy.Database;
using Happy.Account;
using System.Collections.Generic;

namespace Crashers.IntegrationTests
{
    internal class GiveMaterialsCommandTest : IInitializable
    {
        //---------------------------------------------------------------------------

        private const string LOG_TAG = "InstantRepairCommandTest";

        //---------------------------------------------------------------------------

        private GameSparksIntegrationTestUtil GameSparksUtil;
        private UserAccount UserAccount;

        //---------------------------------------------------------------------------

        #region Initialization

        public GiveMaterialsCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
        }

        private void Fail(string msg)
        {
            IntegrationTest.Fail(msg);
            TaskManager.Instance.StopAllCoroutines();
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");

            TaskManager.StartRoutine(Co_Test());
        }

        #endregion

        private IEnumerator Co_Test()
        {
            // Log in
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));

            // Copied into a new dictionary so the baseline keeps its own key set even if the
            // account's dictionary is replaced or changed during the request.
            Dictionary<string, MaterialData> startingMaterials = new Dictionary<string, MaterialData>(UserAccount.Materials);
            Dictionary<string, MaterialData> materialsToGive = new Dictionary<string, MaterialData>();
            // The assertion looks each grant up by dictionary key and reads its Amount, so the key
            // must match the account's material id.
            materialsToGive.Add("Material1Common", new MaterialData("Material1Common", "Material1CommonLocaId" , 3));

            yield return TaskManager.StartRoutine(Co_GiveMaterials(materialsToGive));

            // Second snapshot, taken after the response. It must contain every key of the starting
            // snapshot, because the assertion indexes it with those keys.
            Dictionary<string, MaterialData> finalMaterials = new Dictionary<string, MaterialData>(UserAccount.Materials);

            AssertThatPlayerEarnedCorrectAmountOfMaterials(startingMaterials, materialsToGive, finalMaterials);

            // Must pass like this since a test that does not pass by itself times out
            IntegrationTest.Pass();
        }

        /// <summary>
        /// Only keys in startingMaterials are checked, so a given material that is absent from the
        /// starting account is never compared. Example: Material1Common starting at 5 with 3 given
        /// must end at 8, and every other key must be unchanged.
        /// </summary>
        private void AssertThatPlayerEarnedCorrectAmountOfMaterials(Dictionary<string, MaterialData> startingMaterials, Dictionary<string, MaterialData> materialsToGive, Dictionary<string, MaterialData> finalMaterials)
        {
            foreach (string key in startingMaterials.Keys)
            {
                int expectedAmount = startingMaterials[key].Amount;

                if (materialsToGive.ContainsKey(key))
                {
                    expectedAmount += materialsToGive[key].Amount;
                }

                // The loop carries on after a mismatch, so each wrong material is reported
                // separately.
                if (expectedAmount != finalMaterials[key].Amount)
                {
                    Fail("Expected amount for material-Id: " + key + " is " + expectedAmount + ", but final amount was " + finalMaterials[key].Amount);
                }
            }
        }

        /// <summary>
        /// Publishes one GiveMaterialsMsg and waits for its response. The success callback is empty
        /// because the result is read from UserAccount afterwards.
        /// </summary>
        private IEnumerator Co_GiveMaterials(Dictionary<string, MaterialData> materialsToGive)
        {
            GiveMaterialsMsg msg = new GiveMaterialsMsg(this, materialsToGive);
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<GiveMaterialsMsg, GiveMaterialsMsg.Success, GiveMaterialsMsg.Failure>(msg,
            success: success =>
            {
            }, failure: failure =>
            {
                Fail("GiveMaterialsMsg failed");
            }));
        }
    }

    /// <summary>
    /// Installs a fresh GameSparksIntegrationTestUtil for each injection and this test as the
    /// scene's single IInitializable.
    /// </summary>
    public class GiveMaterialsCommandTestInstaller : MonoInstaller
    {
        //---------------------------------------------------------------------------

        private const string LOG_TAG = "GiveMaterialsCommandTestInstaller";

        //---------------------------------------------------------------------------

        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToTransient();
            Container.Bind<IInitializable>().ToSingle<GiveMaterialsCommandTest>();
        }
    }
}
