/*
 * A node in a branching waypoint graph. Next returns one random entry from nextTargets, or null at
 * a dead end. Entering a trigger tagged AddWaypoint registers the node with SpawnSphere, and
 * leaving it unregisters the node. A RemoveWaypoint trigger also unregisters it. The gizmos draw
 * green links to each next node and a blue sphere of gizmoRadius.
 */
using System.Collections.Generic;
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    public List<Waypoint> nextTargets = new List<Waypoint>();
    public float targetAngularSpeed = 5f;
    public float gizmoRadius = 1;

    public Waypoint Next
    {
        get
        {
            // Random.Range with ints excludes the upper bound, so every index 0 to Count−1 can
            // come up, and a new one is picked on each read.
            if (nextTargets.Count == 0)
            {
                return null;
            }
            if (nextTargets.Count > 0)
            {
                return nextTargets[UnityEngine.Random.Range(0, nextTargets.Count)];
            }
            return null;
        }
    }
    void OnDrawGizmos()
    {
        for (int i = 0; i < nextTargets.Count; i++)
        {
            Gizmos.color = Color.green;
            // Null slots in nextTargets are skipped when drawing, but Next can still return them.
            if (nextTargets[i] != null)
            {
                Gizmos.DrawLine(transform.position, nextTargets[i].transform.position);
            }
        }
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, gizmoRadius);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("AddWaypoint"))
        {
            SpawnSphere.Instance.AddWaypoint(this);
        }
        else if (other.CompareTag("RemoveWaypoint"))
        {
            SpawnSphere.Instance.wp.Remove(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("AddWaypoint"))
        {
            SpawnSphere.Instance.wp.Remove(this);
        }
    }
}
