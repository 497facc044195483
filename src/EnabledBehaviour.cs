/*
 * Raises an inspector-assigned event whenever this component or its object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnabledBehaviour : MonoBehaviour {

	public UnityEvent onEnabled;

	void OnEnable()
	{
		if(onEnabled != null)
			onEnabled.Invoke();
	}
}
