/*
 * Unloads the Loading scene asynchronously when enabled, but only if the LoadingManager instance
 * exists and its object is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Map : MonoBehaviour
{
    #region Messages

    void OnEnable ()
    {
        if (LoadingManager.Instance != null && LoadingManager.Instance.gameObject.activeSelf)
        {
            SceneManager.UnloadSceneAsync("Loading");
        }
	}
    #endregion
}
