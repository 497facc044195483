// Stand-in for the car controller asset (RCC_*): a plain car, its AI driver, camera and settings.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    const float Accel = 8f, BrakeDecel = 30f, MaxSpeed = 100f, MaxReverseSpeed = 20f;
    const float SteerAngle = 35f, WheelBase = 6f, GearShiftingDelay = .25f, ReverseDelay = .5f;
    const int TotalGears = 5;

    public bool canControl = true;
    public bool AIController;
    public bool engineRunning = true;
    public bool engineStarting;
    public float speed;
    public int direction = 1;
    public int currentGear;
    public bool changingGear;
    public bool cutGas;
    public float gasInput, brakeInput, steerInput;
    public WheelCollider FrontLeftWheelCollider;

    float gearTimer, reverseTimer;
    int nextGear;

    void Start()
    {
        if (FrontLeftWheelCollider == null) FrontLeftWheelCollider = GetComponentInChildren<WheelCollider>(true);
    }

    public void KillOrStartEngine()
    {
        if (engineRunning) KillEngine();
        else if (!engineStarting) StartEngine();
    }

    public void StartEngine()
    {
        if (!engineRunning && !engineStarting) StartCoroutine(StartEngineDelayed());
    }

    IEnumerator StartEngineDelayed()
    {
        engineStarting = true;
        Engine.Log("[car] engine starting");
        yield return new WaitForSeconds(1f);
        engineStarting = false;
        engineRunning = true;
        Engine.Log("[car] engine running");
    }

    public void KillEngine()
    {
        engineRunning = false;
        Engine.Log("[car] engine off");
    }

    static float Low(int gear) { return gear <= 0 ? 0f : 20f + 25f * (gear - 1); }

    /// <summary>
    /// Moves the transform directly from a scalar speed in km/h (divided by 3.6 for m/s) with a
    /// bicycle-model turn rate, while the asset drives a Rigidbody through its WheelColliders.
    /// </summary>
    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        bool held = !AIController && !canControl;
        if (!AIController)
        {
            if (canControl)
            {
                gasInput = Input.GetKey(KeyCode.UpArrow) ? 1f : 0f;
                brakeInput = Input.GetKey(KeyCode.DownArrow) ? 1f : 0f;
                steerInput = (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            }
            else gasInput = 0f;
        }

        // Pedals swap in reverse: brake drives backwards, gas brakes.
        float throttle = direction == 1 ? gasInput : brakeInput;
        float brake = direction == 1 ? brakeInput : gasInput;
        // Out of the player's control the car is held on the handbrake.
        if (held) { throttle = 0f; brake = 1f; }
        if (!engineRunning || cutGas || changingGear) throttle = 0f;
        float top = direction == 1 ? MaxSpeed : MaxReverseSpeed;
        speed += (Mathf.Clamp01(throttle) * Accel - Mathf.Clamp01(brake) * BrakeDecel - (1f + speed * .02f)) * dt;
        speed = Mathf.Clamp(speed, 0f, top);
        // The rev limiter owns cutGas: it holds it only while at top speed.
        cutGas = speed >= top;

        // The player's pedals select reverse (or forward) when held at a standstill for a moment.
        if (!AIController && canControl && speed < 1f && !changingGear
            && (direction == 1 ? brakeInput > .5f && gasInput < .1f : gasInput > .5f && brakeInput < .1f))
        {
            reverseTimer += dt;
            if (reverseTimer >= ReverseDelay) { direction = -direction; reverseTimer = 0f; }
        }
        else reverseTimer = 0f;

        Gears(dt);

        float v = speed / 3.6f * direction;
        transform.position += transform.forward * v * dt;
        if (v != 0f)
            transform.Rotate(0f, v * Mathf.Tan(Mathf.Clamp(steerInput, -1f, 1f) * SteerAngle * Mathf.Deg2Rad) / WheelBase * Mathf.Rad2Deg * dt, 0f);
    }

    void Gears(float dt)
    {
        if (changingGear)
        {
            gearTimer -= dt;
            if (gearTimer <= 0f) { currentGear = nextGear; changingGear = false; }
            return;
        }
        int target = currentGear;
        if (direction == -1) target = 0;
        else if (currentGear < TotalGears - 1 && speed >= Low(currentGear + 1)) target = currentGear + 1;
        else if (currentGear > 0 && speed < Low(currentGear) - 5f) target = currentGear - 1;
        if (target != currentGear) { nextGear = target; changingGear = true; gearTimer = GearShiftingDelay; }
    }
}

public class RCC_AIWaypointsContainer : MonoBehaviour
{
    public List<Transform> waypoints = new List<Transform>();
}

public class RCC_AICarController : MonoBehaviour
{
    public RCC_CarControllerV3 carController;
    public RCC_AIWaypointsContainer waypointsContainer;
    public int currentWaypoint;
    public int nextWaypointPassRadius = 40;
    public LayerMask obstacleLayers = -1;
    public int wideRayLength = 20;
    public int tightRayLength = 20;
    public int sideRayLength = 3;
    public bool raycasting;
    public float rayInput;
    public bool ignoreWaypointNow;
    public bool inBrakeZone;
    public float maximumSpeedInBrakeZone;

    float gasInput, brakeInput, steerInput, resetTime;

    void Awake()
    {
        carController = GetComponent<RCC_CarControllerV3>();
        carController.AIController = true;
        if (waypointsContainer == null) waypointsContainer = FindObjectOfType<RCC_AIWaypointsContainer>();
    }

    void FixedUpdate()
    {
        FixedRaycasts();
        Navigation();
        ApplyInputs();
        Resetting();
    }

    /// <summary>
    /// Casts no rays, so rayInput keeps whatever other code sets; the asset casts obstacle rays
    /// here and turns their hits into rayInput.
    /// </summary>
    protected virtual void FixedRaycasts() { }

    void Navigation()
    {
        var points = waypointsContainer != null ? waypointsContainer.waypoints : null;
        if (points == null || points.Count == 0)
        {
            gasInput = 0f; brakeInput = 1f; steerInput = 0f;
            return;
        }
        if (currentWaypoint >= points.Count) currentWaypoint = 0;
        Vector3 p = points[currentWaypoint].position;
        Vector3 local = transform.InverseTransformPoint(new Vector3(p.x, transform.position.y, p.z));
        float angle = local.magnitude > 0f ? Mathf.Clamp(local.x / local.magnitude * 1.5f, -1f, 1f) : 0f;
        if (carController.direction == 1) steerInput = Mathf.Clamp(ignoreWaypointNow ? rayInput : angle + rayInput, -1f, 1f);
        else steerInput = Mathf.Clamp(-angle - rayInput, -1f, 1f);

        float speed = carController.speed;
        if (!inBrakeZone)
        {
            brakeInput = speed >= 25f ? Mathf.Lerp(0f, .25f, Mathf.Abs(steerInput)) : 0f;
            gasInput = 1f;
        }
        else if (maximumSpeedInBrakeZone <= 0f)
        {
            brakeInput = 1f;
            gasInput = 0f;
        }
        else
        {
            brakeInput = Mathf.Clamp01((speed - maximumSpeedInBrakeZone) / maximumSpeedInBrakeZone);
            gasInput = Mathf.Clamp01(1f - speed / maximumSpeedInBrakeZone);
        }
        if (carController.changingGear) gasInput = 0f;

        if (local.magnitude < nextWaypointPassRadius) currentWaypoint = (currentWaypoint + 1) % points.Count;
    }

    void ApplyInputs()
    {
        carController.steerInput = steerInput;
        if (carController.direction == 1) { carController.gasInput = gasInput; carController.brakeInput = brakeInput; }
        else { carController.gasInput = 0f; carController.brakeInput = gasInput; }
    }

    // Stuck (wanting to go but not moving) for 2 s: back up for 2 s, then forward again.
    protected virtual void Resetting()
    {
        if (carController.direction == 1 && (carController.speed > 5f || gasInput < .1f)) { resetTime = 0f; return; }
        resetTime += Time.fixedDeltaTime;
        if (resetTime >= 4f) { carController.direction = 1; resetTime = 0f; }
        else if (resetTime >= 2f) carController.direction = -1;
    }

    /// <summary>
    /// Brake zones are not read here, so inBrakeZone and maximumSpeedInBrakeZone change only when
    /// other code sets them, unlike the asset's trigger handling.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider col) { }

    protected virtual void OnTriggerExit(Collider col) { }
}

/// <summary>
/// Only tracks the mode and raises the two events; nothing moves a camera, unlike the asset's
/// camera, which follows the car.
/// </summary>
public class RCC_Camera : MonoBehaviour
{
    public enum CameraMode { TPS, FPS, WHEEL, FIXED, CINEMATIC, TOP }

    public static event Action OnCabinCamera;
    public static event Action OnTopCamera;
    public static int TouchID;
    public static CameraMode MODE;

    public CameraMode cameraMode;
    public int cameraSwitchCount;

    static RCC_Camera()
    {
        Engine.Resetting += () => { OnCabinCamera = null; OnTopCamera = null; TouchID = 0; MODE = CameraMode.TPS; };
    }

    public void ChangeCamera(int index)
    {
        int count = Enum.GetValues(typeof(CameraMode)).Length;
        cameraSwitchCount = (index % count + count) % count;
        cameraMode = (CameraMode)cameraSwitchCount;
        MODE = cameraMode;
        Engine.Log("[camera] " + cameraMode);
        if (cameraMode == CameraMode.FPS) OnCabinCamera?.Invoke();
        else if (cameraMode == CameraMode.TOP) OnTopCamera?.Invoke();
    }
}

/// <summary>
/// A plain object whose fields all start false, where the asset loads its settings as a
/// ScriptableObject from Resources.
/// </summary>
public class RCC_Settings
{
    static RCC_Settings instance;
    public static RCC_Settings Instance { get { return instance ?? (instance = new RCC_Settings()); } }

    public bool useSteeringWheelForSteering;
    public bool useAccelerometerForSteering;

    static RCC_Settings()
    {
        Engine.Resetting += () => instance = null;
    }
}
