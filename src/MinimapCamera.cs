/*
 * When enabled, moves this camera over the vehicle while keeping its own height.
 */
using UnityEngine;

public class MinimapCamera : MonoBehaviour
{
    #region Messages

    void OnEnable()
    {
        Vector3 pos = BusElementAssistant.Vehicle.transform.position;
        pos.y = transform.position.y;
        transform.position = pos;
    }

    #endregion
}
