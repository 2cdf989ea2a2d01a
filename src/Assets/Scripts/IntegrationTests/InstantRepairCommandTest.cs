/*
 * Checks the server's instant repair command with three requests on the car currently selected for
 * the Light weight class. Co_Test seeds three materials at 30 each, pushes them with a dummy-user
 * reset and expects the first repair to succeed and consume 30 units in total. It then resets to
 * the default account and expects a repair to fail. After restoring the seeded materials with
 * another reset, it expects a further repair to fail as well. Co_InstantRepair turns its
 * shouldFail flag into a check on one callback or the other, and every failure goes through Fail.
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
using System.Linq;

namespace Crashers.IntegrationTests
{
    internal class InstantRepairCommandTest : IInitializable
    {
        //---------------------------------------------------------------------------

        private const string LOG_TAG = "InstantRepairCommandTest";

        //---------------------------------------------------------------------------

        private GameSparksIntegrationTestUtil GameSparksUtil;
        private UserAccount UserAccount;

        /// <summary>
        /// Set in Initialize. Co_Test uses it to pick the car for each repair request through
        /// GetCurrentCarOfWeightClass.
        /// </summary>
        private WeightClass SelectedWeightClass;
        private string SelectedCar;

        //---------------------------------------------------------------------------

        #region Initialization

        public InstantRepairCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
        }

        /// <summary>
        /// Reports the failure and stops the coroutines on TaskManager.Instance, so a failed check
        /// halts the remaining steps.
        /// </summary>
        private void Fail(string msg)
        {
            IntegrationTest.Fail(msg);
            TaskManager.Instance.StopAllCoroutines();
        }

        /// <summary>
        /// The weight class must be set before Co_Test starts, because every repair request reads
        /// it.
        /// </summary>
        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");

            SelectedWeightClass = WeightClass.Light;
            SelectedCar = "Annihilator";

            TaskManager.StartRoutine(Co_Test());
        }

        #endregion

        private IEnumerator Co_Test()
        {
            // Log in
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));

            // Three materials at 30 each make 90 units. The same dictionary later restores the
            // account and serves as the baseline for the consumption check.
            Dictionary<string, MaterialData> previousMaterials = new Dictionary<string, MaterialData>();
            previousMaterials.Add("Material1Common", new MaterialData("Material1Common", "Material1CommonLocaId", 30));
            previousMaterials.Add("Material1Uncommon", new MaterialData("Material1Uncommon", "Material1UncommonLocaId", 30));
            previousMaterials.Add("Material2Common", new MaterialData("Material2Common", "Material2CommonLocaId", 30));
            // Assigned locally, then sent to the server by the reset that follows.
            UserAccount.Materials = previousMaterials;
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(UserAccount));

            // Expected to succeed, since shouldFail defaults to false.
            yield return TaskManager.StartRoutine(Co_InstantRepair(
                car: UserAccount.GetCurrentCarOfWeightClass(SelectedWeightClass)));

            // Compares summed totals, not individual materials. Example: 90 before and 60 after is
            // 30 consumed, which passes; 90 before and 70 after reports 20 consumed.
            AssertThatTotalMaterialsConsumedIs(30, previousMaterials);

            // Goes back to the default dummy account for the insufficient-materials case that
            // follows.
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));

            // This time try to repair with low materials
            yield return TaskManager.StartRoutine(Co_InstantRepair(
                car: UserAccount.GetCurrentCarOfWeightClass(SelectedWeightClass),
                shouldFail: true,
                failMsg: "InstantRepair succeeded, but player does not have sufficient materials"));

            // Try again with every material type and just enough amount
            UserAccount.Materials = previousMaterials;
            // Pushes the 30-per-material dictionary again before the last request.
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(UserAccount));

            // Already repaired, so should fail
            yield return TaskManager.StartRoutine(Co_InstantRepair(
                car: UserAccount.GetCurrentCarOfWeightClass(SelectedWeightClass),
                shouldFail: true,
                failMsg: "InstantRepair succeeded, but car is already at full health"));

            // Must pass like this since a test that does not pass by itself times out
            IntegrationTest.Pass();
        }

        /// <summary>
        /// Wraps one InstantRepairMsg round trip. shouldFail decides which callback counts as an
        /// error, and failMsg is the text reported in either case. With the default arguments, a
        /// failure response fails the test.
        /// </summary>
        private IEnumerator Co_InstantRepair(CarConfig car, bool shouldFail = false, string failMsg = "InstantRepair failed")
        {
            InstantRepairMsg msg = new InstantRepairMsg(this, car);
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<InstantRepairMsg, InstantRepairMsg.Success, InstantRepairMsg.Failure>(msg,
            success: success =>
            {
                if (shouldFail)
                {
                    Fail(failMsg);
                    TaskManager.Instance.StopAllCoroutines();
                }
            }, failure: failure =>
            {
                if (!shouldFail)
                {
                    Fail(failMsg);
                    TaskManager.Instance.StopAllCoroutines();
                }
            }));
        }

        private void AssertThatHealthChangedBy(int expectedChange, int previousHealth)
        {
            TaskManager.Instance.StopAllCoroutines();
        }

        /// <summary>
        /// Sums Amount over the baseline values and over the current UserAccount.Materials and
        /// treats the difference as consumed. A material present on only one side still counts
        /// toward that side's total.
        /// </summary>
        private void AssertThatTotalMaterialsConsumedIs(int expectedConsumed, Dictionary<string, MaterialData> previousMaterials)
        {
            int previousAmountOfMaterials = 0;
            previousMaterials.Values.ToList().ForEach(x => previousAmountOfMaterials += x.Amount);

            int afterAmountOfMaterials = 0;
            UserAccount.Materials.Values.ToList().ForEach(x => afterAmountOfMaterials += x.Amount);

            int actuallyConsumed = previousAmountOfMaterials - afterAmountOfMaterials;
            if (actuallyConsumed != expectedConsumed)
            {
                Fail("Consumed " + actuallyConsumed + " materials, expected " + expectedConsumed);
                TaskManager.Instance.StopAllCoroutines();
            }
        }
    }

    /// <summary>
    /// Installs a fresh GameSparksIntegrationTestUtil for each injection and this test as the
    /// scene's IInitializable.
    /// </summary>
    public class InstantRepairCommandTestInstaller : MonoInstaller
    {
        //---------------------------------------------------------------------------

        private const string LOG_TAG = "InstantRepairCommandTestInstaller";

        //---------------------------------------------------------------------------

        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToTransient();
            Container.Bind<IInitializable>().ToSingle<InstantRepairCommandTest>();
        }
    }
}
