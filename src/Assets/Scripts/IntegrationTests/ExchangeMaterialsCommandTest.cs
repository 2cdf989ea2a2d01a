/*
 * Checks the server's material exchange command end to end. Zenject builds the test with an
 * injected account and calls Initialize, which starts Co_Test on TaskManager. Co_Test resets a
 * dummy user, sets the local Material1Common stock to 3 and pushes that account back with a second
 * reset. It then snapshots UserAccount.Materials before and after an ExchangeMaterialsMsg and
 * compares every key. A second exchange follows with ShoudFail set, and the test then passes
 * explicitly; failed checks go through Fail, which also stops the coroutines on
 * TaskManager.Instance.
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

namespace Crashers
{
    internal class ExchangeMaterialsCommandTest : IInitializable
    {
        //---------------------------------------------------------------------------

        private const string LOG_TAG = "InstantRepairCommandTest";

        //---------------------------------------------------------------------------

        private GameSparksIntegrationTestUtil GameSparksUtil;
        private UserAccount UserAccount;

        /// <summary>
        /// When true, a failure response in Co_ExchangeMaterials is accepted instead of failing the
        /// test; Co_Test sets it only before its second exchange.
        /// </summary>
        private bool ShoudFail = false;

        //---------------------------------------------------------------------------

        private int ExchangedMaterialAmount = 3;
        /// <summary>
        /// Expected effect of one exchange: the exchanged material drops by ExchangedMaterialAmount
        /// (3) and the gained one rises by GainedMaterialAmount (1). Co_Test also seeds
        /// Material1Common with exactly ExchangedMaterialAmount.
        /// </summary>
        private int GainedMaterialAmount = 1;

        //---------------------------------------------------------------------------

        #region Initialization

        public ExchangeMaterialsCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
        }

        /// <summary>
        /// Used for assertion failures: it reports the message and then stops the coroutines on
        /// TaskManager.Instance, so the remaining steps do not keep going.
        /// </summary>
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

            // Set locally before the push so the server copy holds exactly the amount one exchange
            // is expected to consume.
            UserAccount.Materials["Material1Common"].Amount = ExchangedMaterialAmount;

            // Push the user data to the server
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(UserAccount));

            // Snapshot taken after the push so the baseline includes the seeded amount. The new
            // dictionary keeps its own key set even if the account's dictionary is later replaced.
            Dictionary<string, MaterialData> startingMaterials = new Dictionary<string, MaterialData>(UserAccount.Materials);

            string exchangedMaterialId = "Material1Common";
            string gainedMaterialId = "Material1Uncommon";

            yield return TaskManager.StartRoutine(Co_ExchangeMaterials(exchangedMaterialId));

            Dictionary<string, MaterialData> finalMaterials = new Dictionary<string, MaterialData>(UserAccount.Materials);

            AssertThatPlayerExchangedCorrectAmountOfMaterials(startingMaterials, exchangedMaterialId, gainedMaterialId, finalMaterials);

            // Repeats the exchange with Material1Common expected to be used up. The flag silences
            // the failure callback and the success callback is empty, so the run reaches Pass
            // whichever response comes back.
            this.ShoudFail = true;
            yield return TaskManager.StartRoutine(Co_ExchangeMaterials(exchangedMaterialId));

            // Must pass like this since a test that does not pass by itself times out
            IntegrationTest.Pass();
        }

        /// <summary>
        /// Walks only the keys of the starting snapshot. The two ids are tested independently, so
        /// equal ids would get both adjustments. Example: Material1Common 3 and Material1Uncommon 2
        /// give expected 0 and 3. A key missing from finalMaterials makes the indexer throw.
        /// </summary>
        private void AssertThatPlayerExchangedCorrectAmountOfMaterials(Dictionary<string, MaterialData> startingMaterials, string exchangedMaterialId, string gainedMaterialId, Dictionary<string, MaterialData> finalMaterials)
        {
            foreach (string key in startingMaterials.Keys)
            {
                int expectedAmount = startingMaterials[key].Amount;

                if (key == exchangedMaterialId)
                {
                    expectedAmount -= ExchangedMaterialAmount;
                }
                if (key == gainedMaterialId)
                {
                    expectedAmount += GainedMaterialAmount;
                }

                // The loop is synchronous, so it still checks every key after a mismatch, and each
                // mismatch produces its own Fail call.
                if (expectedAmount != finalMaterials[key].Amount)
                {
                    Fail("Expected amount for material-Id: " + key + " is " + expectedAmount + ", but final amount was " + finalMaterials[key].Amount);
                }
            }
        }

        /// <summary>
        /// Sends one ExchangeMaterialsMsg for the given id and yields until GameSparksUtil reports
        /// a success or failure response. The result itself is checked afterwards through
        /// UserAccount by Co_Test.
        /// </summary>
        private IEnumerator Co_ExchangeMaterials(string exchangedMaterialId)
        {
            ExchangeMaterialsMsg msg = new ExchangeMaterialsMsg(this, exchangedMaterialId);

            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<ExchangeMaterialsMsg, ExchangeMaterialsMsg.Success, ExchangeMaterialsMsg.Failure>(msg,
            success: success =>
            {
            }, failure: failure =>
            {
                if (!ShoudFail)
                {
                    Fail("ExchangeMaterialsMsg failed");
                }
            }));
        }
    }

    /// <summary>
    /// Scene installer: Zenject creates a fresh GameSparksIntegrationTestUtil for each injection
    /// and one ExchangeMaterialsCommandTest registered as IInitializable, so its Initialize runs
    /// once the container is built.
    /// </summary>
    public class ExchangeMaterialsCommandTestInstaller : MonoInstaller
    {
        //---------------------------------------------------------------------------

        private const string LOG_TAG = "ExchangeMaterialsCommandTestInstaller";

        //---------------------------------------------------------------------------

        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToTransient();
            Container.Bind<IInitializable>().ToSingle<ExchangeMaterialsCommandTest>();
        }
    }
}
