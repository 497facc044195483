/*
 * When a collider tagged Bus enters, sends SetWaypoint with alterWaypoint to that object and all
 * of its children.
 */
using UnityEngine;

public class WaypointAlter : MonoBehaviour
{
    public Waypoint alterWaypoint;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Bus"))
            other.BroadcastMessage("SetWaypoint", alterWaypoint);
    }
}
