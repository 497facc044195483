/*
 * Populate places one agent from AIManager.GetAI(false) at each crowd point, facing that point's
 * target, which becomes the agent's waypoint; points where no agent is returned are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class AISpawner2 : PlayerDetector
{

    public List<CrowdPoint> cp;

    private void OnDrawGizmos()
    {
        Gizmos.DrawCube(this.transform.position, new Vector3(3, 3, 3));
    }

    public void Populate()
    {
        Debug.Log("Populate");
        for (int a = 0; a < cp.Count; a++)
        {
            var ai = AIManager.GetAI(false);
            if (ai != null)
            {
                var target = cp[a].target;

                ai.waypoint = target;
                ai.transform.position = cp[a].transform.position;
                ai.transform.LookAt(target.transform.position);
            }

        }

    }
}
