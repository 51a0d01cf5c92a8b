using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    public static LoadingManager instance;

    void Awake()
    {
        instance = this;
    }

    public Scene getActiveScene()
    {
        return SceneManager.GetActiveScene();
    }

    // There is no loading screen and no asynchronous load here: both flags are accepted for the
    // callers and have no effect.
    public void LoadScene(string sceneName, bool showLoadingScreen, bool loadAsync)
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(sceneName);
    }
}
