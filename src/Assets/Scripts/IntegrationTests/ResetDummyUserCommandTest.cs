/*
 * Checks the reset-dummy-user command in two stages. First it clears the shared UserAccount and
 * logs in without a reset, then expects a reset with no account to leave cars and zones in the
 * local account. Next it raises HardCurrency by 100, starts a reset carrying that account as a
 * Task and lowers the local value again at once. After the task ends, the account must again hold
 * the raised value.
 */
using System.Collections;
using Happy.Feedback_;
using Happy.Utils;
using Foundation;
using Zenject;
using Crashers.IntegrationTests;

namespace Crashers.IntegrationTests
{
    internal class ResetDummyUserCommandTest : IInitializable
    {
        // ---

        private const string LOG_TAG = "ResetDummyUserCommandTest";

        // ---

        private GameSparksIntegrationTestUtil GameSparksUtil;
        private UserAccount UserAccount;

        public ResetDummyUserCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");

            TaskManager.StartRoutine(Co_Test());
        }

        // ---

        private IEnumerator Co_Test()
        {
            this.UserAccount.SetData(new UserAccount(null, null, new UnlockSystem<UnlockId>(), null, null, null));

            // Raises the GameSparks request timeout to 30 seconds for the requests below.
            GameSparks.Core.GS.GSPlatform.RequestTimeoutSeconds = 30;

            // Log in and get starting account for comparison later
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_Login());

            // Login alone is expected to leave the cleared account without cars.
            if (this.UserAccount.OwnedCars.Count != 0)
            {
                IntegrationTest.Fail("Account already has cars before running the test");
            }

            yield return TaskManager.StartRoutine(this.ResetDummyUser(account: null));

            // Check if everything exists
            if (this.UserAccount.OwnedCars.Count == 0)
            {
                IntegrationTest.Fail("No cars!");
            }

            if (this.UserAccount.Zones.Count == 0)
            {
                IntegrationTest.Fail("New reset Account has No zones!");
            }

            // Now check if the changed Data is resetted correctly
            int oldHardCurrency = this.UserAccount.Currency.HardCurrency;
            // Example: 50 becomes 150 here, drops back to 50 locally once the task has started,
            // and must read 150 after the reset completes.
            this.UserAccount.Currency.HardCurrency += 100;
            // Started as a Task rather than yielded directly, so the next line runs while the
            // request is in flight.
            Task task = Task.StartCoroutineAsTask(this.ResetDummyUser(account: this.UserAccount));

            this.UserAccount.Currency.HardCurrency -= 100;

            yield return task.WaitInCoroutine();

            if (this.UserAccount.Currency.HardCurrency != (oldHardCurrency + 100))
            {
                IntegrationTest.Fail("HardCurrency from account has not been applied");
            }

            IntegrationTest.Pass();
        }

        /// <summary>
        /// Sends ResetDummyUserMsg with the given account, which may be null as in the first call,
        /// and fails the test only on a failure response.
        /// </summary>
        private IEnumerator ResetDummyUser(UserAccount account)
        {
            var resetMsg = new ResetDummyUserMsg(this, account);

            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<ResetDummyUserMsg, ResetDummyUserMsg.Success, ResetDummyUserMsg.Failure>(resetMsg,
            success: response =>
            {
                return;
            }, failure: response =>
            {
                IntegrationTest.Fail("ResetDummyUser failed");
            }));
        }
    }

    /// <summary>
    /// Installs a fresh GameSparksIntegrationTestUtil for each injection and this test as the
    /// scene's IInitializable.
    /// </summary>
    public class ResetDummyUserCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            this.Container.Bind<GameSparksIntegrationTestUtil>().ToTransient();
            this.Container.Bind<IInitializable>().ToSingle<ResetDummyUserCommandTest>();
        }
    }
}
