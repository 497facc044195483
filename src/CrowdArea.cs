/*
 * Places up to totalAI vehicles from AIManager at one spawn waypoint, one every 1.5 seconds. Each
 * takes the waypoint's rotation and heads for the waypoint after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrowdArea : MonoBehaviour {

    public Waypoint spawnPoint;

    public int totalAI = 5;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    #region Request
    public void Populate()
    {
        StartCoroutine("Spawn");
    }
    #endregion

    #region Helper
    IEnumerator Spawn()
    {
        for (int i = 0; i < totalAI; i++)
        {
            AIWheelDrive _ai = AIManager.AI;
            // A null result places nothing but still waits, so with totalAI 5 the coroutine always
            // runs for 7.5 seconds.
            if (_ai != null)
            {
                _ai.transform.position = spawnPoint.transform.position;
                _ai.waypoint = spawnPoint.Next;
                _ai.transform.rotation = spawnPoint.transform.rotation;
            }

            yield return new WaitForSeconds(1.5f);
        }
    }
    #endregion


}
