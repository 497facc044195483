/*
 * Drives a simple traffic car along waypoints in LateUpdate. Each frame, FixedRaycast first
 * adjusts speed from four forward rays. The car then turns toward its current waypoint and moves
 * along its own forward axis, going on to a randomly chosen next waypoint when close enough.
 * OnEnable starts a 20-second timer after which the car is recycled, and a dead end recycles it at
 * once. Touching the Player sets isDamage, which stops movement until the next enable.
 */
using UnityEngine;

public class SimpleAI : MonoBehaviour
{
    public float maxSpeed = 25f;
    public float angularSpeed = 8f;
    public float waypointArriveDistance = 5f;
    public bool canMove = true;
    public Waypoint waypoint;
    public float speed;

    public float targetSpeed;
    public bool limitSpeed;

    // The layer we will consider obstacles
    public LayerMask obstacleLayer = -1;
    Vector3 relativePos;
    Vector3 targetPos;
    Quaternion targetRot;
    public bool canOvertake;

    //used for raycasts
    public int wideRayLength = 5;
    public int tightRayLength = 8;
    public int sideRayLength = 1;

    public bool nearPlayer, isDamage;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.TransformPoint(new Vector3(0f, 0f, 1f)), 1f);
    }

    private void LateUpdate()
    {
        // Raycasting runs before the early return, so speed keeps easing even while the car is
        // halted. When the path is clear, it also sets canMove back to true.
        FixedRaycast();

        if (!canMove || isDamage)
            return;

        targetRot = Quaternion.LookRotation(waypoint.transform.position - transform.position);
        // angularSpeed is in degrees per second. It changes to the waypoint's targetAngularSpeed
        // on arrival, so each waypoint sets how fast the car turns toward the next one.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, Time.deltaTime * angularSpeed);

        targetPos = transform.position;
        targetPos += transform.forward;

        // The target is one unit ahead, and MoveTowards does not overshoot, so each frame moves at
        // most one unit, even at high speed.
        transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime * speed * 0.5f);

        if (Vector3.Distance(transform.position, waypoint.transform.position) < waypointArriveDistance)
        {
            angularSpeed = waypoint.targetAngularSpeed;

            // Next may pick a different branch on each read. A dead end returns the car to the
            // pool at once, as its timer would.
            if (waypoint.Next != null)
            {
                waypoint = waypoint.Next;

            }
            else
            {
                CancelRecycle();
                Recycling();
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            isDamage = true;
        }
    }

    void OnEnable()
    {
        isDamage = false;
        // Any pending timer from an earlier life is not cancelled here; the timer starts again
        // from 20 seconds on every enable.
        StartRecycle(20f);
    }

    public void SetNearPlayer(bool b)
    {
        nearPlayer = b;
    }

    void FixedRaycast()
    {
        bool hitLeftAngle = false;
        bool hitLeftAngleExtended = false;

        Vector3 fwdPos = transform.TransformDirection(new Vector3(0f, 0f, 1f));
        // Rays start half a unit above the pivot.
        Vector3 boxColliderCenter = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);

        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(25, transform.up) * fwdPos * (float)wideRayLength, Color.white);//wide left
        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-25, transform.up) * fwdPos * (float)wideRayLength, Color.white);//wide right
        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(7, transform.up) * fwdPos * (float)tightRayLength, Color.white);//tight left
        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-7, transform.up) * fwdPos * (float)tightRayLength, Color.white);//tight right

        RaycastHit hit;
        // Wide casting left
        if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(25, transform.up) * fwdPos, out hit, (float)wideRayLength, obstacleLayer))
        {
            hitLeftAngle = true;
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(25, transform.up) * fwdPos * (float)wideRayLength, Color.red);
        }
        // Wide casting right
        if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(-25, transform.up) * fwdPos, out hit, (float)wideRayLength, obstacleLayer))
        {
            hitLeftAngle = true;
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-25, transform.up) * fwdPos * (float)wideRayLength, Color.red);
        }
        // Tight casting left
        if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(7, transform.up) * fwdPos, out hit, (float)tightRayLength, obstacleLayer))
        {
            hitLeftAngleExtended = true;
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(7, transform.up) * fwdPos * (float)tightRayLength, Color.red);
        }
        // Tight casting right
        if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(-7, transform.up) * fwdPos, out hit, (float)tightRayLength, obstacleLayer))
        {
            hitLeftAngleExtended = true;
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-7, transform.up) * fwdPos * (float)tightRayLength, Color.red);
        }

        // Final ray input and raycasting determination.
        if (hitLeftAngle || hitLeftAngleExtended)
        {
            // Blocked: speed falls quickly toward 0. At 60 fps the factor is about 0.042, so 25
            // drops to about 23.96 in one frame.
            speed = Mathf.Lerp(speed, 0f, Time.deltaTime * 2.5f);
        }
        else
        {
            canMove = true;
            // Clear: speed rises toward maxSpeed more than ten times slower than it falls, with a
            // factor of about 0.0033 per frame at 60 fps.
            speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime * 0.2f);
        }
    }

    /// <summary>
    /// Uses a string-based Invoke, so CancelRecycle only cancels calls to Recycling and leaves
    /// other invokes alone.
    /// </summary>
    public void StartRecycle(float d = 5f)
    {
        Invoke("Recycling", d);
    }

    public void CancelRecycle()
    {
        CancelInvoke("Recycling");
    }

    void Recycling()
    {
        AIManager.OnRecycle();
        this.Recycle();
    }
}
