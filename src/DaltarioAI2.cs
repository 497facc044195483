/*
 * Moves the object straight at a waypoint without physics forces: each fixed step it turns toward
 * wp, then slides forward speed units per second.
 */
using UnityEngine;

public class DaltarioAI2 : MonoBehaviour
{
    public Waypoint wp;
    public float maxSteerAngle = 45f;
    public float speed = 2f;
    public float newsteer;
    public WheelCollider wheel;

    void FixedUpdate()
    {
        ApplySteering();
        Drive();
    }

    void ApplySteering()
    {
        Vector3 relativeVector = transform.InverseTransformPoint(wp.transform.position);
        // A waypoint 90 degrees to the side gives the full 45, so the turn rate is 45 degrees per
        // second.
        newsteer = (relativeVector.x / relativeVector.magnitude) * maxSteerAngle;

        Quaternion rot = Quaternion.LookRotation(relativeVector);
        // Turn rate in degrees per second is the size of newsteer, so it is zero when facing the
        // target.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rot, Time.deltaTime * Mathf.Abs(newsteer));
    }

    void Drive()
    {
        var mv = transform.position + transform.forward;

        // MoveTowards a point one unit ahead: with speed 2 and a 0.02 s step the object moves 0.04
        // units.
        this.transform.position = Vector3.MoveTowards(transform.position, mv, Time.deltaTime * speed);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(wp.transform.position, 2);
    }
}
