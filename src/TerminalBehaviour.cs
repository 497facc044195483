/*
 * Runs a terminal trigger. On entry, it sets GameManager.terminal and replaces OnBusStop's
 * listeners with one that ends the trip and makes this terminal's map the new start location. When
 * the bus slows on the correct side, the door button appears and OnBusStop becomes the door's
 * event. The exception is the terminal the trip started from, which refuses until the scaled
 * distance reaches 100.
 */
using UnityEngine;

public class TerminalBehaviour : TriggerCheckSpeed
{
    Vector3 forward;
    Quaternion forwardQ;

    public PassengerWaypoint rendevouzPoint;
    public string map;
    public GameObject instruction;

    private void OnEnable()
    {
        // Unlike the stops, a terminal's forward is its local +X.
        forward = transform.TransformDirection(1, 0, 0);
        forwardQ = Quaternion.LookRotation(forward);
        if (map == EasySaveManager.Start_Location)
        {
            // The instruction object shows at every terminal except the start location.
            instruction.SetActive(false);
        }
        else
        {
            instruction.SetActive(true);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        GameManager.terminal = rendevouzPoint;
        // Base entry may already have handed OnBusStop to the door. That hand-off shares the same
        // object, so the listener added here still reaches it.
        OnBusStop.RemoveAllListeners();
        OnBusStop.AddListener(() =>
        {
            GameManager.EndTrip();
            EasySaveManager.Start_Location = map;
        });
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        if (other.CompareTag("Player")) BusElementAssistant.ToggleDoorButton(false);
    }

    protected override void SpeedBelowThreshold()
    {
        Debug.Log(map + " " + EasySaveManager.Start_Location +" "+BusElementAssistant.TotalDistance);
        // TotalDistance is 16 times the raw distance, so this needs a raw distance of 6.25 before
        // the start terminal accepts the bus.
        if (map == EasySaveManager.Start_Location && BusElementAssistant.TotalDistance < 100)
        {
            Debug.Log("drop di terminal yang sama dibawah 100");
        }
        else
        {
            Vector3 cross = Vector3.Cross(BusElementAssistant.Vehicle.transform.TransformDirection(Vector3.forward), forward);
            if (cross.y > 0)
            {
                BusElementAssistant.ToggleDoorButton(true);
                BusElementAssistant.OnDoorOpen = OnBusStop;
            }
            else
            {
                Debug.Log("wrong side");
            }
        }
    }
}
