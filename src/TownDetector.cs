/*
 * Loads a connecting scene through MapManager and unloads it 5 seconds after RemovingMap. Calling
 * LoadMap within those 5 seconds cancels the unload instead of adding the scene again.
 */
using UnityEngine;

public class TownDetector : PlayerDetector
{
    BoxCollider col;
    public string connectionScene = "SMG-JGJ";

    bool removing;

    #region Helper
    private void Awake()
    {
        col = GetComponent<BoxCollider>();
    }

    #endregion

    #region Command/Request
    public void LoadMap()
    {
        if (removing)
        {
            CancelInvoke("RemoveMap");
            removing = false;
        }
        else
        {
            MapManager.AddScene(connectionScene, false);
        }
    }

    public void RemovingMap()
    {
        removing = true;
        Invoke("RemoveMap", 5f);
    }

    private void RemoveMap()
    {
        MapManager.RemoveScene(connectionScene);
        removing = false;
    }
    #endregion
}
