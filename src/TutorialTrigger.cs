/*
 * Invokes OnTrigger when a collider tagged triggerTag enters this trigger, and logs the name and
 * tag of every collider that enters.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialTrigger : MonoBehaviour
{

    public string triggerTag;
    public UnityEvent OnTrigger;

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.name + " " + other.tag);
        if (other.CompareTag(triggerTag))
        {
            OnTrigger.Invoke();
        }
    }
}
