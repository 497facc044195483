/*
 * Raises an inspector-assigned event whenever this component or its object is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class DisabledBehaviour : MonoBehaviour {

	public UnityEvent onDisabled;

	void OnDisable()
	{
		if(onDisabled != null)
			onDisabled.Invoke();
	}
}
