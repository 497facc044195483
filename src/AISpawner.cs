/*
 * Places pooled AI cars at random waypoints from wp. Spawn copies wp into wpBackup and starts
 * SpawnCar, which draws points through _wp so each waypoint is used at most once until the copy
 * runs out and is refilled. A point with colliders in mask within 5 units is skipped. Otherwise a
 * car from AIManager.AI is placed there, facing the point's Next, which becomes its target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AISpawner : PlayerDetector
{

    public List<Waypoint> wp;
    public List<Waypoint> wpBackup;
    public int maxCar = 2;
    public LayerMask mask;

    Waypoint _wp
    {
        get
        {
            // Picks a random entry and removes it; wpBackup must not be empty, which SpawnCar
            // ensures by refilling first.
            var t = this.wpBackup[UnityEngine.Random.Range(0, wpBackup.Count)];
            this.wpBackup.Remove(t);
            return t;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawCube(this.transform.position, new Vector3(3, 3, 3));
    }

    private void OnDrawGizmosSelected()
    {

        Gizmos.color = Color.red;

        foreach (Waypoint t in wp)
        {
            Gizmos.DrawSphere(t.transform.position, 2);
        }
    }

    public void Spawn()
    {
        this.wpBackup = new List<Waypoint>(this.wp);
        StartCoroutine("SpawnCar");
    }

    IEnumerator SpawnCar()
    {
        var rand = UnityEngine.Random.Range(3, wp.Count);
        for (int a = 0; a < rand; a++)
        {
            if (wpBackup.Count <= 0)
            {

                wpBackup = new List<Waypoint>(this.wp);
            }

            // One point per round: the overlap test checks the point the car is placed at.
            var wp = _wp;
            if (Physics.CheckSphere(wp.transform.position, 5, mask))
            {
                Debug.Log("overlap");
            }
            else
            {
                var ai = AIManager.AI;
                if (ai != null)
                {
                    ai.transform.position = wp.transform.position;
                    ai.transform.LookAt(wp.Next.transform.position);
                    ai.waypoint = wp.Next;
                }

                // Integer Range excludes the upper bound, so this is always 1: one second passes
                // after each placed car.
                int ran = UnityEngine.Random.Range(1, 2);
                yield return new WaitForSeconds(ran);
            }
        }
    }
}
