/*
 * Tests a fixed list of save game versions one after another through the messenger hub. Each
 * SendRequest drops the previous success and failure subscriptions, advances actualVersion,
 * subscribes handlers that log the result and request the next version, and publishes a request
 * message. After the last version, whichever handler fires calls EndTest.
 */
using Crashers;
using Crashers.Installers;
using UnityTest;
using Zenject;

public class TestOldSaveGames : BaseTest
{
    /// <summary>
    /// Holds the index of the next version to send, and it is advanced before each publish. After
    /// 5020 is sent it is 1, so a reply sends 5021. After 5024 it is 5, which equals the array
    /// length, so the next reply ends the test.
    /// </summary>
    int actualVersion = 0;

    //Set all saveGame versions (it's just added to the jsons, because you can't put
    //a large object with new in attribute)
    int[] VersionsToTest = new int[] { 5020,5021,5022,5023,5024 };

    public override void Init(TestMNG testManager)
    {
        base.Init(testManager);
        TestManager = testManager;
        ActualTest = GetComponentInParent<TestComponent>();
        StartTest();
    }

    void StartTest()
    {
        SendRequest(VersionsToTest[actualVersion]);
    }

    void SendRequest(int saveGameVersion)
    {
        //Unsubscribe from last messages
        if (SuccessToken != null)
        {
            TestManager.MessengerHub.Unsubscribe<TestOldSaveGamesMsg.Success>(SuccessToken);
        }
        if (FailureToken != null)
        {
            TestManager.MessengerHub.Unsubscribe<TestOldSaveGamesMsg.Failure>(FailureToken);
        }

        actualVersion++;

        //Subscribe to new tests
        SuccessToken = TestManager.MessengerHub.Subscribe<TestOldSaveGamesMsg.Success>(_ =>
        {
            TestLog += " Version " + saveGameVersion + " SUCCESS\n";
            if (actualVersion < VersionsToTest.Length)
            {
                SendRequest(VersionsToTest[actualVersion]);
            }
            else
            {
                EndTest();
            }
        });
        FailureToken = TestManager.MessengerHub.Subscribe<TestOldSaveGamesMsg.Failure>(_ =>
        {
            // A single failure fails the whole run, but the remaining versions are still tested.
            TestSuccess = false;
            TestLog += " Version " + saveGameVersion + " FAILURE\n";
            if (actualVersion < VersionsToTest.Length)
            {
                SendRequest(VersionsToTest[actualVersion]);
            }
            else
            {
                EndTest();
            }
        });

        UnityEngine.Debug.Log("Sending " + saveGameVersion);
        TestManager.MessengerHub.Publish(new TestOldSaveGamesMsg(this,saveGameVersion,5025));
    }

}
