/*
 * Receives injected services, then after injection finds the sibling BaseTest and starts it by
 * passing itself to Init.
 */
using Happy.Messages;
using UnityEngine;
using Zenject;

public class TestMNG : MonoBehaviour
{
    [Inject]
    public Crashers.UserAccount UserAccount;

    [Inject]
    public IHappyMessengerHub MessengerHub;

    BaseTest test;


    [PostInject]
    public void StartTest()
    {
        test = GetComponent<BaseTest>();
        test.Init(this);
    }

}
