/*
 * Buys a car through the GameSparks test utility and checks the local account. Co_Test logs in and
 * resets a dummy user and records the currency before the purchase. It then publishes a BuyCarMsg
 * for Degoryan in hard currency and waits for the response. The success handler fails if the car
 * is missing from OwnedCars or the hard currency amount is unchanged. A failure response fails
 * outright, and the test passes once the exchange routine ends.
 */
using System.Collections;
using Happy.Feedback_;
using UnityEngine;
using Zenject;
using Foundation;
using Happy.Utils;

namespace Crashers.IntegrationTests
{
    class BuyCarCommandTest : IInitializable
    {
        const string LOG_TAG = "BuyCarCommandTest";

        GameSparksIntegrationTestUtil GameSparksUtil;
        UserAccount UserAccount;

        string CarId;
        CurrencyId Currency;
        Currency CurrencyBeforeBuy;

        public BuyCarCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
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
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser());

            {
                CarId = "Degoryan";
                Currency = CurrencyId.HardCurrency;
                // Captured after the reset login, so the comparison measures only the purchase.
                CurrencyBeforeBuy = UserAccount.Currency;
            }

            yield return TaskManager.StartRoutine(BuyCar());

            IntegrationTest.Pass();
        }


        IEnumerator BuyCar()
        {
            // BuyCar hands back the utility's enumerator unchanged for TaskManager to run.
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyCarMsg, BuyCarMsg.Success, BuyCarMsg.Failure>(
                new BuyCarMsg(this, CarId, Currency, true),    
                (BuyCarMsg.Success response) =>
                {
                    if (!UserAccount.OwnedCars.ContainsKey(CarId))
                    {
                        IntegrationTest.Fail("Car not added to owned cars.");
                    }

                    if (UserAccount.Currency.HardCurrency == CurrencyBeforeBuy.HardCurrency)
                    {
                        IntegrationTest.Fail("Currency did not change.");
                    }
                },
                (BuyCarMsg.Failure response) =>
                {
                    IntegrationTest.Fail("failed buying car");
                }
            );
        }
    }

    public class BuyCarCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Bound as a single instance so it can be injected into BuyCarCommandTest's
            // constructor.
            Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
            Container.Bind<IInitializable>().ToSingle<BuyCarCommandTest>();
        }
    }
}
