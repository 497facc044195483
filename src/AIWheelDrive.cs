/*
 * Drives a WheelCollider car along a chain of waypoints. Each frame Update steers toward the
 * current waypoint and lets Sensor's raycasts override the steer or set torque and braking. It
 * then advances to the next waypoint when close enough, and Drive pushes steer, torque and brake
 * into the colliders and copies their poses onto the wheel meshes. targetSteerAngle, targetTorque,
 * braking, avoiding and currentSpeed carry state between these steps and across frames. Enabling
 * the object schedules it to be recycled 20 seconds later.
 */
using UnityEngine;

public class AIWheelDrive : MonoBehaviour
{
    /// <summary>
    /// While avoiding, the arrival radius triples (default 5 becomes 15), so a car swerving around
    /// an obstacle still counts its waypoint as reached.
    /// </summary>
    private float ArriveDistance
    {
        get
        {
            if (this.avoiding)
                return arriveDistance * 3;
            return arriveDistance;
        }
    }

    public Waypoint waypoint;
    public LayerMask obstacleLayer;
    public float mediumRayLength;
    public float longRayLength;
    public float shortRayLength;
    public float targetSteerAngle;
    public float targetTorque;
    public float turnSpeed;
    public float currentSpeed;
    public bool canAvoid;
    public bool avoiding;
    public bool braking;
    public bool recycling;
    public Transform[] frontWheels;
    public Transform[] rearWheels;
    public Transform[] extraWheel;
    public Transform sensor;
    private Vector3 frontPos;
    private Vector3 rearPos;
    private Quaternion frontRot;
    private Quaternion rearRot;
    [Tooltip("The vehicle's drive type: rear-wheels drive, front-wheels drive or all-wheels drive.")]
    public DriveType driveType;
    private WheelCollider[] m_Wheels;
    [Tooltip("Maximum steering angle of the wheels")]
    public float maxAngle = 30f;
    [Tooltip("Maximum torque applied to the driving wheels")]
    public float maxTorque = 300f;
    [Tooltip("Maximum brake torque applied to the driving wheels")]
    public float brakeTorque = 30000f;
    [Tooltip("The vehicle's speed when the physics engine can use different amount of sub-steps (in m/s).")]
    public float criticalSpeed = 5f;
    [Tooltip("Simulation sub-steps when the speed is above critical.")]
    public int stepsBelow = 5;
    [Tooltip("Simulation sub-steps when the speed is below critical.")]
    public int stepsAbove = 1;
    public float arriveDistance = 5;
    public float maxSpeed = 20;

    void Start()
    {
        // Index 0 of this array sets the sub-steps and gives the speed reading in Drive, so at
        // least one child WheelCollider is needed.
        this.m_Wheels = GetComponentsInChildren<UnityEngine.WheelCollider>();
        for (int a = 0; a < this.m_Wheels.Length; a++)
        {
            WheelCollider wheelCollider = this.m_Wheels[a];
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Sensor runs after ApplySteering so its avoidance steer holds in the same frame.
        ApplySteering();
        Sensor();
        // Runs after Sensor so ArriveDistance uses this frame's avoiding flag.
        CheckWaypointDistance();
        Drive();
    }

    private void OnEnable()
    {
        // Each enable restarts the 20-second countdown, cancelling any pending one.
        StartRecycle(20);
    }

    private void ApplySteering()
    {
        Vector3 vector = base.transform.InverseTransformPoint(this.waypoint.transform.position);
        // x over distance is the sine of the angle off the car's forward axis: a waypoint at local
        // (5, 0, 5) gives 0.707 × 30 ≈ 21.2 degrees with the default maxAngle.
        float b = vector.x / vector.magnitude * this.maxAngle;
        this.targetSteerAngle = b;
    }

    private void CheckWaypointDistance()
    {
        if (Vector3.Distance(base.transform.position, this.waypoint.transform.position) < this.ArriveDistance)
        {
            // Advances at most one waypoint per frame.
            this.waypoint = this.waypoint.Next;
        }
    }

    private void Drive()
    {
        // Sub-step settings belong to the whole vehicle, so setting them through one wheel is
        // enough.
        this.m_Wheels[0].ConfigureVehicleSubsteps(this.criticalSpeed, this.stepsBelow, this.stepsAbove);
        // Circumference 2πr in metres times rpm gives metres per minute; times 60 and divided by
        // 1000 gives km/h. With r = 0.4 and 500 rpm: 2.513 × 500 × 60 / 1000 ≈ 75.4. maxSpeed and
        // the 10 in Sensor are compared in these units.
        this.currentSpeed = 6.2831855f * this.m_Wheels[0].radius * this.m_Wheels[0].rpm * 60f / 1000f;
        float num = this.braking ? this.brakeTorque : 0f;
        for (int a = 0; a < this.m_Wheels.Length; a++)
        {
            // A positive local z puts the collider ahead of the car's origin, so it is treated as
            // a front, steering wheel; each frame steerAngle moves turnSpeed × deltaTime of the
            // way toward targetSteerAngle.
            if (this.m_Wheels[a].transform.localPosition.z > 0f)
            {
                this.m_Wheels[a].steerAngle = Mathf.Lerp(this.m_Wheels[a].steerAngle, this.targetSteerAngle, Time.deltaTime * this.turnSpeed);
                this.m_Wheels[a].GetWorldPose(out this.frontPos, out this.frontRot);
                // frontWheels, when non-empty, needs two entries; both meshes take the pose of
                // whichever front collider is processed last.
                if (this.frontWheels.Length > 0)
                {
                    this.frontWheels[0].transform.rotation = this.frontRot;
                    this.frontWheels[1].transform.rotation = this.frontRot;
                }

                // Front wheels are driven unless the type is rear-wheel drive and rear wheels
                // unless it is front-wheel drive, so any other type drives both.
                if (driveType != DriveType.RearWheelDrive)
                {
                    this.m_Wheels[a].motorTorque = this.targetTorque;
                }
            }
            else
            {
                this.m_Wheels[a].GetWorldPose(out this.rearPos, out this.rearRot);
                // rearWheels is indexed without a length check, so it needs two entries.
                this.rearWheels[0].transform.rotation = this.rearRot;
                this.rearWheels[1].transform.rotation = this.rearRot;
                if (this.extraWheel.Length > 0)
                {
                    this.extraWheel[0].transform.rotation = this.rearRot;
                    this.extraWheel[1].transform.rotation = this.rearRot;
                }
                if (driveType != DriveType.FrontWheelDrive)
                {
                    this.m_Wheels[a].motorTorque = this.targetTorque;
                }
            }
            this.m_Wheels[a].brakeTorque = num;
        }
    }

    private void Sensor()
    {
        RaycastHit raycastHit;

        Vector3 forward = base.transform.TransformDirection(new Vector3(0f, 0f, 1f));

        Vector3 position = this.sensor.transform.position;

        bool flag = false;
        bool flag2 = false;
        // Cleared at the start of each call, so avoiding is true only in frames where an avoidance
        // ray hits.
        this.avoiding = false;
        float d = 0f;
        if (this.canAvoid)
        {
            Debug.DrawRay(position, Quaternion.AngleAxis(80f, transform.up) * forward * this.shortRayLength, Color.white);
            Debug.DrawRay(position, Quaternion.AngleAxis(-80f, transform.up) * forward * this.shortRayLength, Color.white);
            Debug.DrawRay(position, Quaternion.AngleAxis(7f, transform.up) * forward * this.longRayLength);
            Debug.DrawRay(position, Quaternion.AngleAxis(-7f, transform.up) * forward * this.longRayLength);
            // A positive angle about up turns the ray to the car's right, so a hit on the right
            // gives a negative d, steering left. Later hits overwrite d, so the -7 degree long ray
            // wins, then 7, then -80, then 80.
            if (Physics.Raycast(position, Quaternion.AngleAxis(80f, transform.up) * forward, out raycastHit, this.shortRayLength, this.obstacleLayer))
            {
                flag = true;
                Debug.DrawRay(position, Quaternion.AngleAxis(80f, transform.up) * forward * this.shortRayLength, Color.red);

                d = -0.15f;
            }

            if (Physics.Raycast(position, Quaternion.AngleAxis(-80f, transform.up) * forward, out raycastHit, this.shortRayLength, this.obstacleLayer))
            {
                flag = true;
                Debug.DrawRay(position, Quaternion.AngleAxis(-80f, transform.up) * forward * this.shortRayLength, Color.red);

                d = 0.15f;
            }

            if (Physics.Raycast(position, Quaternion.AngleAxis(7f, transform.up) * forward, out raycastHit, this.longRayLength, this.obstacleLayer))
            {
                flag2 = true;
                Debug.DrawRay(position, Quaternion.AngleAxis(7f, transform.up) * forward * this.longRayLength, Color.red);
                d = -0.5f;

            }
            if (Physics.Raycast(position, Quaternion.AngleAxis(-7f, transform.up) * forward, out raycastHit, this.longRayLength, this.obstacleLayer))
            {
                flag2 = true;
                Debug.DrawRay(position, Quaternion.AngleAxis(-7f, transform.up) * forward * this.longRayLength, Color.red);
                d = 0.5f;
            }
        }
        else
        {
            {
                // Without avoidance, a long centre ray and two medium rays at ±25 degrees only
                // decide whether to stop.
                Debug.DrawRay(position, Quaternion.AngleAxis(25f, transform.up) * forward * this.mediumRayLength);
                Debug.DrawRay(position, Quaternion.AngleAxis(-25f, transform.up) * forward * this.mediumRayLength);
                Debug.DrawRay(position, Quaternion.AngleAxis(0f, transform.up) * forward * this.longRayLength);
                if (Physics.Raycast(position, Quaternion.AngleAxis(0f, transform.up) * forward, out raycastHit, this.longRayLength, this.obstacleLayer))
                {
                    flag2 = true;
                    Debug.DrawRay(position, Quaternion.AngleAxis(0f, transform.up) * forward * this.longRayLength, Color.red);
                }
                if (Physics.Raycast(position, Quaternion.AngleAxis(-25f, transform.up) * forward, out raycastHit, this.mediumRayLength, this.obstacleLayer))
                {
                    flag2 = true;
                    Debug.DrawRay(position, Quaternion.AngleAxis(-25f, transform.up) * forward * this.mediumRayLength, Color.red);
                }
                if (Physics.Raycast(position, Quaternion.AngleAxis(25f, transform.up) * forward, out raycastHit, this.mediumRayLength, this.obstacleLayer))
                {
                    flag2 = true;
                    Debug.DrawRay(position, Quaternion.AngleAxis(25f, transform.up) * forward * this.mediumRayLength, Color.red);
                }
            }
        }
        if (flag || flag2)
        {
            if (this.canAvoid)
            {
                this.avoiding = true;
                // Replaces the waypoint steer set by ApplySteering; with maxAngle 30 a long-ray
                // hit gives ±15 degrees and a short side hit ±4.5. Torque and braking keep their
                // values from earlier frames.
                this.targetSteerAngle = maxAngle * d;
            }
            else
            {
                // Any hit cuts torque and brakes while the wheel speed reads positive; once it
                // reads zero or less, braking keeps its last value.
                this.targetTorque = 0f;
                if (this.currentSpeed > 0f)
                {
                    this.braking = true;
                }
                else if (Physics.Raycast(position, Quaternion.AngleAxis(0f, transform.up) * -forward, out raycastHit, this.longRayLength, this.obstacleLayer))
                {
                    Debug.DrawRay(position, Quaternion.AngleAxis(0f, transform.up) * forward * this.longRayLength, Color.red);

                }
            }
        }
        else
        {
            // Clear path: torque is cut at maxSpeed, or above 10 km/h while the waypoint steer
            // exceeds half maxAngle (15 degrees by default).
            this.braking = false;
            if (this.currentSpeed >= this.maxSpeed || (this.currentSpeed > 10f && Mathf.Abs(this.targetSteerAngle) > this.maxAngle / 2f))
            {
                this.targetTorque = 0f;
            }
            else
            {
                this.targetTorque = this.maxTorque;
            }
        }
    }

    public void StartRecycle(float d = 5)
    {
        // Cancelling first keeps only one pending Recycling call; d is the delay in seconds, 5 by
        // default.
        CancelRecycle();
        recycling = true;
        Invoke("Recycling", d);
    }

    public void CancelRecycle()
    {
        recycling = false;
        CancelInvoke("Recycling");
    }

    void Recycling()
    {
        // Reports to AIManager before calling Recycle on this component.
        AIManager.OnRecycle();
        this.Recycle();
    }
    public void SetWaypoint(Waypoint wp)
    {
        waypoint = wp;
    }
}
