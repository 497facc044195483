/*
 * Adds a list of previous waypoints, so a path can be walked backwards. Prev returns null when the
 * list is empty; otherwise it picks one entry at random, picking again on each read.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassengerWaypoint : Waypoint
{
    public List<Waypoint> previousTarget = new List<Waypoint>();

    public Waypoint Prev
    {
        get
        {
            if (previousTarget.Count == 0)
            {
                return null;
            }
            if (previousTarget.Count > 0)
            {
                return previousTarget[UnityEngine.Random.Range(0, previousTarget.Count)];
            }
            return null;
        }
    }
}
