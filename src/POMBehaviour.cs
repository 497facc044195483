/*
 * Runs a fuel station trigger. While the bus is inside, the station's engine button is wired to
 * raise OnEngineOff and show the amount panel, but only when the engine is not starting. When the
 * bus slows on the correct side, the warning appears and OnBusStop fires through the base class.
 * Leaving the trigger unwires the button and hides the warning.
 */
using UnityEngine;
using UnityEngine.Events;

public class PomBehaviour : TriggerCheckSpeed
{
    public UnityEvent OnEngineOff;

    Vector3 forward;
    Quaternion forwardQ;

    bool isRefilling;

    private void OnEnable()
    {
        forward = transform.TransformDirection(0, -1, 0);
        forwardQ = Quaternion.LookRotation(forward);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.name + " " + other.tag);
        base.OnTriggerEnter(other);

        // One listener however many colliders enter; the exit's RemoveAllListeners clears it.
        SPBUManager.EngineButton.onClick.RemoveAllListeners();
        SPBUManager.EngineButton.onClick.AddListener(() =>
        {
            if (!BusElementAssistant.Vehicle.engineStarting)
            {
                OnEngineOff.Invoke();
                SPBUManager.ShowAmount();
                SPBUManager.ShowWarning(false);
            }
        });
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        SPBUManager.EngineButton.onClick.RemoveAllListeners();
        SPBUManager.ShowWarning(false);
    }

    protected override void SpeedBelowThreshold()
    {
        Debug.Log("masuk pom");
        // Uses the same side test as the bus stop: y is positive when the station's local −Y
        // points to the bus's right.
        Vector3 cross = Vector3.Cross(BusElementAssistant.Vehicle.transform.TransformDirection(Vector3.forward), forward);
        if (cross.y > 0)
        {
            SPBUManager.ShowWarning(true);
            // Calling the base here is what raises OnBusStop, and it only happens on the correct
            // side.
            base.SpeedBelowThreshold();
        }
        else
        {
            Debug.Log("wrong side");
        }
    }
}
