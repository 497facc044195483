/*
 * Relays the renderer became-visible and became-invisible callbacks to inspector-assigned
 * UnityEvents; Unity sends these only to objects that have a Renderer.
 */
using UnityEngine;
using UnityEngine.Events;

public class VisibilityBehaviour : MonoBehaviour {
	public UnityEvent OnVisible;
	public UnityEvent OnInvisible;

	void OnBecameVisible () {
		OnVisible.Invoke ();
	}

	void OnBecameInvisible () {
		OnInvisible.Invoke ();
	}
}
