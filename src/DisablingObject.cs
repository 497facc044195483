/*
 * Deactivates its own GameObject, callable from UI events.
 */
using UnityEngine;

public class DisablingObject : MonoBehaviour {

	public void Disable()
    {
        gameObject.SetActive(false);
    }
}
