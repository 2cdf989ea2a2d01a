/*
 * Base class for scene tests started by TestMNG. Init adds a disabled CallTesting component, and
 * EndTest reports the accumulated log as a pass or a failure depending on TestSuccess.
 */
using Happy.Messages;
using UnityEngine;
using UnityTest;

public class BaseTest : MonoBehaviour
{
    protected TestComponent ActualTest;
    protected CallTesting MainCallTesting;

    protected TestMNG TestManager;
    protected HappyMessageSubscriptionToken SuccessToken;
    protected HappyMessageSubscriptionToken FailureToken;

    protected string TestLog = string.Empty;
    protected bool TestSuccess = true;

    public virtual void Init(TestMNG testManager)
    {
        MainCallTesting = gameObject.AddComponent<CallTesting>();
        MainCallTesting.enabled = false;
    }

    public virtual void Success(string text = "")
    {
        // A pass is signalled by enabling CallTesting with its Pass method, while Failure only
        // logs an error.
        MainCallTesting.methodToCall = CallTesting.Method.Pass;
        MainCallTesting.enabled = true;
        Debug.Log("yeah "+text);
    }

    public virtual void Failure(string text = "")
    {
        Debug.LogError("nope "+text);
    }

    public virtual void EndTest(string text = "")
    {
        if (TestSuccess)
        {
            Success(TestLog);
        }
        else
        {
            Failure(TestLog);
        }
    }


}
