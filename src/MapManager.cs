using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the start map next to "Essential" and streams the towns TownDetector asks for. Once the
/// start map is in, a saved last session ("lastposition") is resumed at its checkpoint.
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager _Instance;

    /// <summary>
    /// Scene name of the start map; SpawnPoint places the bus only at the point of this location.
    /// </summary>
    public string startMap = "BDG";

    public static string StartMap
    {
        get
        {
            return _Instance.startMap;
        }
    }

    private void Awake()
    {
        _Instance = this;
    }

    void Start()
    {
        AddScene(StartMap, true);
    }

    /// <summary>
    /// Loads the scene additively. For the start map (isStartMap) the last session, when one is
    /// saved, is resumed once the scene is in.
    /// </summary>
    public static void AddScene(string sceneName, bool isStartMap)
    {
        _Instance.StartCoroutine(_Instance.LoadScene(sceneName, isStartMap));
    }

    public static void RemoveScene(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }

    IEnumerator LoadScene(string sceneName, bool isStartMap)
    {
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        if (isStartMap && ES2.Exists(EasySaveManager.LAST_POS))
        {
            BusElementAssistant.ContinueLastSession();
        }
    }
}
