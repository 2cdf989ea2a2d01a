/*
 * Checks that requesting account details fills the shared UserAccount with owned cars. Co_Test
 * first overwrites the injected account with an empty one through SetData and expects no cars. It
 * then resets a dummy user, sends RequestAccountDetailsMsg and expects at least one car
 * afterwards. The success callback does nothing, so the car count is read from the injected
 * UserAccount, not from the response.
 */
using System.Collections;
using Zenject;
using Happy.Feedback_;
using Foundation;
using Crashers.IntegrationTests;
using Happy.Messages;


namespace Crashers.IntegrationTests
{
    internal class RequestAccountDetailsCommandTest : IInitializable
    {
        // ---

        private const string LOG_TAG = "RequestAccountDetailsCommandTest";

        // ---

        private GameSparksIntegrationTestUtil GameSparksUtil;
        private UserAccount UserAccount;

        public RequestAccountDetailsCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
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
            // Clears the account first, so any cars found at the end were set by the server calls
            // in between.
            this.UserAccount.SetData(new UserAccount(null, null, new UnlockSystem<UnlockId>(), null, null, null));

            // Guards the precondition that the freshly cleared account owns no cars.
            if (this.UserAccount.OwnedCars.Count != 0)
            {
                IntegrationTest.Fail("Account already has cars before running the test");
            }

            // Log in
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser(account: null));

            // Request account details
            yield return TaskManager.StartRoutine(RequestAccountDetails());

            if (this.UserAccount.OwnedCars.Count == 0)
            {
                IntegrationTest.Fail("No cars!");
            }

            IntegrationTest.Pass();
        }

        /// <summary>
        /// One request and response round trip; only a failure response fails the test.
        /// </summary>
        private IEnumerator RequestAccountDetails()
        {
            var msg = new RequestAccountDetailsMsg(this);
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<RequestAccountDetailsMsg, RequestAccountDetailsMsg.Success, RequestAccountDetailsMsg.Failure>(msg,
            success: response =>
            {
                return;
            }, failure: response =>
            {
                IntegrationTest.Fail("EnterRace failed");
            }));
        }
    }


    /// <summary>
    /// Installs a fresh GameSparksIntegrationTestUtil for each injection and this test as the
    /// scene's IInitializable.
    /// </summary>
    public class RequestAccountDetailsCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            this.Container.Bind<GameSparksIntegrationTestUtil>().ToTransient();
            this.Container.Bind<IInitializable>().ToSingle<RequestAccountDetailsCommandTest>();
        }
    }
}
