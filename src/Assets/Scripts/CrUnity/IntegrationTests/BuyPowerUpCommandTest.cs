/*
 * Tests power-up purchases twice, first paying soft currency and then hard currency, and passes
 * after both runs. Each run logs in and resets the dummy user. It then takes a power-up from
 * GetALockedPowerUp and publishes a BuyPowerUpMsg through the GameSparks helper. A success
 * response goes to ValidateBuyPowerUp, and a failure response fails the test. NewPowerUp is shared
 * by the two runs and is overwritten at the start of each.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    class BuyPowerUpCommandTest : IInitializable
    {
        //Variables
        private const string LOG_TAG = "BuyPowerUpCommandTest";
        /// <summary>
        /// Passed to Co_BuyPowerUp as its weightclass argument. It is not put into the message.
        /// </summary>
        const WeightClass SELECTEDWEIGHTCLASS = WeightClass.Light;

        //Dependency Injections
        GameSparksIntegrationTestUtil GSUtil;

        PowerUpInfo NewPowerUp;

        //Constructor
        public BuyPowerUpCommandTest(GameSparksIntegrationTestUtil gsUtil)
        {
            GSUtil = gsUtil;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");
            TaskManager.StartRoutine(Co_Test());
        }

        IEnumerator Co_Test()
        {
            // The runs are sequential: the hard-currency run starts only after the soft-currency
            // routine has completed.
            yield return TaskManager.StartRoutine(Co_Test(CurrencyId.SoftCurrency));
            yield return TaskManager.StartRoutine(Co_Test(CurrencyId.HardCurrency));

            IntegrationTest.Pass();
        }


        IEnumerator Co_Test(CurrencyId currencyId)
        {
            yield return TaskManager.StartRoutine(GSUtil.Co_LoginAndResetDummyUser());

            NewPowerUp = GetALockedPowerUp();

            yield return TaskManager.StartRoutine(Co_BuyPowerUp(NewPowerUp, currencyId, SELECTEDWEIGHTCLASS));
        }

        //Coroutine for the buy request, validation, and failure cases
        IEnumerator Co_BuyPowerUp(PowerUpInfo powerUp, CurrencyId currencyId, WeightClass weightclass)
        {
            BuyPowerUpMsg message = new BuyPowerUpMsg(this, powerUp, currencyId, 1);
            // The price is computed before publishing so the success callback can hand it to
            // ValidateBuyPowerUp.
            Price price = powerUp.Cost.GetPriceForPaymentMethod(currencyId);

            yield return TaskManager.StartRoutine(GSUtil.Co_PublishMessageAndAwaitResponse<BuyPowerUpMsg, BuyPowerUpMsg.Success, BuyPowerUpMsg.Failure>(message,
                 (response) =>
                 {
                     //BuyUpgrad passes; move to validate purchase values
                     ValidateBuyPowerUp(response, price);
                 },
                 (response) =>
                 {
                     //Failed
                     IntegrationTest.Fail("BuyPowerUp failed");
                 }));
        }

        /// <summary>
        /// Logs completion only. Neither the response nor the price is read.
        /// </summary>
        private void ValidateBuyPowerUp(BuyPowerUpMsg.Success message, Price price)
        {
            Feedback.Log(LOG_TAG, "BuyPowerUp complete");
        }

        /// <summary>
        /// Returns null. Co_BuyPowerUp reads powerUp.Cost from whatever this returns.
        /// </summary>
        PowerUpInfo GetALockedPowerUp()
        {
            return null;
        }
    }
}
