/*
 * Drives an RCC car along a waypoint chain by writing gas, brake and steer inputs into
 * RCC_CarControllerV3 each physics step. FixedUpdate runs Navigation, ApplyTorques and
 * FixedRaycasts in that order, so steering and throttle use the obstacle state (rayInput,
 * inBrakeZone, ignoreWaypointNow) left by the previous step's raycasts. Navigation turns the
 * waypoint direction and that state into steerInput, gasInput and brakeInput and advances the
 * waypoint. ApplyTorques passes these inputs on, and FixedRaycasts updates the obstacle state in
 * either an overtaking or a stop-only mode.
 */
using UnityEngine;

//A bot AI that controls the RCC Vehicle Controller. Can give basic following a waypoints system, obstacle overtaking, etc...
public class DaltarioAI : MonoBehaviour
{
    public RCC_CarControllerV3 carController;

    public bool canOvertake = false;                                                                            //Allow to overtake.
    public LayerMask obstacleLayers = -1;                                                                       //Obstacle layers for raycast system.
    /// <summary>
    /// Used at 25 degrees only with canOvertake; otherwise it scales the stop rays to 0.7 and 0.6
    /// of its value.
    /// </summary>
    public int wideRayLength = 20;                                                                              //Wide Ray Length => 25 Degree & -25 Degree
    public int tightRayLength = 20;                                                                             //Tight Ray Length => 7 Degree & -7 Degree
    public int sideRayLength = 3;                                                                               //Side Ray Length => 90 Degree & -90 Degree
    /// <summary>
    /// Angle of the two side rays, used only when canOvertake is off.
    /// </summary>
    public float sideAngle = 15f;
    private float rayInput;                                                                                     //Steering axis for overtake system based on raycasts.
    private bool raycasting;                                                                                    //Raycasting flag.
    private float steerInput;                                                                                   //Steering axis of the vehicle. Will be sent to RCC Vehicle Controller.
    private float gasInput;                                                                                     //Gas input axis. Will be sent to RCC Vehicle Controller.
    private float brakeInput;                                                                                   //Brake input axis. Will be sent to RCC Vehicle Controller.
    public bool limitSpeed = false;                                                                             //Limit speed. Use it with caution.
    public float maximumSpeed = 100f;                                                                           //Maximum speed of Bot AI.

    public bool inGasStation = false;
    public bool smoothedSteer = true;
    /// <summary>
    /// Starts at 0; at 0 the brake-zone branches give full brake and no gas.
    /// </summary>
    private float maximumSpeedInBrakeZone = 0f;
    private bool inBrakeZone;

    public Waypoint currentWaypoint;
    /// <summary>
    /// Distance on the horizontal plane at which the next waypoint is taken.
    /// </summary>
    public  int nextWaypointPassRadius = 40;
    public bool ignoreWaypointNow = false;
    public Collider col;

    void Awake()
    {

        carController = GetComponent<RCC_CarControllerV3>();
        // The RCC controller must sit on this same object, since GetComponent looks only there.
        carController.AIController = true;

    }

    void FixedUpdate()
    {
        Navigation();
        ApplyTorques();
        FixedRaycasts();

    }

    private void Navigation()
    {

        // The target is lifted to the car's height, so height differences affect neither the steer
        // nor the pass distance.
        Vector3 localTarget = transform.InverseTransformPoint(new Vector3(currentWaypoint.transform.position.x, transform.position.y, currentWaypoint.transform.position.z));
        // x over distance is the sine of the angle to the target, scaled by 1.5: a waypoint 30
        // degrees to the right gives 0.75, and anything beyond about 42 degrees is clamped to full
        // lock.
        float targetAngle = localTarget.x / localTarget.magnitude * 1.5f;
        targetAngle = Mathf.Clamp(targetAngle, -1f, 1f);

        if (carController.direction == 1)
        {

            // With ignoreWaypointNow set, only the ray avoidance steers.
            if (!ignoreWaypointNow)
                steerInput = Mathf.Clamp(targetAngle + rayInput, -1f, 1f);
            else
                steerInput = Mathf.Clamp(rayInput, -1f, 1f);

        }
        else
        {

            // When direction is not 1, both the waypoint and ray terms are negated.
            steerInput = Mathf.Clamp(-targetAngle - rayInput, -1f, 1f);

        }

        // In the brake zone with maximumSpeedInBrakeZone 20: at speed 30 the brake is (30 - 20) /
        // 20 = 0.5 and gas is 0; at speed 10 the brake is 0 and gas 0.5.
        if (!inBrakeZone)
        {

            // At speed 25 or more the brake grows with the steer: steer 0.6 gives 0.15.
            if (carController.speed >= 25)
                brakeInput = Mathf.Lerp(0f, .25f, Mathf.Abs(steerInput));
            else
                brakeInput = 0f;

        }
        else
        {

            // Full brake once speed reaches twice maximumSpeedInBrakeZone; with that value at 0 it
            // is a full brake (dividing by it would give NaN at a standstill).
            brakeInput = Mathf.Lerp(0f, 1f, maximumSpeedInBrakeZone > 0f ? (carController.speed - maximumSpeedInBrakeZone) / maximumSpeedInBrakeZone : 1f);

        }

        if (!inBrakeZone)
        {

            if (carController.speed >= 10)
            {

                // Reduces to |rayInput| / 5 clamped to 0.5..1: with no avoidance the gas is 0.5, a
                // rayInput of 3 gives 0.6, and 5 or more gives 1.
                if (!carController.changingGear)
                    gasInput = Mathf.Clamp(1f - (Mathf.Abs((1f)) - Mathf.Abs(rayInput / 5f)), .5f, 1f);
                else
                    gasInput = 0f;

            }
            else
            {
                // Below speed 10 the gas is full, but zero while the gearbox shifts.
                if (!carController.changingGear)
                    gasInput = 1f;
                else
                    gasInput = 0f;

            }

        }
        else
        {
            if (!carController.changingGear)
                gasInput = Mathf.Lerp(1f, 0f, maximumSpeedInBrakeZone > 0f ? carController.speed / maximumSpeedInBrakeZone : 1f);
            else
                gasInput = 0f;
        }

        // Only one waypoint is advanced per step.
        if (localTarget.magnitude < nextWaypointPassRadius)
        {
            currentWaypoint = currentWaypoint.Next;
        }

    }

    private void ApplyTorques()
    {

        if (carController.direction == 1)
        {

            // Clamp01(10 - 10t) keeps full gas up to 90% of maximumSpeed, then falls linearly:
            // with maximumSpeed 100, speed 95 gives half gas and 100 or more gives none.
            if (!limitSpeed)
                carController.gasInput = gasInput;
            else
                carController.gasInput = gasInput * Mathf.Clamp01(Mathf.Lerp(10f, 0f, carController.speed / (float)maximumSpeed));

        }
        else
        {
            carController.gasInput = 0f;
        }

        // In FixedUpdate deltaTime is the fixed step, so with the default 0.02 s the steer moves
        // 40% of the way to the target each step.
        if (smoothedSteer)
            carController.steerInput = Mathf.Lerp(carController.steerInput, steerInput, Time.deltaTime * 20f);
        else
            carController.steerInput = steerInput;

        if (carController.direction == 1)
        {

            carController.brakeInput = brakeInput;

        }
        else
        {
            // When direction is not 1, the computed gas is delivered through brakeInput instead of
            // gasInput.
            carController.brakeInput = gasInput;
        }
    }

    private void FixedRaycasts()
    {

        Vector3 fwd = transform.TransformDirection(Vector3.forward);

        // Rays start at the car's world x and z with the front wheel's world height.
        Vector3 del = new Vector3(transform.position.x, carController.FrontLeftWheelCollider.transform.position.y, transform.position.z);

        RaycastHit hit;

        // Overtake mode: six rays each give a steer term that grows as the hit gets closer;
        // trigger hits and hits whose root is this transform are ignored.
        if (canOvertake)
        {

            bool frayWide = false;
            bool fraySide = false;
            bool frayTight = false;
            bool rrayTight = false;
            bool rrayWide = false;
            bool rraySide = false;
            float right = 0f;
            float left = 0f;
            float far = 0f;
            float rright = 0f;
            float rleft = 0f;
            float rfar = 0f;

            MiscManager.DrawRay(del, Quaternion.AngleAxis(25f, transform.up) * fwd * wideRayLength, Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(-25f, transform.up) * fwd * wideRayLength, Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(7f, transform.up) * fwd * tightRayLength, Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(-7f, transform.up) * fwd * tightRayLength, Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(90, transform.up) * fwd * sideRayLength, Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(-90, transform.up) * fwd * sideRayLength, Color.white);

            if (Physics.Raycast(del, Quaternion.AngleAxis(25f, transform.up) * fwd, out hit, wideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(25f, transform.up) * fwd * wideRayLength, Color.red);
                // Lerp from -0.5 at contact to 0 at full length: a hit 5 units along a 20-unit ray
                // gives -0.375. Rays at positive angles, to the right, give negative terms and
                // rays at negative angles positive ones, so the car steers away from the hit side;
                // tight and side rays weigh up to 1, wide ones 0.5.
                right = Mathf.Lerp(-.5f, 0f, hit.distance / wideRayLength);
                frayWide = true;
            }
            else
            {
                right = 0f;
                frayWide = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(-25f, transform.up) * fwd, out hit, wideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(-25f, transform.up) * fwd * wideRayLength, Color.red);
                rright = Mathf.Lerp(.5f, 0f, hit.distance / wideRayLength);
                rrayWide = true;
            }
            else
            {
                rright = 0f;
                rrayWide = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(7, transform.up) * fwd, out hit, tightRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(7, transform.up) * fwd * tightRayLength, Color.red);
                left = Mathf.Lerp(-1f, 0f, hit.distance / tightRayLength);
                frayTight = true;
            }
            else
            {
                left = 0f;
                frayTight = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(-7, transform.up) * fwd, out hit, tightRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(-7, transform.up) * fwd * tightRayLength, Color.red);
                rleft = Mathf.Lerp(1f, 0f, hit.distance / tightRayLength);
                rrayTight = true;
            }
            else
            {
                rleft = 0f;
                rrayTight = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(90, transform.up) * fwd, out hit, sideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(90, transform.up) * fwd * sideRayLength, Color.red);
                far = Mathf.Lerp(-1f, 0f, hit.distance / sideRayLength);
                fraySide = true;
            }
            else
            {
                far = 0f;
                fraySide = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(-90, transform.up) * fwd, out hit, sideRayLength, obstacleLayers) && !hit.collider.isTrigger && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(-90, transform.up) * fwd * sideRayLength, Color.red);
                rfar = Mathf.Lerp(1f, 0f, hit.distance / sideRayLength);
                rraySide = true;
            }
            else
            {
                rfar = 0f;
                rraySide = false;
            }

            // A hit on both rays of the wide or tight pair switches to braking instead of
            // steering; rayInput, raycasting and ignoreWaypointNow then keep their values from the
            // previous step.
            if (((frayWide && rrayWide) || (frayTight && rrayTight)))
            {
                inBrakeZone = true;
            }
            else
            {
                if (inBrakeZone)
                    inBrakeZone = false;

                if (frayWide || rrayWide || frayTight || rrayTight || fraySide || rraySide)
                    raycasting = true;
                else
                    raycasting = false;

                // The terms add up unclamped and Navigation clamps the steer. Example: a 7-degree
                // hit at 10 of 20 gives -0.5 and a right side hit at 1.5 of 3 another -0.5, so
                // rayInput is -1.
                if (raycasting)
                    rayInput = right + rleft + left + rright + far + rfar;
                else
                    rayInput = 0f;

                // Above 0.5 in size the avoidance alone steers: the -1 above ignores the waypoint,
                // while -0.5 alone would not.
                if (raycasting && Mathf.Abs(rayInput) > .5f)
                    ignoreWaypointNow = true;
                else
                    ignoreWaypointNow = false;

            }

        }
        else
        {

            // Stop-only mode: a centre ray of 0.7 × wideRayLength (14 by default) and two rays at
            // ±sideAngle of 0.6 × (12) only switch the brake zone. Trigger hits are not excluded
            // here, and rayInput and ignoreWaypointNow are left unchanged.
            bool rayAhead = false;
            bool rayRight = false;
            bool rayLeft = false;

            MiscManager.DrawRay(del, Quaternion.AngleAxis(0f, transform.up) * fwd * (wideRayLength * .7f), Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(sideAngle, transform.up) * fwd * (wideRayLength * .6f), Color.white);
            MiscManager.DrawRay(del, Quaternion.AngleAxis(-sideAngle, transform.up) * fwd * (wideRayLength * .6f), Color.white);

            if (Physics.Raycast(del, Quaternion.AngleAxis(0, transform.up) * fwd, out hit, wideRayLength * .7f, obstacleLayers) && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(0, transform.up) * fwd * (wideRayLength * .7f), Color.red);
                rayAhead = true;
            }
            else
            {
                rayAhead = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(sideAngle, transform.up) * fwd, out hit, wideRayLength * .6f, obstacleLayers) && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(sideAngle, transform.up) * fwd * (wideRayLength * .6f), Color.red);
                rayRight = true;
            }
            else
            {
                rayRight = false;
            }

            if (Physics.Raycast(del, Quaternion.AngleAxis(-sideAngle, transform.up) * fwd, out hit, wideRayLength * .6f, obstacleLayers) && hit.transform.root != transform)
            {
                MiscManager.DrawRay(del, Quaternion.AngleAxis(-sideAngle, transform.up) * fwd * (wideRayLength * .6f), Color.red);
                rayLeft = true;
            }
            else
            {
                rayLeft = false;
            }

            if (rayAhead || rayRight || rayLeft)
                inBrakeZone = true;
            else
                inBrakeZone = false;

        }

    }

}
