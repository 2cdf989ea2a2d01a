using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy;
using Happy.Feedback_;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    
    /// <summary>
    /// This is a thin test wrapper over GameSparksUtil. A failed reset ends the test through
    /// IntegrationTest.Fail instead of throwing.
    /// </summary>
    internal class GameSparksIntegrationTestUtil
    {
        const string LOG_TAG = "GameSparksIntegrationTestUtil";
        GameSparksUtil GameSparksUtil;

	
        public GameSparksIntegrationTestUtil(GameSparksUtil GameSparksUtil)
        {
            this.GameSparksUtil = GameSparksUtil;
        }
        /// <summary>
        /// Publishes message, awaits response, and invokes 
        /// success/failure callback when it receives a response
        /// </summary>
        public IEnumerator Co_PublishMessageAndAwaitResponse<TMessage, TSuccess, TFailure>(
            TMessage requestMessage, System.Action<TSuccess> success, System.Action<TFailure> failure)
            where TMessage : class, IHappyMessage
            where TSuccess : class, IHappyMessage
            where TFailure : class, IHappyMessage
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<TMessage,TSuccess,TFailure>(requestMessage,success,failure);
        }

        /// <summary>
        /// Waits for GameSparks to be ready
        /// </summary>
        public IEnumerator Co_Login()
        {
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_WaitForGameSparks(), string.Empty);
        }


        /// <summary>
        /// Sets the GS timeout, logs in, then resets the dummy user (the given one, or the default one if none is provided)
        /// </summary>
        public IEnumerator Co_LoginAndResetDummyUser(UserAccount account = null)
        {
            // some tests were failing because GS wasn't being initialized with a big enough timeout
            GameSparks.Core.GS.GSPlatform.RequestTimeoutSeconds = 30;
	
            // load / login
            yield return TaskManager.StartRoutine(Co_Login(), string.Empty);
            // The reset starts only after Co_Login has finished, because each routine is yielded
            // before the next one begins.
            yield return TaskManager.StartRoutine(Co_ResetDummyUser(account), string.Empty);
        }

        protected IEnumerator Co_ResetDummyUser(UserAccount account)
        {
            Feedback.Info(LOG_TAG, "Resetting Dummy User");
            // A null account is passed through unchanged. The default dummy user is then expected
            // to be the one reset.
            var resetMsg = new ResetDummyUserMsg(this, account);
		
            yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<ResetDummyUserMsg, ResetDummyUserMsg.Success, ResetDummyUserMsg.Failure>(resetMsg, (_success) =>
            {
            }, (_failure) =>
            {
                // Success needs no handling. Only a Failure response ends the test.
                IntegrationTest.Fail("Failed to reset dummy user");
            }), string.Empty);
            Feedback.Log(LOG_TAG, "ResetDummyUser complete");
        }
    }
}
