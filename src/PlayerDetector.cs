/*
 * Forwards trigger enter and exit callbacks to inspector-assigned UnityEvents for any collider,
 * whatever its type.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerDetector : MonoBehaviour {
	public UnityEvent OnPlayerEnter = null;
	public UnityEvent OnPlayerExit = null;

	public bool showGizmos = true;

	void OnDrawGizmos () {
		if (showGizmos) {
			Gizmos.color = Color.green;
			// The 3-unit sphere is only a scene-view marker and is independent of the real
			// collider's size.
			Gizmos.DrawSphere(transform.position, 3f);
		}
	}

	protected virtual void OnTriggerEnter (Collider other) {
		OnPlayerEnter.Invoke ();
	}

	protected virtual void OnTriggerExit (Collider other) {
		OnPlayerExit.Invoke ();
	}

	public void DebugLog(string text) {
		Debug.Log (text);
	}
}
