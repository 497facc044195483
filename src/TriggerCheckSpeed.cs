/*
 * Watches a trigger for the object tagged Player. On entry, it polls every checkIteration seconds,
 * raising OnBusDrive each time, until the vehicle's current gear is at or below speedThreshold.
 * Then it calls SpeedBelowThreshold once, which raises OnBusStop unless a subclass overrides it.
 * Leaving the trigger ends the polling at its next check.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerCheckSpeed : MonoBehaviour
{
    public UnityEvent OnBusStop;
    public UnityEvent OnBusDrive;
    public float speedThreshold;
    public float checkIteration;

    bool isInside;

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isInside = true;
            CheckBusSpeed();
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isInside = false;
        }
    }

    protected virtual void CheckBusSpeed()
    {
        // The value compared is the vehicle's current gear, not its speed. A gear at or below the
        // threshold counts as stopped even before the trigger has been left.
        if (BusElementAssistant.Vehicle.currentGear > speedThreshold)
        {
            if (isInside)
            {
                Invoke("CheckBusSpeed", checkIteration);
                OnBusDrive?.Invoke();
            }
        }
        else
        {
            SpeedBelowThreshold();
        }
    }

    protected virtual void SpeedBelowThreshold()
    {
        OnBusStop.Invoke();
    }
}
