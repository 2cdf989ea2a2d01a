/*
 * Logs in and resets a dummy user, adds a TowMeister car to the local account, and sends the
 * account through a reset message. It then selects that car in the Heavy class and checks the
 * account's selected cars, current weight class and current car. Each step is a coroutine yielded
 * through TaskManager.StartRoutine, so it finishes before the next begins. Any mismatch or failure
 * response calls IntegrationTest.Fail; otherwise the test ends with Pass.
 */
using System.Collections;
using Zenject;
using Foundation;
using Happy.Feedback_;

namespace Crashers.IntegrationTests
{
	class SelectCarCommandTest : IInitializable
	{
        const string LOG_TAG = "SelectCarCommandTest";

		GameSparksIntegrationTestUtil GameSparksUtil;
        UserAccount UserAccount;

        public SelectCarCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
		{
			this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
		}

		public void Initialize()
		{
            Feedback.Log(LOG_TAG, "Initializing");
            TaskManager.StartRoutine(Co_Test());
		}

		IEnumerator Co_Test()
		{
			// The login and reset must complete before the car is added, since the later steps
			// read and send this same UserAccount.
			yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser());

            yield return TaskManager.StartRoutine(AddTestCarToAccount());

            // Check the TestCar is added
            if (!UserAccount.OwnedCars.ContainsKey("TowMeister"))
            {
                IntegrationTest.Fail("Could not add TowMeister to Owned Cars");
            }

            yield return TaskManager.StartRoutine(SelectCar("TowMeister", WeightClass.Heavy));
            // After the selection, all three account fields must agree: TowMeister stored for
            // Heavy, Heavy as the current class, and TowMeister as the current car.
            if (UserAccount.SelectedCars[WeightClass.Heavy] != "TowMeister")
            {
                IntegrationTest.Fail("Car not updated in user account!");
            }
            if (UserAccount.CurrentlySelectedWeightClass != WeightClass.Heavy)
            {
                IntegrationTest.Fail("Currently Selected Weightclass did not correctly change to TowMeisters weight class.");
            }
            if (UserAccount.CurrentCar.CarId != "TowMeister")
            {
                IntegrationTest.Fail("CurrentCar of user account did not update to TowMeister!");
            }
            IntegrationTest.Pass();
		}

        IEnumerator AddTestCarToAccount()
        {
            CarConfigValues newCar = new CarConfigValues();
            newCar.CarId = "TowMeister";
            newCar.UnlockedItems = new System.Collections.Generic.List<PowerItem>();
            newCar.InstalledUpgrades = new System.Collections.Generic.Dictionary<CarUpgrade.SlotType, int>();
            // The car goes into OwnedCars with empty item and upgrade collections. It is inserted
            // before ResetDummyUser because that message is built from this account.
            UserAccount.OwnedCars["TowMeister"] = newCar;

            yield return TaskManager.StartRoutine(ResetDummyUser(UserAccount));
        }

        IEnumerator ResetDummyUser( UserAccount account ) {
            var msg = new ResetDummyUserMsg(this, account);
            // Only the failure callback acts. Success just lets the coroutine continue to the next
            // step.
            yield return TaskManager.StartRoutine( GameSparksUtil.Co_PublishMessageAndAwaitResponse( msg, delegate( ResetDummyUserMsg.Success response ) {
            }, delegate( ResetDummyUserMsg.Failure response ) {
                IntegrationTest.Fail("ResetDummyUser failed");
            } ));
        }

        IEnumerator SelectCar(string carId, WeightClass weighclass)
        {
            // This is not an iterator method, so the message is built and the util's enumerator is
            // returned as soon as SelectCar is called. The caller's StartRoutine then runs it.
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse( new SelectCarMsg(this, carId, weighclass), delegate(SelectCarMsg.Success response) {
                // These checks run while the success response is handled. Co_Test checks the
                // account again after the coroutine ends.
                if (response.NewCar.CarId != carId)
                {
                    IntegrationTest.Fail("Selected car has wrong car id! (" + response.NewCar.CarId + " instead of " + carId + ")");
                }
                if (UserAccount.SelectedCars[WeightClass.Heavy] != carId)
                {
                    IntegrationTest.Fail("CurrentCar not updated in account when success message is received");
                }
            }, delegate(SelectCarMsg.Failure response) {
                IntegrationTest.Fail("SelectCar failed");
            } );
        }
	}	
}
