/*
 * Loads the Main scene additively, then waits until GS.Available is true. It then builds an
 * inactive TestManager object that carries the test component named by TestName, a TestMNG and a
 * composition root, and activates it.
 */
using System.Collections;
using System.Collections.Generic;
using Crashers.Installers;
using UnityEngine;
using Zenject;
using GameSparks.Core;

public class TestSceneLoader : MonoBehaviour
{
    [SerializeField]
    private string TestName;

    /// <summary>
    /// Because this field is static, only the first loader to start in a run loads Main.
    /// </summary>
    private static string LoadedScene;

    private void Start()
    {
        if (LoadedScene == null)
            LoadScene("Main");

        StartCoroutine(BusyWaitInitialization());
    }

    public void LoadScene(string sceneName)
    {
        ZenUtil.LoadSceneAdditive(sceneName);
        LoadedScene = sceneName;
    }

    IEnumerator BusyWaitInitialization()
    {
        while (!GS.Available)
        {
            yield return null;
        }

        GameObject _go = new GameObject();
        // The object stays inactive until all components and installers are set, because the root
        // only injects while active.
        _go.SetActive(false);
        _go.transform.SetParent(transform.parent);
        _go.name = "TestManager";
        _go.AddComponent(System.Type.GetType(TestName));
        _go.AddComponent<TestMNG>();
        EmptyInstaller _eInstaller = _go.AddComponent<EmptyInstaller>();
        CompositionRoot _cRoot = _go.AddComponent<CompositionRoot>();
        _cRoot.OnlyInjectWhenActive = true;
        _cRoot.Installers = new MonoInstaller[]
        {
            _eInstaller
        };
        _go.SetActive(true);
    }
}
