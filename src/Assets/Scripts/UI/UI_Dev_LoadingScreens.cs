/*
 * Dev scene that creates the default loading screen and additively loads the UI_LoadingScreen
 * scene. Once that scene has loaded, it activates the hints component on the scene's first root
 * object. Exit unloads that scene and this object's own scene.
 */
using Crashers;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class UI_Dev_LoadingScreens : MonoBehaviour {

    [Inject]
    ILoadingScreenFactory LoadingScreenFactory;

    ILoadingScreen loadingScreen;

    UI_LoadingWithHints hints;

    Scene scene;

    /// <summary>
    /// Runs after Zenject injection, so the factory is set before the coroutine uses it.
    /// </summary>
    [PostInject]
    void Init() {
        StartCoroutine(Co_Load());
    }

    IEnumerator Co_Load() {
        loadingScreen = LoadingScreenFactory.Create(Crashers.LoadingScreenId.Default);
        SceneManager.LoadScene("UI_LoadingScreen", LoadSceneMode.Additive);

        // Polls once per frame until the scene is loaded; ChangeScreen does nothing until hints is
        // found.
        do {
            scene = SceneManager.GetSceneByName("UI_LoadingScreen");
            yield return null;
        } while (!scene.isLoaded);

        hints = scene.GetRootGameObjects()[0].GetComponent<UI_LoadingWithHints>();
        hints.gameObject.SetActive(true);
    }

    public void ChangeScreen() {
        if (hints!=null)
        {
            hints.Show();
        }
    }

    public void Exit() {
        SceneManager.UnloadScene(scene);
        SceneManager.UnloadScene(this.gameObject.scene);
    }
}
