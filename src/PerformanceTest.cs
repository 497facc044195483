/*
 * Test helpers wired to UI: toggle an object's active state, cycle the main camera through preset
 * positions, and load a scene by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PerformanceTest : MonoBehaviour
{

    #region Attributes
    public Vector3[] camPos;
    private int camIndex;
    #endregion

    #region Utilities
    public void ToggleGameobject(GameObject go)
    {
        go.SetActive(!go.activeSelf);
    }

    public void SetCamera()
    {
        // Increments before wrapping, so the first call moves to index 1; with 3 positions the
        // order is 1, 2, 0.
        camIndex = ++camIndex % camPos.Length;
        Camera.main.transform.position = camPos[camIndex];
    }

    public void GotoScene(int i)
    {
        SceneManager.LoadScene(i);
    }
    #endregion
}
