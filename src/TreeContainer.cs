/*
 * Shows or hides the container each time UIManager raises OnTreeToggle, but only while this
 * component is enabled.
 */
using UnityEngine;

public class TreeContainer : MonoBehaviour {

    public GameObject container;

    private void OnEnable()
    {
        UIManager.OnTreeToggle += Toggle;
    }

    private void OnDisable()
    {
        UIManager.OnTreeToggle -= Toggle;
    }

    void Toggle()
    {
        container.SetActive(!container.activeSelf);
    }
}
