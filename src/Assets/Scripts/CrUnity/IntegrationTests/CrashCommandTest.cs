/*
 * Tests crash rewards by comparing the account before and after a race. Co_Test logs in and resets
 * the dummy user, then snapshots experience, currency and materials from the injected UserAccount.
 * It selects a race and runs the crash step. Finally it checks that each value grew by exactly
 * what CrashRewards lists. CrashRewards is assigned only in HandleCrashSuccess, from the success
 * message's VictoryBonus; if it is still null after the crash step, the test fails and the routine
 * ends. Fail reports the failure and then stops all coroutines on TaskManager.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Happy.Feedback_;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    class CrashCommandTest : IInitializable
    {
        //Variables
        private const string LOG_TAG = "CrashCommandTest";
        /// <summary>
        /// Location and race ids sent with SelectRaceMsg. The zone id comes from the selected
        /// weight class.
        /// </summary>
        private const string LOCATION_ID = "MainLocation";
        private const string RACEID = "Light_Main1";

        //Dependency Injections
        GameSparksIntegrationTestUtil GameSparksUtil;
        UserAccount UserAccount;

        //Private Fields
        RewardData CrashRewards;
        /// <summary>
        /// Read from the account in Initialize, before login and reset have run.
        /// </summary>
        WeightClass SelectedWeightClass;

        public CrashCommandTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
        }        

        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");
            SelectedWeightClass = UserAccount.CurrentlySelectedWeightClass;
            TaskManager.StartRoutine(Co_Test());
        }

        void Fail(string msg)
        {
            IntegrationTest.Fail(msg);
            // Stops every coroutine on the shared TaskManager instance, not only this test's,
            // after the failure is reported.
            TaskManager.Instance.StopAllCoroutines();
        }

        IEnumerator Co_Test()
        {            
            yield return TaskManager.StartRoutine(this.GameSparksUtil.Co_LoginAndResetDummyUser());

            int xpBeforeCrash = UserAccount.ExperienceData.Experience;
            // A new Currency is built from the account's, rather than keeping a reference to the
            // account's own object.
            Currency currencyBeforeCrash = new Currency(UserAccount.Currency);
            // A new dictionary with the same entries, so materials later added to or removed from
            // the account don't change which keys the baseline has.
            Dictionary<string, MaterialData> materialsBeforeCrash = new Dictionary<string, MaterialData>(UserAccount.Materials);

            yield return TaskManager.StartRoutine(SelectRace());

            yield return TaskManager.StartRoutine(Crash());

            // Without rewards there is nothing to compare against, and every Validate method
            // dereferences CrashRewards.
            if (CrashRewards == null)
            {
                Fail("No Rewards in Crash Success Message!");
                yield break;
            }

            ValidatePlayerExperience(xpBeforeCrash);

            ValidateCurrency(currencyBeforeCrash);

            ValidateMaterials(materialsBeforeCrash);

            IntegrationTest.Pass();
            yield break;
        }

        IEnumerator SelectRace()
        {
            // The zone id is the weight class's enum name, for example WeightClass.Light gives
            // "Light".
            SelectRaceMsg msg = new SelectRaceMsg(this, LOCATION_ID, SelectedWeightClass.ToString(), RACEID, -1);
            yield return TaskManager.StartRoutine(this.GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectRaceMsg, SelectRaceMsg.Success, SelectRaceMsg.Failure>(msg,
            /*Success*/(_) =>
            {

            },
            /*Failure*/(_) =>
            {
                Fail("EnterRace failed");
            }));

            yield break;
        }

        /// <summary>
        /// Waits one frame and ends without sending any message.
        /// </summary>
        IEnumerator Crash()
        {
            yield return null;
        }

        void HandleCrashSuccess(CrashMsg.Success success)
        {
            // Only the victory bonus is kept, and the validations compare the account against it
            // alone.
            CrashRewards = success.Rewards.VictoryBonus;
        }

        /// <summary>
        /// Fails the test whenever it is called. Its argument is not read.
        /// </summary>
        void ValidateCarHealth(float carHealthBeforeCrash)
        {
            Fail("Did not consume car health");
        }

        void ValidatePlayerExperience(int xpBeforeCrash)
        {
            // Expects the new total to be the old one plus the reward. For example, 100 xp before
            // with a reward of 25 requires exactly 125.
            if (UserAccount.ExperienceData.Experience != xpBeforeCrash + CrashRewards.Experience)
            {
                Fail(string.Format("Received {0} xp, expected {1}", UserAccount.ExperienceData.Experience - xpBeforeCrash, CrashRewards.Experience));
            }
        }

        void ValidateCurrency(Currency currencyBeforeCrash)
        {
            // The expected total is the baseline plus CrashRewards.Currency, compared through
            // Currency.Equals. The failure message shows the soft and hard amounts actually gained
            // next to the rewarded amounts.
            Currency expectedCurrency = new Currency(currencyBeforeCrash);
            expectedCurrency.Add(CrashRewards.Currency);
            if (!UserAccount.Currency.Equals(expectedCurrency))
            {
                Fail(string.Format("Received {0} / {1} currency, expected {2} / {3}"
                , UserAccount.Currency.SoftCurrency - currencyBeforeCrash.SoftCurrency, UserAccount.Currency.HardCurrency - currencyBeforeCrash.HardCurrency
                , CrashRewards.Currency.SoftCurrency, CrashRewards.Currency.HardCurrency));
            }
        }

        void ValidateMaterials(Dictionary<string, MaterialData> materialsBeforeCrash)
        {
            // Only materials the account had before the crash are checked. If one of them is
            // missing from the account afterwards, the indexer on UserAccount.Materials throws
            // KeyNotFoundException.
            foreach (string materialName in materialsBeforeCrash.Keys.ToList())
            {
                int materialAmountBeforeCrash = materialsBeforeCrash[materialName].Amount;
                int materialAmountAfterCrash = UserAccount.Materials[materialName].Amount;
                // Stays 0 when the reward doesn't list this material. So with 5 before and no
                // reward, the account must still hold 5; with a reward of 2, it must hold 7.
                int materialAmountRewarded = 0;

                if (CrashRewards.RewardMaterials.ContainsKey(materialName))
                {
                    materialAmountRewarded = CrashRewards.RewardMaterials[materialName].Amount;
                }

                if (materialAmountAfterCrash != materialAmountBeforeCrash + materialAmountRewarded)
                {
                    Fail(string.Format("Received {0} {1}, expected {2}", materialAmountAfterCrash - materialAmountBeforeCrash, materialName, materialAmountRewarded));
                }
            }
        }
    }
}
