/*
 * Holds an ordered list of waypoints and an offset limited to the range −1 to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointContainer : MonoBehaviour
{
    [Range(-1, 1)]
    public float offset;

    public List<Waypoint> waypoints = new List<Waypoint>();
}
