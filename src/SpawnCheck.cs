/*
 * Spawns a traffic car half a second after being enabled, unless a collider enters its trigger
 * first, which cancels the spawn. Either way the checker deactivates itself afterwards, so each
 * enable gives at most one spawn.
 */
using UnityEngine;

public class SpawnCheck : MonoBehaviour
{
    public Waypoint waypoint;

    Vector3 carScale = new Vector3(1, 1, 1);

    void OnTriggerEnter(Collider other)
    {
        CancelInvoke("Spawn");
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        Invoke("Spawn", 0.5f);
    }

    void Spawn()
    {
        // AIManager.AI may return null, which skips spawning but still deactivates the checker.
        AIWheelDrive ai = AIManager.AI;
        if (ai != null)
        {
            Waypoint wp = waypoint;
            ai.transform.position = wp.transform.position;
            // The car faces the following waypoint and targets it, not the waypoint it spawns on.
            ai.transform.LookAt(wp.Next.transform.position);
            ai.transform.localScale = carScale;
            ai.waypoint = wp.Next;
        }

        gameObject.SetActive(false);
    }
}
