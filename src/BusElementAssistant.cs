/*
 * Keeps the player bus's running state and exposes it through static members that all read
 * _Instance, the component stored in Awake. Each frame Update adds distance from the vehicle's
 * speed and burns fuel until fuel reaches zero, which hands control to GameManager.StartEmptyFuel.
 * OnEnable applies saved cosmetics and subscribes to trip and camera events. OnDisable
 * unsubscribes and saves the session values that ContinueLastSession reads back. Stops hand their
 * OnBusStop event to OnDoorOpen, and ToggleDoor fires it when the door opens and clears it when
 * the door closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class BusElementAssistant : MonoBehaviour
{
    public delegate void OnFuelEmptyEventHandler();
    public delegate void OnTeloletEventHandler();
    public static event OnFuelEmptyEventHandler OnFuelEmpty;
    /// <summary>
    /// ToggleDoor raises one of these two after it decides the direction: open when the door was
    /// closed, close when it was open.
    /// </summary>
    public static event OnFuelEmptyEventHandler OnBusDoorOpen;
    public static event OnFuelEmptyEventHandler OnBusDoorClose;
    /// <summary>
    /// Raised by both telolet buttons; TeloletGroup listens to award its bonus.
    /// </summary>
    public static event OnFuelEmptyEventHandler OnTelolet;

    /// <summary>
    /// Set in Awake; every static member reads it, so none of them may run before the bus's Awake.
    /// </summary>
    public static BusElementAssistant _Instance;

    public static float TotalDistance
    {
        get
        {
            // Scaled by 16, while Distance returns the raw sum: a totalDistance of 2.5 gives 40
            // here. TerminalBehaviour compares this scaled value against 100.
            float rp = _Instance.totalDistance * 16;
            return rp;
        }
    }

    public static float Distance
    {
        get
        {
            float rp = _Instance.totalDistance;
            return rp;
        }
    }

    public static int TeloletCount
    {
        get
        {
            int rp = _Instance.teloletCount;
            return rp;
        }
    }

    public static int TotalPassenger
    {
        get
        {
            // Counts the seats already handed out by IntereriorChair.Chair: 40 seats with 35 still
            // available gives 5 passengers.
            int rp = _Instance.chairs.chairs.Count - _Instance.chairs.availableChairs.Count;
            return rp;
        }
    }

    public static int PassengerBonus
    {
        get
        {
            // passengerFee is overwritten in OnEnable, so with IsSDD the fee is 350 and 5
            // passengers give 1750.
            int rp = TotalPassenger * _Instance.passengerFee;
            return rp;
        }
    }

    public static int TeloletBonus
    {
        get
        {
            int rp = TeloletCount * 100;
            return rp;
        }
    }

    public static int DistanceBonus
    {
        get
        {
            // The cast truncates: a TotalDistance of 40.9 with bonusDistance 3 gives 122.7, which
            // becomes 122.
            int rp = (int)(TotalDistance * _Instance.bonusDistance);
            return rp;
        }
    }

    public static Waypoint Driver
    {
        get
        {
            return _Instance.driverSeat;
        }
    }

    public static RCC_CarControllerV3 Vehicle
    {
        get
        {
            return _Instance.vehicle;
        }
    }

    public static float Fuel
    {
        get
        {
            return _Instance.fuel;
        }
        set
        {
            _Instance.fuel = value;
        }
    }

    public static float MaxFuel
    {
        get
        {
            return _Instance.maxFuel;
        }
    }

    public static bool ChairAvailable
    {
        get
        {
            bool rp = false;
            // Uses the same test as IntereriorChair.Chair, so this is true exactly when Chair()
            // would still return a seat.
            if (_Instance.chairs.availableChairs.Count > _Instance.chairs.Limit)
            {
                rp = true;
            }
            return rp;
        }
    }

    public static bool DoorOpen
    {
        get
        {
            return _Instance.doorState;
        }
    }

    public RCC_Camera cam;
    /// <summary>
    /// Remembers the camera index in use before the door camera, so that closing the door can
    /// switch back to it.
    /// </summary>
    int camID;

    /// <summary>
    /// DOOR
    /// </summary>
    public GameObject doorButton;
    public Animator doorAnim;

    bool doorState = false;
    /// <summary>
    /// Stops assign their own OnBusStop object here, so listeners added to or removed from either
    /// one affect both.
    /// </summary>
    public static UnityEvent OnDoorOpen;

    public Waypoint[] stair;

    /// <summary>
    /// CHAIRS
    /// </summary>
    IntereriorChair chairs;

    /// <summary>
    /// SEATS
    /// </summary>
    public Waypoint driverSeat;

    public GameObject strobo;
    public GameObject sideMirror;
    public GameObject bodySHD;
    public GameObject uiCanvas;

    RCC_CarControllerV3 vehicle;
    public float totalDistance = 0;
    public float maxFuel = 65;
    float distanceIncrement;

    /// <summary>
    /// FUEL
    /// </summary>
    public Image fuelImg;
    public Image fuelImg2;
    public TextMeshProUGUI totalChairLabel;
    public TextMeshProUGUI totalChairLabel2;

    /// <summary>
    /// Start loads this from the save, capped at maxFuel; CalculateFuel drains it while the bus
    /// moves.
    /// </summary>
    public float fuel;

    /// <summary>
    /// BONUS
    /// </summary>
    public int passengerFee = 1000;
    public int bonusDistance;

    /// <summary>
    /// AKSESORIS
    /// </summary>
    public Animator wiperAnim;
    public GameObject lights;
    public GameObject lightFlare1;
    public GameObject lightFlare2;
    public Projector lightLeft;
    public Projector lightRight;

    /// <summary>
    /// 0 means lights off, 1 means on at range 50, 2 means on at range 75; ToggleLight cycles
    /// through them.
    /// </summary>
    int lightIndex = 0;

    /// <summary>
    /// MESH & MATERIAL
    /// </summary>
    public MeshFilter frontBumperMeshFilter;
    public MeshFilter rearBumperMeshFilter;
    public Material liveryMaterial;
    public Material velgMaterial;
    public Material lampMaterial;

    public Texture[] livery;
    public Vector2[] velgOffset;
    public Mesh[] bumperFront;
    public Mesh[] bumperRear;

    System.DateTime startPlayTime;

    public static bool IsSpawned;

    public GameObject spawnerAdd;
    public GameObject spawnerRemove;
    public Text spawnerLabel;

    public GameObject seinKiri;
    public GameObject seinKanan;
    public GameObject lampuMundur;

    bool emergency = false;
    /// <summary>
    /// Starts at 1 and follows vehicle.direction, so the gear icon flips only on a change of
    /// direction.
    /// </summary>
    int gearDirection = 1;

    public int teloletCount = 0;

    public UIToggleSprite stroboToggle;

    private void Awake()
    {
        _Instance = this;
        chairs = GetComponentInChildren<IntereriorChair>();
        vehicle = GetComponent<RCC_CarControllerV3>();
    }

    void Start()
    {
        // Compiles all shaders up front to avoid a hitch the first time a material is drawn.
        Shader.WarmupAllShaders();

        // A saved value of 80 with maxFuel 65 starts the bus at 65.
        Fuel = Mathf.Min(EasySaveManager.Fuel, maxFuel);
        startPlayTime = System.DateTime.Now;
        if (totalChairLabel)
        {
            // "D2" pads to two digits, so 7 shows as "07". totalChairLabel2 is written only when
            // the first label exists.
            totalChairLabel.text = chairs.Total.ToString("D2");
            totalChairLabel2.text = chairs.Total.ToString("D2");
        }
    }

    void Update()
    {
        // The gear icon follows the car's direction: D forward, R in reverse.
        if (vehicle.direction != gearDirection) { gearDirection = vehicle.direction; UIManager.ReverseGearIcon(); }
        CalculateDistance();
        // Fuel is drained only while positive, so the empty-fuel branch in CalculateFuel runs in
        // the single frame where fuel crosses zero.
        if (fuel > 0)
            CalculateFuel();
    }

    #region Core

    void OnEnable()
    {
        GameManager.OnTripStart += Reset;
        // On trip end, passengers are dropped off and the saved session keys are deleted, in
        // subscription order.
        GameManager.OnTripEnd += TerminalStop;
        GameManager.OnTripEnd += DeleteLastSession;
        bodySHD.SetActive(EasySaveManager.IsSDD ? false : true);
        // This replaces the Inspector value of passengerFee on every enable.
        passengerFee = EasySaveManager.IsSDD ? 350 : 225;

        // The saved indices must lie within the livery and velgOffset arrays.
        liveryMaterial.mainTexture = livery[EasySaveManager.Livery];
        velgMaterial.mainTextureOffset = velgOffset[EasySaveManager.Velg];

        // A negative saved bumper index hides that bumper instead of choosing a mesh.
        if (EasySaveManager.FRONT_BUMPER >= 0)
        {
            frontBumperMeshFilter.mesh = bumperFront[EasySaveManager.FRONT_BUMPER];
            frontBumperMeshFilter.gameObject.SetActive(true);
        }
        else
        {
            frontBumperMeshFilter.gameObject.SetActive(false);
        }

        if (EasySaveManager.REAR_BUMPER >= 0)
        {
            rearBumperMeshFilter.mesh = bumperRear[EasySaveManager.REAR_BUMPER];
            rearBumperMeshFilter.gameObject.SetActive(true);
        }
        else
        {
            rearBumperMeshFilter.gameObject.SetActive(false);
        }

        RCC_Camera.OnCabinCamera += ShowCabinView;
        RCC_Camera.OnTopCamera += ShowTopView;
    }

    void OnDisable()
    {
        GameManager.OnTripStart -= Reset;
        GameManager.OnTripEnd -= TerminalStop;
        GameManager.OnTripEnd -= DeleteLastSession;

        // The time since Start is handed to EasySaveManager.PlayTime.
        System.TimeSpan cPlayTime = System.DateTime.Now - startPlayTime;
        EasySaveManager.PlayTime = cPlayTime;

        RCC_Camera.OnTopCamera -= ShowTopView;
        RCC_Camera.OnCabinCamera -= ShowCabinView;
        // ContinueLastSession reads back the distance, passenger and telolet keys;
        // DeleteLastSession removes them at trip end.
        ES2.Save(Distance, "lastdistance");
        ES2.Save(Fuel, "lastfuel");
        ES2.Save(TotalPassenger, "lastpassenger");
        ES2.Save(TeloletCount, "lasttelolet");
    }

    void ShowCabinView()
    {
        // The side mirror appears only if the Spion option is saved; the light flares are hidden
        // inside the cabin and shown in top view.
        if (EasySaveManager.Spion)
        {
            sideMirror.SetActive(true);
        }
        lightFlare1.SetActive(false);
        lightFlare2.SetActive(false);
    }

    void ShowTopView()
    {
        sideMirror.SetActive(false);
        lightFlare1.SetActive(true);
        lightFlare2.SetActive(true);
    }

    public static void ContinueLastSession()
    {
        _Instance.totalDistance = ES2.Load<float>("lastdistance");

        int passenger = ES2.Load<int>("lastpassenger");
        // Each restored passenger is spawned and seated at once, which takes a seat from
        // IntereriorChair again.
        for (int i = 0; i < passenger; i++)
        {
            var pb = AIManager.Passenger.Spawn();
            pb.SitOnBus();
        }
        _Instance.teloletCount = ES2.Load<int>("lasttelolet");
        // The bus is placed last, after distance, passengers and telolet count are restored.
        SpawnBus(EasySaveManager.LastPosition, EasySaveManager.LastRotation);
    }

    void DeleteLastSession()
    {
        ES2.Delete("lastposition");
        ES2.Delete("lastrotation");
        ES2.Delete("lastdistance");
        ES2.Delete("lastpassenger");
        ES2.Delete("lasttelolet");
        ES2.Delete("startsession");
    }

    #endregion

    #region Door
    public static Waypoint Stair(int index)
    {
        // There is no bounds check; index must be within the stair array.
        return _Instance.stair[index];
    }

    public static Transform Chair()
    {
        // Reading Chair removes a random seat from the available list. It is null once only the
        // reserved Limit seats remain.
        var chair = _Instance.chairs.Chair;
        if (chair != null)
        {
            return chair;
        }
        return null;
    }

    public static void ToggleDoorButton(bool b)
    {
        _Instance.doorButton.SetActive(b);
    }

    public static void ToggleDoor()
    {
        float dir = 1;
        float frame = 0;
        AudioController.Play("Bus_Door");
        // Closing path: the animation plays backward from its end, the saved camera is restored,
        // and the stop's listeners are cleared, so each stop's boarding or trip end fires only
        // once.
        if (_Instance.doorState == true)
        {
            dir = -1;
            frame = 1;
            _Instance.cam.ChangeCamera(_Instance.camID);
            ToggleDoorButton(false);
            OnDoorOpen.RemoveAllListeners();
            UIManager.Instance.doorBtnImg.sprite = UIManager.Instance.doorOpen;
        }
        else
        {
            // Opening fires the stop's handlers first (boarding or ending the trip), then saves
            // the current camera and switches to camera 3.
            OnDoorOpen.Invoke();
            _Instance.camID = _Instance.cam.cameraSwitchCount;
            _Instance.cam.ChangeCamera(3);
            UIManager.Instance.doorBtnImg.sprite = UIManager.Instance.doorClose;
        }

        if (dir >= 0)
        {
            OnBusDoorOpen?.Invoke();
        }
        else
        {
            OnBusDoorClose?.Invoke();
        }

        // A speed of -1 started at normalized time 1 plays the same "Door" clip in reverse.
        _Instance.doorAnim.SetFloat("speed", dir);
        _Instance.doorAnim.Play("Door", 0, frame);
        _Instance.doorState = !_Instance.doorState;
    }

    public void ToggleStrobo()
    {
        // The strobe toggles only when a strobe is saved as equipped, and the UI toggle is flipped
        // alongside it so they stay in step.
        if (EasySaveManager.USED_STROBO >= 0)
        {
            _Instance.strobo.SetActive(!_Instance.strobo.activeSelf);
            stroboToggle.Toggle();
        }
    }
    #endregion

    #region Logic

    private void CalculateDistance()
    {
        // Dividing seconds by 3600 turns frame time into hours, so speed per hour yields distance:
        // 0.02 s at 90 adds 0.0005.
        distanceIncrement = (Time.deltaTime / 3600) * vehicle.speed;
        totalDistance += distanceIncrement;
    }

    private void CalculateFuel()
    {
        // At speed 60 one second burns 60/1800 × 3.5 ≈ 0.117, so a full 65 lasts about 557 seconds
        // at that speed.
        fuel -= ((Time.deltaTime / 1800) * vehicle.speed) * 3.5f;
        // The gauge shows the ratio to maxFuel: 32.5 of 65 fills it halfway.
        fuelImg.fillAmount = fuel / maxFuel;
        fuelImg2.fillAmount = fuelImg.fillAmount;
        if (fuel <= 0)
        {
            GameManager.StartEmptyFuel();

            AudioController.Play("Empty_Fuel");
        }
    }

    /// <summary>
    /// Runs at trip start. It clears distance, seats and telolet count; fuel carries over.
    /// </summary>
    private void Reset()
    {
        totalDistance = 0;
        teloletCount = 0;
        chairs.Reset();
    }

    private void TerminalStop()
    {
        StartCoroutine("DropOffPassenger");
    }

    IEnumerator DropOffPassenger()
    {
        // Takes a snapshot of the passengers under the bus when the coroutine starts. Each one
        // leaves 0.5 s after the previous one, so four passengers are all off after 2 s.
        var p = GetComponentsInChildren<PassengerBehaviour>();
        for (int i = 0; i < p.Length; i++)
        {
            yield return new WaitForSeconds(0.5f);
            p[i].GetOffBus();
        }
    }

    public static float GetCapacityByPercentage(float p)
    {
        // Converts a fraction to fuel units: 0.5 with maxFuel 65 gives 32.5.
        return p * _Instance.maxFuel;
    }

    public static void ToggleWiper()
    {
        _Instance.wiperAnim.SetBool("BoolOn", !_Instance.wiperAnim.GetBool("BoolOn"));
    }

    public static void SpawnBus(Vector3 pos, Quaternion rot)
    {
        _Instance.transform.position = pos;
        _Instance.transform.rotation = rot;
        _Instance.cam.gameObject.SetActive(true);
        _Instance.uiCanvas.gameObject.SetActive(true);
        IsSpawned = true;
    }

    public void CheckLight(bool b)
    {
        // Only with the lights switched off (index 0) does b control the lights object directly.
        if (lightIndex == 0)
        {
            lights.SetActive(b);
        }

        if (b)
        {
            lightLeft.farClipPlane = 100;
            lightRight.farClipPlane = 100;
        }
        else
        {
            // With b false the range returns to the current mode's value: 50 for index 1, and 75
            // for index 2 and also for index 0.
            if (lightIndex == 1)
            {
                lightLeft.farClipPlane = 50;
                lightRight.farClipPlane = 50;
            }
            else
            {
                lightLeft.farClipPlane = 75;
                lightRight.farClipPlane = 75;
            }
        }
    }

    public void ToggleLight()
    {
        // Cycles 0 → 1 → 2 → 0. Case 2 leaves the lights object and lamp texture as case 1 set
        // them.
        lightIndex = (lightIndex + 1) % 3;
        switch (lightIndex)
        {
            case 1:
                lights.SetActive(true);
                lightLeft.farClipPlane = 50;
                lightRight.farClipPlane = 50;
                SetLampOn(true);
                break;
            case 2:
                lightLeft.farClipPlane = 75;
                lightRight.farClipPlane = 75;
                break;
            default:
                lights.SetActive(false);
                SetLampOn(false);
                break;
        }
    }

    public void KlaksonOn()
    {
        AudioController.StopCategory("Klakson", 0);
        // Stops any horn already sounding first. Saved indices are zero-based while clip names
        // start at 1, so 0 plays "Klakson-1".
        AudioController.Play("Klakson-" + (EasySaveManager.Klakson + 1));
    }

    public void Telolet1On()
    {
        AudioController.StopCategory("Telolet", 0);
        AudioController.Play("Telolet-" + (EasySaveManager.TeloletA + 1));
        OnTelolet?.Invoke();
    }

    public void Telolet2On()
    {
        AudioController.StopCategory("Telolet", 0);
        AudioController.Play("Telolet-" + (EasySaveManager.TeloletB + 1));
        OnTelolet?.Invoke();
    }

    public static void IncreaseTeloletScore(int i)
    {
        _Instance.teloletCount += i;
    }

    public void SetLampOn(bool b)
    {
        // Shifts the lamp texture vertically by 0.56 when on and back to 0 when off.
        Vector2 off = new Vector2(0, b ? 0.56f : 0);
        lampMaterial.SetTextureOffset("_MainTex", off);
    }

    public void ToggleSpawner()
    {
        spawnerAdd.SetActive(!spawnerAdd.activeSelf);
        spawnerRemove.SetActive(!spawnerRemove.activeSelf);
        // The label shows the add spawner's new state as "AI\nTrue" or "AI\nFalse".
        spawnerLabel.text = "AI\n" + spawnerAdd.activeSelf;
    }

    public void ToggleSeinKanan()
    {
        seinKiri.SetActive(false);
        // Coming out of emergency mode, this side is switched on rather than toggled, because
        // emergency mode had already lit it.
        if (emergency)
        {
            emergency = false;
            seinKanan.SetActive(true);
        }
        else
        {
            seinKanan.SetActive(!seinKanan.activeSelf);
        }
    }

    public void ToggleSeinKiri()
    {
        seinKanan.SetActive(false);
        if (emergency)
        {
            emergency = false;
            seinKiri.SetActive(true);
        }
        else
        {
            seinKiri.SetActive(!seinKiri.activeSelf);
        }
    }

    public void ToggleEmergency()
    {
        // Both indicators are cleared first, so a single indicator lit before the switch ends up
        // matching the new emergency state.
        seinKiri.SetActive(false);
        seinKanan.SetActive(false);
        emergency = !emergency;
        seinKiri.SetActive(emergency);
        seinKanan.SetActive(emergency);
    }

    public void SetAirBrake()
    {
        AudioController.Play("Bus_Brake");

    }
    #endregion
}
