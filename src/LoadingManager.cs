/*
 * Starts an additive asynchronous load of sceneName and, running Start as a coroutine, updates the
 * progress bar and text each frame until the load finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LoadingManager : MonoBehaviour
{
    public static LoadingManager Instance;

    public Image progressBar;

    public Text progressValue;

    public string sceneName = "Essential";

    void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        if (sceneName == "Home" && ES2.Exists("START"))
        {
            // Runs before the first yield, in the same frame the load is requested.
            ES2.Delete("START");
        }
        while (!asyncOp.isDone)
        {
            if (progressBar)
            {
                progressBar.fillAmount = asyncOp.progress;
            }

            if (progressValue)
            {
                // A progress of 0.456 shows as 45.60.
                progressValue.text = (asyncOp.progress * 100).ToString("N2");
            }
            yield return null;
        }
    }
}
