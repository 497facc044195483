/*
 * While the object is selected in the editor, draws one-unit wire spheres at this point and, in
 * red, at its target waypoint.
 */
using UnityEngine;

public class CrowdPoint : MonoBehaviour {

    public Waypoint target;

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, 1);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(target.transform.position, 1);
    }
}
