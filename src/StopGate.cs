/*
 * A barrier gate driven by raycasts in FixedUpdate. While it is closed, a ray along the pivot's -Z
 * axis waits for a vehicle, and the gate then opens after a random delay. While it is open, two
 * rays around the pivot's down axis tell when the vehicle has gone past, and the gate drops back.
 * isOpen and isProcess hold the state, and subclasses change each step through the virtual
 * methods.
 */
using UnityEngine;

public class StopGate : MonoBehaviour
{
    public GameObject gate;

    public Transform pivot;

    public bool isOpen;
    public bool isProcess;
    public bool hasPassed;

    /// <summary>
    /// Set in Start: the closed position is where the gate begins, and the open one is 5 units
    /// higher.
    /// </summary>
    private Vector3 closePos;
    private Vector3 openPos;

    /// <summary>
    /// -1 sets every bit, so by default the rays hit all layers.
    /// </summary>
    public LayerMask vehicleLayers = -1;
    public float closeDurationMin = 3;
    public float closeDurationMax = 5;

    public float closeRayLength = 5;

    public float openRayLength = 10;
    public float openRayDegree1 = 45;
    public float openRayDegree2 = 0;

    #region Monobehavior
    void Start()
    {
        closePos = gate.transform.position;
        openPos = closePos;
        openPos.y += 5;
    }

    private void FixedUpdate()
    {
        // No rays are cast while an opening is pending, so one vehicle triggers only one opening.
        if (isProcess) return;

        Vector3 forward = pivot.position;
        RaycastHit hit;

        //closing
        if (!isOpen)
        {
            Vector3 rayDir = pivot.TransformDirection(new Vector3(0, 0, 1));
            MiscManager.DrawRay(forward, Quaternion.AngleAxis(0, transform.up) * -rayDir * closeRayLength, Color.green);

            // AngleAxis with 0 degrees is the identity rotation, so the ray runs straight along
            // the pivot's -Z axis for closeRayLength.
            if (Physics.Raycast(forward, Quaternion.AngleAxis(0, transform.up) * -rayDir, out hit,
                closeRayLength, vehicleLayers))
            {
                MiscManager.DrawRay(forward, Quaternion.AngleAxis(0, transform.up) * -rayDir * closeRayLength, Color.red);

                ProcessGate(hit);
            }
        }
        //opened
        else
        {
            // Reset on every open frame, so it is true only in the frame where ClosingGate or
            // CheckingGate sets it.
            hasPassed = false;

            Vector3 rayDir = pivot.TransformDirection(new Vector3(0, -1, 0));
            MiscManager.DrawRay(forward, Quaternion.AngleAxis(openRayDegree1, transform.right) * rayDir * openRayLength, Color.green);
            MiscManager.DrawRay(forward, Quaternion.AngleAxis(openRayDegree2, transform.forward) * rayDir * openRayLength, Color.green);

            if (Physics.Raycast(forward, Quaternion.AngleAxis(openRayDegree1, transform.right) * rayDir, out hit,
                openRayLength, vehicleLayers))
            {
                RaycastHit hitA;
                // The vehicle counts as passed when the ray tilted by openRayDegree1 still hits
                // but the ray turned by openRayDegree2 no longer does.
                if (!Physics.Raycast(forward, Quaternion.AngleAxis(openRayDegree2, transform.forward) * rayDir, out hitA,
                    openRayLength, vehicleLayers))
                {
                    MiscManager.DrawRay(forward, Quaternion.AngleAxis(openRayDegree1, transform.right) * rayDir * openRayLength, Color.red);

                    ClosingGate(hit);
                }
            }
            else
            {
                CheckingGate();
            }
            // Closes in the same frame that hasPassed was set.
            if (hasPassed)
            {
                CloseGate();
            }
        }
    }
    #endregion

    #region Helper
    #endregion

    #region Command/Request

    public void Reset()
    {
        CloseGate();
    }

    protected virtual void ClosingGate(RaycastHit hit)
    {
        hasPassed = true;
    }

    protected virtual void ProcessGate(RaycastHit hit)
    {
        isProcess = true;
        // Uses float Random.Range, so with the defaults the gate opens somewhere from 3 to 5
        // seconds later.
        Invoke("OpenGate", Random.Range(closeDurationMin, closeDurationMax));
    }

    protected virtual void CheckingGate()
    {
    }

    protected virtual void OpenGate()
    {
        isOpen = true;
        isProcess = false;
        gate.transform.position = openPos;
    }

    protected virtual void CloseGate()
    {
        isOpen = false;
        isProcess = false;
        gate.transform.position = closePos;
    }
    #endregion

}
