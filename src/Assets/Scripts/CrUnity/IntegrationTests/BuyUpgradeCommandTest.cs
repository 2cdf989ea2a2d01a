using System.Collections;
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using Happy.Utils;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    /// <summary>
    /// Buys one car upgrade per currency on a reset dummy user. It then checks that the amounts
    /// spent match the price and that the upgrade's slot holds level 1.
    /// </summary>
    class BuyUpgradeCommandTest : IInitializable
    {
        //Variables
        private const string LOG_TAG = "BuyUpgradeCommandTest";

        //Dependency Injections
        GameSparksIntegrationTestUtil GameSparksUtil;
        UserAccount UserAccount;

        //Private Fields
        CarUpgrade NewUpgrade;
        Currency CurrencyBeforePurchase;
        WeightClass SelectedWeightClass;

        //Constructor
        public BuyUpgradeCommandTest(UserAccount userAccount, GameSparksIntegrationTestUtil GameSparksUtil, IHappyMessengerHub messengerHub)
        {
            UserAccount = userAccount;
            this.GameSparksUtil = GameSparksUtil;
            MessengerHub = messengerHub;
        }

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");
            TaskManager.StartRoutine(Co_Test());
        }

        IEnumerator Co_Test()
        {
            // Must be set before the runs, because GetRandomAvailableUpgrade and the install check
            // both read the current car of this weight class.
            SelectedWeightClass = WeightClass.Light;

            yield return TaskManager.StartRoutine(Co_Test(CurrencyId.SoftCurrency));
            yield return TaskManager.StartRoutine(Co_Test(CurrencyId.HardCurrency));

            IntegrationTest.Pass();
        }

        private IHappyMessengerHub MessengerHub;

        IEnumerator Co_Test(CurrencyId currencyId)
        {
            //Login as Dummy
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_LoginAndResetDummyUser());

            //Setup the little bit of test data we need
            NewUpgrade = GetRandomAvailableUpgrade();
            // The account is granted the upgrade's full cost in both currencies, so the purchase
            // is affordable whichever currency pays.
            UserAccount.Currency.HardCurrency += NewUpgrade.Cost.HardCurrency;
            UserAccount.Currency.SoftCurrency += NewUpgrade.Cost.SoftCurrency;
            // Publishes the modified account in a ResetDummyUserMsg after the currency grant.
            MessengerHub.Publish<ResetDummyUserMsg>(new ResetDummyUserMsg(this, UserAccount));

            //Record the user's current currency state
            CurrencyBeforePurchase = new Currency(UserAccount.Currency);

            //So we request the upgrade...
            yield return TaskManager.StartRoutine(Co_BuyUpgrade(NewUpgrade, currencyId));
        }

        //Coroutine for the buy request, validation, and failure cases
        IEnumerator Co_BuyUpgrade(CarUpgrade upgrade, CurrencyId currencyId)
        {
            BuyUpgradeMsg msg = new BuyUpgradeMsg(this, upgrade, currencyId);
            // The price for the chosen currency. Both the soft and hard amounts spent must match
            // this one price.
            Price price = upgrade.Cost.GetPriceForPaymentMethod(currencyId);

            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyUpgradeMsg, BuyUpgradeMsg.Success, BuyUpgradeMsg.Failure>(msg,
                /*Success*/
                (response) =>
                {
                    //BuyUpgrad passes; move to validate purchase values
                    ValidateBuyUpgrade(response, price);
                },
                /*Failure*/
                (_) =>
                {
                    //Failed
                    IntegrationTest.Fail("BuyUpgrade failed");
                }));
        }

        //When the BuyUpgrade call passes, will validate that the correct price was spent and that the upgrade installed successfully
        private void ValidateBuyUpgrade(BuyUpgradeMsg.Success msg, Price price)
        {
            Feedback.Log(LOG_TAG, "BuyUpgrade complete");

            //Calculate the currency spent as a difference between before and after
            int softCurrencySpent = (CurrencyBeforePurchase.SoftCurrency - UserAccount.Currency.SoftCurrency);
            // Spent is before minus after. For example, 500 before and 350 after gives 150, which
            // must equal the price.
            int hardCurrencySpent = (CurrencyBeforePurchase.HardCurrency - UserAccount.Currency.HardCurrency);

            //Validate we spent the right amounts
            if (softCurrencySpent != price.SoftCurrency)
            {
                IntegrationTest.Fail(string.Format("Spent {0} soft currency (expected {1})", softCurrencySpent, price.SoftCurrency));
            }
            // Both checks always run. A failed soft check does not skip the hard check.
            if (hardCurrencySpent != price.HardCurrency)
            {
                IntegrationTest.Fail(string.Format("Spent {0} hard currency (expected {1})", hardCurrencySpent, price.HardCurrency));
            }

            //Validate the upgrade was installed
            Dictionary<CarUpgrade.SlotType, int> InstalledUpgrades = UserAccount.GetCurrentCarOfWeightClass(SelectedWeightClass).InstalledUpgrades;
            // A missing slot key means nothing was installed. The level is read only when the key
            // is present.
            if (!InstalledUpgrades.ContainsKey(NewUpgrade.Slot))
            {
                IntegrationTest.Fail("Upgrade was not installed, slot is still empty!");
            }
            else if (InstalledUpgrades[NewUpgrade.Slot] != 1)
            {
                IntegrationTest.Fail("Upgrade is level " + InstalledUpgrades[NewUpgrade.Slot] + ", expected 1");
            }
        }

        /// <summary>
        /// Returns the first value the enumerator yields from the current car's available upgrades.
        /// </summary>
        CarUpgrade GetRandomAvailableUpgrade()
        {
            //Pick a random upgrade
            var enumerator = UserAccount.GetCurrentCarOfWeightClass(SelectedWeightClass).AvailableUpgrades.Values.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                //We didn't even get one! Something's clearly wrong!
                IntegrationTest.Fail("No Upgrades available for test user");
                // Throws after reporting, so the caller never receives an upgrade when none is
                // available.
                throw new System.ArgumentException();
            }

            return enumerator.Current;
        }
    }
}
