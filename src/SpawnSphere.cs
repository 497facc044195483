/*
 * Repeatedly moves a single SpawnCheck onto random waypoints and activates it there. Each round
 * makes several placements one second apart, then schedules the next round 3 s later with Invoke.
 * AddWaypoint keeps only the four most recent waypoints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnSphere : MonoBehaviour
{

    public static SpawnSphere Instance;
    public List<Waypoint> wp;
    public LayerMask mask;
    public SpawnCheck checker;

    Waypoint waypoint
    {
        get
        {
            // This throws on an empty list, which is why SpawnCar checks the count before reading
            // it.
            return wp[Random.Range(0, wp.Count)];
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Spawn();
    }

    void Spawn()
    {
        StartCoroutine("SpawnCar");
    }

    #region Spawn

    public void AddWaypoint(Waypoint p)
    {
        wp.Add(p);
        // When the list grows past four, the oldest entry is dropped first.
        if (wp.Count > 4)
        {
            wp.RemoveAt(0);
        }
    }

    IEnumerator SpawnCar()
    {
        // Unity's integer Random.Range returns its minimum when the maximum is not larger, so with
        // four or fewer waypoints a round has 3 placements.
        int rand = Random.Range(3, wp.Count);

        for (int i = 0; i < rand; i++)
        {
            if (wp.Count > 0)
            {
                var w = waypoint;
                checker.transform.position = w.transform.position;
                checker.transform.rotation = w.transform.rotation;
                checker.waypoint = w;
                checker.gameObject.SetActive(true);
            }
            // The upper bound is exclusive, so ran is always 1.
            int ran = Random.Range(1, 2);
            yield return new WaitForSeconds(ran);
        }
        Invoke("Spawn", 3);
    }
    #endregion
}
