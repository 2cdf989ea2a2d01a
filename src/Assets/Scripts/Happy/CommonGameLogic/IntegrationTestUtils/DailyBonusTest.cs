/*
 * Exercises the daily bonus flow against the server for a logged-in, reset dummy user. It first
 * checks that a fresh user has no lost streak. It then runs three scenarios in order, each
 * resetting the bonus to a given tier and day with a last claim date of "yesterday", claiming, and
 * reading the state back. UpdateDailyBonus, ClaimDailyBonus and ResetDailyBonus each wrap one
 * message exchange with the GameSparks helper in a TaskManager routine and return it as a
 * YieldInstruction. Callers yield on that value to wait, and the success callbacks carry the
 * assertions. Rewards are checked by snapshotting the account before a claim and comparing
 * differences afterwards. Every failed assertion goes through Fail, which reports it and then
 * stops all coroutines on TaskManager.Instance.
 */
using System.Collections;
using System.Linq;
using Foundation;
using Happy.Feedback_;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    class DailyBonusTest : IInitializable
    {
        const string LOG_TAG = "DailyBonusTest";

        GameSparksIntegrationTestUtil GameSparksUtil;

        UserAccount UserAccount;


        RewardData CrashRewards;

        public DailyBonusTest(GameSparksIntegrationTestUtil GameSparksUtil, UserAccount userAccount)
        {
            this.GameSparksUtil = GameSparksUtil;
            this.UserAccount = userAccount;
        }


        public void Initialize()
        {
            Feedback.Log(LOG_TAG, "Initializing");
            TaskManager.StartRoutine(Co_Test());
        }

        void Fail(string msg)
        {
            IntegrationTest.Fail(msg);
            TaskManager.Instance.StopAllCoroutines();
        }

        /// <summary>
        /// Passes msg to Fail only when the condition is false.
        /// </summary>
        void Assert(bool condition, string msg)
        {
            if (!condition)
                Fail(msg);
        }

        /// <summary>
        /// Compares with expected.Equals, so expected must not be null or a NullReferenceException
        /// is thrown. The message gets both values appended.
        /// </summary>
        void AssertEqual<T>(T expected, T actual, string msg)
        {
            if (!expected.Equals(actual))
                Fail(msg + string.Format(" (expected: {0}, actual: {1})", expected, actual));
        }

        /// <summary>
        /// Returns the stored value, or default(TValue) when the key is absent: 0 for int and null
        /// for a reference type.
        /// </summary>
        static TValue GetOrDefault<TKey, TValue>(System.Collections.Generic.IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }

        IEnumerator Co_Test()
        {
            yield return TaskManager.StartRoutine(this.GameSparksUtil.Co_LoginAndResetDummyUser());

            // Yielding the returned YieldInstruction waits until the update exchange and its
            // callback have finished.
            yield return UpdateDailyBonus(response =>
            {
                Assert(response.StreakLost == false, "Fresh User has Streak Lost");
            });
            
            yield return TaskManager.StartRoutine(Co_TestClaimFirstDay());
            
            yield return TaskManager.StartRoutine(Co_TestAdvanceToNextTier());
            
            yield return TaskManager.StartRoutine(Co_TestFinishFinalTier());

            IntegrationTest.Pass();
        }

        IEnumerator Co_TestClaimFirstDay()
        {
            // Tier 0 and day 0 with a last claim of "yesterday" is the state the assertions below
            // expect to be claimable.
            yield return ResetDailyBonus(0, 0, "yesterday");

            yield return UpdateDailyBonus(response =>
            {
                Assert(response.StreakLost == false, "Streak Lost after reset to yesterday");
                var data = response.DailyBonusData;
                AssertEqual(0, data.Tier, "Reset to wrong tier");
                AssertEqual(0, data.Day, "Reset to wrong day");
                Assert(data.CanClaim, "Can't claim although last claim was yesterday");
            });

            // Snapshot taken right before the claim, so the differences inside the callback
            // reflect only that claim.
            var xpBefore = UserAccount.ExperienceData.Experience;
            var softCurrencyBefore = UserAccount.Currency.SoftCurrency;
            var hardCurrencyBefore = UserAccount.Currency.HardCurrency;
            var materialsBefore = new System.Collections.Generic.Dictionary<string, MaterialData>(UserAccount.Materials);

            yield return ClaimDailyBonus(response =>
            {
                // The reward is the expected value and the account's gain is the actual one. For
                // example, 200 xp before and a reward of 50 requires 250 after.
                AssertEqual(response.Reward.Experience, UserAccount.ExperienceData.Experience - xpBefore, "Received wrong amount of XP");
                AssertEqual(response.Reward.Currency.SoftCurrency, UserAccount.Currency.SoftCurrency - softCurrencyBefore, "Received wrong amount of SoftCurrency");
                AssertEqual(response.Reward.Currency.HardCurrency, UserAccount.Currency.HardCurrency - hardCurrencyBefore, "Received wrong amount of HardCurrency");

                // Takes the union of reward, before and after keys, so materials that appear,
                // disappear or aren't rewarded are all checked. A key missing from one side is
                // read as that type's default.
                var materialNames = response.Reward.RewardMaterials.Keys.Union(materialsBefore.Keys).Union(UserAccount.Materials.Keys);
                foreach (var materialName in materialNames)
                {
                    var materialBefore = GetOrDefault(materialsBefore, materialName);
                    var materialRewarded = GetOrDefault(response.Reward.RewardMaterials, materialName);
                    var materialAfter = GetOrDefault(UserAccount.Materials, materialName);

                    AssertEqual(materialRewarded, materialAfter - materialBefore, "Received wrong amount of " + materialName + " materials");
                }
            });

            // One claim is expected to move from day 0 to day 1 in the same tier and to block a
            // second claim.
            yield return UpdateDailyBonus(response =>
            {
                var data = response.DailyBonusData;
                AssertEqual(0, data.Tier, "Wrong Tier after Claim");
                AssertEqual(1, data.Day, "Wrong Day after Claim");
                Assert(!data.CanClaim, "Can claim twice in a row!");
            });
        }

        IEnumerator Co_TestAdvanceToNextTier()
        {
            // The assertions expect claiming at tier 0, day 4 to move the user to tier 1, day 0.
            yield return ResetDailyBonus(0, 4, "yesterday");

            // The empty callback accepts any successful claim. Only a failure response is
            // reported.
            yield return ClaimDailyBonus(response => { });

            yield return UpdateDailyBonus(response =>
            {
                AssertEqual(1, response.DailyBonusData.Tier, "Did not advance to correct tier");
                AssertEqual(0, response.DailyBonusData.Day, "Did not start new tier at day 0");
                Assert(!response.DailyBonusData.CanClaim, "Can claim twice in a row");
            });
        }
        
        IEnumerator Co_TestFinishFinalTier()
        {
            // The assertions expect claiming at tier 2, day 4 to stay on tier 2 and restart at day
            // 0.
            yield return ResetDailyBonus(2, 4, "yesterday");

            yield return ClaimDailyBonus(response => {});

            yield return UpdateDailyBonus(response =>
            {
                AssertEqual(2, response.DailyBonusData.Tier, "Did not advance to correct tier");
                AssertEqual(0, response.DailyBonusData.Day, "Did not start new tier at day 0");
                Assert(!response.DailyBonusData.CanClaim, "Can claim twice in a row");
            });
        }


        /// <summary>
        /// The failure message is the same for every update call, not only the first one.
        /// </summary>
        YieldInstruction UpdateDailyBonus(System.Action<DailyBonusUpdateMsg.Success> callback)
        {
            return TaskManager.StartRoutine(this.GameSparksUtil.Co_PublishMessageAndAwaitResponse<DailyBonusUpdateMsg, DailyBonusUpdateMsg.Success, DailyBonusUpdateMsg.Failure>(new DailyBonusUpdateMsg(this),
            /*Success*/
            callback,
            /*failure*/
            (response) =>
            {
                Fail("Initial DailyBonus Update failed");
            }));
        }

        YieldInstruction ClaimDailyBonus(System.Action<DailyBonusClaimMsg.Success> callback)
        {
            return TaskManager.StartRoutine(this.GameSparksUtil.Co_PublishMessageAndAwaitResponse<DailyBonusClaimMsg, DailyBonusClaimMsg.Success, DailyBonusClaimMsg.Failure>(new DailyBonusClaimMsg(this),
                /*Success*/
                callback,
                /*failure*/
                (response) =>
                {
                    Fail("Claim DailyBonus Failed");
                }));
        }

        /// <summary>
        /// Overrides the dummy user's bonus tier, day and last claim date. Both success and failure
        /// are ignored here, so a failed reset shows up only through the assertions that follow.
        /// </summary>
        YieldInstruction ResetDailyBonus(int tier, int day, string lastClaimDate)
        {
            return TaskManager.StartRoutine(this.GameSparksUtil.Co_PublishMessageAndAwaitResponse<ResetDummyUserMsg, ResetDummyUserMsg.Success, ResetDummyUserMsg.Failure>(
                    new ResetDummyUserMsg(this, new ResetDummyUserMsg.DailyBonusOverride(tier, day, lastClaimDate)),
                /*Success*/
                (_) =>
                {
                },
                /*Failure*/
                (_) =>
                {
                }));
        }
    }
}
