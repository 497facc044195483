/*
 * Adds two modes to the RCC AI driver. Without overtaking, one forward ray on the vehicle layer
 * stops the bus behind another vehicle, and this ray grows with speed. With overtaking, six angled
 * rays against obstacles and vehicles add up to a steering offset that can override waypoint
 * following. A trigger tagged TrafficLamp sets inTrafficLamp. While that flag is set, the brake
 * ray is skipped and the base class's reset is held back. The overridden methods share the
 * inherited fields inBrakeZone, rayInput, raycasting and ignoreWaypointNow.
 */
using UnityEngine;

public class DaltarioBusAI : RCC_AICarController
{
    public LayerMask vehicleLayer = -1;
    public LayerMask layerMask = -1;
    public bool canOvertake;
    public bool inTrafficLamp;
    public bool canReverse;
    public float minRayLength = 2.5f;
    public float brakeRayLength;

    /// <summary>
    /// FixedRaycasts overwrites brakeRayLength on each call, so the value set here only lasts until
    /// the first raycast pass.
    /// </summary>
    private void OnEnable()
    {
        SetLayerMask();

        brakeRayLength = wideRayLength * 1.2f;
    }

    void SetLayerMask()
    {
        // Overtaking rays see both the obstacle and the vehicle layers.
        if (canOvertake)
            layerMask = obstacleLayers | vehicleLayer;
        else
            layerMask = obstacleLayers;
    }

    protected override void FixedRaycasts()
    {
        // The brake ray grows with speed. At speed 50 and the default minRayLength it is 50 × 0.6
        // + 2.5 = 32.5 units long.
        brakeRayLength = carController.speed * 0.6f + minRayLength;

        Vector3 fwdPos = transform.TransformDirection(new Vector3(0f, 0f, 1f));

        // Height comes from the front-left wheel collider, so rays run near wheel level. x and z
        // come from the bus's world position.
        Vector3 boxColliderCenter = new Vector3(transform.position.x, carController.FrontLeftWheelCollider.transform.position.y, transform.position.z);

        RaycastHit hit;
        bool hitCenter = false;
        bool hitLeft = false;
        bool hitRight = false;
        bool hitLeftAngle = false;
        bool hitRightAngle = false;
        bool hitLeftAngleExtended = false;
        bool hitRightAngleExtended = false;

        float leftAngle = 0f;
        float rightAngle = 0f;
        float leftAngleClamped = 0f;
        float rightAngleClamped = 0f;
        float leftExtendedAngleClamped = 0f;
        float rightExtendedAngleClamped = 0f;

        // These rays are only drawn in the Scene view. The casts below do the real detection and
        // draw in red over these lines when they hit.
        if (!canOvertake)
        {
            Debug.DrawRay(boxColliderCenter, fwdPos * brakeRayLength, Color.white);
        }
        else
        {
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(25, transform.up) * fwdPos * (float)wideRayLength, Color.white);//wide left
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-25, transform.up) * fwdPos * (float)wideRayLength, Color.white);//wide right
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(7, transform.up) * fwdPos * (float)tightRayLength, Color.white);//tight left
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-7, transform.up) * fwdPos * (float)tightRayLength, Color.white);//tight right

            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(90, transform.up) * fwdPos * (float)sideRayLength, Color.white);
            Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-90, transform.up) * fwdPos * (float)sideRayLength, Color.white);
        }

        // The brake ray only tests vehicleLayer, and hits on triggers or on the bus's own
        // hierarchy are ignored. When inTrafficLamp is set and overtaking is off, neither branch
        // runs, so inBrakeZone keeps its last value. This path never sets a hit flag, so it only
        // brakes and does not steer.
        if (!canOvertake && !inTrafficLamp)
        {
            if (Physics.Raycast(boxColliderCenter, fwdPos, out hit, brakeRayLength, vehicleLayer) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                Debug.DrawRay(boxColliderCenter, fwdPos * brakeRayLength, Color.red);
                // The speed cap is 0 in both branches; only inBrakeZone tells a blocked bus from a
                // clear one.
                maximumSpeedInBrakeZone = 0f;
                inBrakeZone = true;
            }
            else
            {
                maximumSpeedInBrakeZone = 0f;
                inBrakeZone = false;
            }
        }
        else if (canOvertake) // Complex non-simplified Raycasting for overtaking.
        {
            // Wide casting left
            if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(25, transform.up) * fwdPos, out hit, (float)wideRayLength, layerMask))
            {
                // A trigger hit, or a hit on the bus's own root, skips the else branch too. The
                // locals then keep their starting values of 0 and false, so the ray counts as
                // clear.
                if (!hit.collider.isTrigger)
                {
                    if (hit.transform.root != transform)
                    {
                        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(25, transform.up) * fwdPos * (float)wideRayLength, Color.red);
                        // The closer the hit, the larger the offset. A hit at 20% of wideRayLength
                        // gives Lerp(-0.5, 0, 0.2) = -0.4, and a hit at the ray's end gives 0.
                        leftAngle = Mathf.Lerp(-0.5f, 0f, hit.distance / (float)wideRayLength);
                        hitLeftAngle = true;
                    }
                }
            }
            else
            {
                leftAngle = 0f;
                hitLeftAngle = false;
            }
            // Wide casting right
            if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(-25, transform.up) * fwdPos, out hit, (float)wideRayLength, layerMask))
            {
                if (!hit.collider.isTrigger)
                {
                    if (hit.transform.root != transform)
                    {
                        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-25, transform.up) * fwdPos * (float)wideRayLength, Color.red);
                        // This mirrors the +25° ray with the opposite sign, so matching hits on
                        // both sides at equal distance cancel out.
                        rightAngle = Mathf.Lerp(0.5f, 0f, hit.distance / (float)wideRayLength);
                        hitRightAngle = true;
                    }
                }
            }
            else
            {
                rightAngle = 0f;
                hitRightAngle = false;
            }
            // Tight casting left
            if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(7, transform.up) * fwdPos, out hit, (float)tightRayLength, layerMask))
            {
                if (!hit.collider.isTrigger)
                {
                    if (hit.transform.root != transform)
                    {
                        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(7, transform.up) * fwdPos * (float)tightRayLength, Color.red);
                        // The tight rays are shorter but weigh twice as much as the wide ones, up
                        // to ±1 instead of ±0.5, so near obstacles straight ahead have the biggest
                        // effect.
                        leftAngleClamped = Mathf.Lerp(-1f, 0f, hit.distance / (float)tightRayLength);
                        hitLeft = true;
                    }
                }
            }
            else
            {
                leftAngleClamped = 0f;
                hitLeft = false;
            }
            // Tight casting right
            if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(-7, transform.up) * fwdPos, out hit, (float)tightRayLength, layerMask))
            {
                if (!hit.collider.isTrigger)
                {
                    if (hit.transform.root != transform)
                    {
                        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-7, transform.up) * fwdPos * (float)tightRayLength, Color.red);
                        rightAngleClamped = Mathf.Lerp(1f, 0f, hit.distance / (float)tightRayLength);
                        hitRight = true;
                    }
                }
            }
            else
            {
                rightAngleClamped = 0f;
                hitRight = false;
            }
            // Side casting left.
            if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(90, transform.up) * fwdPos, out hit, (float)sideRayLength, layerMask))
            {
                if (!hit.collider.isTrigger)
                {
                    if (hit.transform.root != transform)
                    {
                        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(90, transform.up) * fwdPos * (float)sideRayLength, Color.red);
                        // The ±90° rays keep the bus off objects alongside it. They use
                        // sideRayLength and, like the tight rays, weigh up to ±1.
                        leftExtendedAngleClamped = Mathf.Lerp(-1f, 0f, hit.distance / (float)sideRayLength);
                        hitLeftAngleExtended = true;
                    }
                }
            }
            else
            {
                leftExtendedAngleClamped = 0f;
                hitLeftAngleExtended = false;
            }
            // Side casting right.
            if (Physics.Raycast(boxColliderCenter, Quaternion.AngleAxis(-90, transform.up) * fwdPos, out hit, (float)sideRayLength, layerMask))
            {
                if (!hit.collider.isTrigger)
                {
                    if (hit.transform.root != transform)
                    {
                        Debug.DrawRay(boxColliderCenter, Quaternion.AngleAxis(-90, transform.up) * fwdPos * (float)sideRayLength, Color.red);
                        rightExtendedAngleClamped = Mathf.Lerp(1f, 0f, hit.distance / (float)sideRayLength);
                        hitRightAngleExtended = true;
                    }
                }
            }
            else
            {
                rightExtendedAngleClamped = 0f;
                hitRightAngleExtended = false;
            }
        }

        // Final ray input and raycasting determination.
        if (hitCenter || hitLeft || hitRight || hitLeftAngle || hitRightAngle || hitLeftAngleExtended || hitRightAngleExtended)
            raycasting = true;
        else
            raycasting = false;

        // The steering offset is the plain sum of all six rays and can reach ±5 when every ray is
        // hit at point-blank range.
        if (raycasting)
            rayInput = leftAngle + rightAngle + leftAngleClamped + rightAngleClamped + leftExtendedAngleClamped + rightExtendedAngleClamped;
        else
            rayInput = 0f;

        // Waypoint steering is dropped only when the summed offset is stronger than 0.5. For
        // example, -0.4 + 0.5 = 0.1 keeps the waypoint, while -0.4 - 0.5 = -0.9 ignores it.
        if (raycasting && Mathf.Abs(rayInput) > .5f)
        {
            ignoreWaypointNow = true;
        }
        else
        {
            ignoreWaypointNow = false;
        }
    }

    /// <summary>
    /// While the bus waits in a traffic-lamp zone, the base reset is skipped, so standing still
    /// there is not treated as being stuck.
    /// </summary>
    protected override void Resetting()
    {
        if (!inTrafficLamp)
            base.Resetting();

        // This runs even when the base reset was skipped, so a bus that cannot reverse is always
        // put back into forward direction.
        if (carController.direction == -1 && !canReverse)
            carController.direction = 1;
    }

    protected override void OnTriggerEnter(Collider col)
    {
        base.OnTriggerEnter(col);

        if (col.CompareTag("TrafficLamp"))
            inTrafficLamp = true;
    }

    protected override void OnTriggerExit(Collider col)
    {
        base.OnTriggerExit(col);

        if (col.CompareTag("TrafficLamp"))
            inTrafficLamp = false;
    }
}
