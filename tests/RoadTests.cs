// The road's jobs on the map "BDG" (20, 22-25, 27-29, 31, 34) and the rules they rest on: the
// stop zones' speed polling, the stop gate's rays, the result sum and the pool's reuse.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test runs on the fresh engine and save folder that Play sets up, and most start with Road
/// so that bus and car are filled in before use.
/// </summary>
public class RoadTests : Play
{
    GameObject bus;
    RCC_CarControllerV3 car;

    /// From the loading scene to the bus at the spawn point of the start map.
    void Road()
    {
        // Reseeds after the Play constructor's seed of 1, so the loading scene's random choices
        // follow seed 7 in every test that calls Road.
        Random.InitState(7);
        WeatherManager.IsRaining = false;
        // Three seconds of loop carry the game from the loading scene onto the map before Find
        // looks for the bus.
        Load("Loading", 3);
        bus = Find("Bus");
        car = bus.GetComponent<RCC_CarControllerV3>();
    }

    /// Puts the bus at z on the road, at a standstill, as SpawnBus does, and lets the zones see it.
    void At(float z, float seconds = 1.5f)
    {
        // Speed is zeroed before SpawnBus so the bus arrives at a standstill, which the stop, toll
        // and fuel zones need before they react.
        car.speed = 0;
        BusElementAssistant.SpawnBus(new Vector3(0, 0, z), Quaternion.identity);
        // The loop must run after the move so the zones at z see the bus; callers pass longer
        // times where a zone needs more, such as 3 or 4 s.
        Engine.Advance(seconds);
    }

    static GameObject Find(string name) => Program.Find(name);
    /// <summary>
    /// activeInHierarchy is false also when a parent is inactive, so a button under a hidden panel
    /// counts as not shown.
    /// </summary>
    static bool Active(string name) => Find(name).activeInHierarchy;
    static string Label(string name) => Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
    static AIWheelDrive[] Traffic() => Object.FindObjectsOfType<AIWheelDrive>();

    /// An object off the origin that traffic can be put under, as a pool's container.
    static Transform Container()
    {
        var container = new GameObject("TrafficContainer").transform;
        // The container's offset from the origin means SetParent(..., true) keeps the moved
        // object's world pose while its local position changes.
        container.position = new Vector3(40, 0, 40);
        return container;
    }

    /// A box on the traffic's layer, standing in for a vehicle the test moves.
    static GameObject Vehicle(Vector3 at)
    {
        var go = new GameObject("Truck");
        // Only a BoxCollider of 2 × 1.5 × 4.5 m is added; the object keeps the default layer and
        // no rigidbody, and tests move it by setting its position.
        go.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4.5f);
        go.transform.position = at;
        return go;
    }

    [Fact]
    public void NewGameSpawnsAtTheSpawnPointThenResumesFromTheCheckpoint()
    {
        Road();
        // A new game places the bus exactly on SpawnPoint, and the start location is BDG.
        Assert.Equal(Find("SpawnPoint").transform.position, bus.transform.position);
        Assert.Equal("BDG", EasySaveManager.Start_Location);

        At(190);
        AIManager.Passenger.Spawn().SitOnBus();
        AIManager.Passenger.Spawn().SitOnBus();
        BusElementAssistant.IncreaseTeloletScore(2);
        Do("gas 3");
        // The checkpoint passed while driving is read here; the test expects it between z 190 and
        // 200, after the bus was put at 190.
        Vector3 saved = EasySaveManager.LastPosition;
        float distance = BusElementAssistant.Distance;
        Assert.InRange(saved.z, 190, 200);
        Assert.False(Active("CheckPoint-Sign"));

        // The scene is reloaded without Engine.Reset, so the save folder persists and the bus must
        // come back at the saved position with distance (to 3 decimals), two passengers and two
        // telolets kept.
        Load("Loading", 3);
        bus = Find("Bus");
        Assert.Equal(saved, bus.transform.position);
        Assert.Equal(distance, BusElementAssistant.Distance, 3);
        Assert.Equal(2, BusElementAssistant.TotalPassenger);
        Assert.Equal(2, BusElementAssistant.TeloletCount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BusStopShowsTheDoorOnTheRightSideAndBoardsTheWaitingPassengers()
    {
        Road();
        // Five units of gas pass the stop's detector; its crowd of 2 to 5 passengers then exists
        // before the bus reaches the stop.
        Do("gas 5");            // past the stop's detector: its crowd comes out
        var waiting = Object.FindObjectsOfType<PassengerBehaviour>().Length;
        Assert.InRange(waiting, 2, 5);

        // At z 37 the stop is across the road: the game logs the wrong side and keeps the door
        // button hidden.
        At(37);                 // the stop across the road
        Assert.Contains("[log] wrong side", Engine.Logs);
        Assert.False(Active("DoorButton"));

        // Placing the bus at 52 before 66 takes it out of the wrong-side stop's zones before it
        // enters the right one.
        At(52);                 // between the two
        At(66);
        Assert.True(Active("DoorButton"));
        Do("tap DoorButton");
        Engine.Advance(20);
        int seated = BusElementAssistant.TotalPassenger;
        Assert.InRange(seated, 1, waiting);
        Assert.Equal(seated.ToString(), Label("PassengerLabel"));
        // Seated passengers get a parent, so those with a null parent are the ones still waiting;
        // with 4 waiting and 3 seated, 1 must remain.
        Assert.Equal(waiting - seated, Object.FindObjectsOfType<PassengerBehaviour>().Count(p => p.transform.parent == null));
        Do("tap DoorButton");
        // A second tap on the same button closes the door again.
        Assert.False(BusElementAssistant.DoorOpen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TerminalEndsTheTripPaysTheResultDoubledOnceAndStartsTheNext()
    {
        Road();
        // One second at the home terminal at z 0 is enough to log the too-short-trip message and
        // keep the door hidden.
        At(0, 1);               // the home terminal: too short a trip to end there
        Assert.Contains("[log] drop di terminal yang sama dibawah 100", Engine.Logs);
        Assert.False(Active("DoorButton"));

        // 395 then 415 takes the bus through the spawner band ahead before it stops at the far
        // terminal.
        At(395);                // the spawner band ahead of the bus has left the terminal
        At(415);
        AIManager.Passenger.Spawn().SitOnBus();
        AIManager.Passenger.Spawn().SitOnBus();
        Do("tap DoorButton");
        Engine.Advance(3);
        Assert.True(Active("ResultPanel"));
        Assert.Equal("2", Label("PassengerResult"));
        int total = int.Parse(Label("TotalLabel").Replace(",", ""));
        // With two seated passengers and no telolet the test expects only the passenger part: 2 ×
        // 225 = 450.
        Assert.Equal(2 * 225, total);
        Assert.All(Object.FindObjectsOfType<PassengerBehaviour>(), p => Assert.Null(p.transform.parent));   // they got off

        Do("tap ResultVideoButton");
        // The second tap must not double again: 450 becomes 900 once, shown with N0 grouping.
        Do("tap ResultVideoButton");
        Assert.Equal((2 * total).ToString("N0"), Label("TotalLabel"));
        Do("tap ResultCloseButton");
        Assert.Equal(2 * total, MoneyManager.Money);
        // Money gets the doubled 900, while the saved income keeps the undoubled 450 and the start
        // location moves on to SMG.
        Assert.Equal(total, EasySaveManager.Income);
        Assert.Equal(2, EasySaveManager.Passenger);
        Assert.Equal("SMG", EasySaveManager.Start_Location);
        Assert.Equal(0, BusElementAssistant.TotalPassenger);
        Assert.Empty(Object.FindObjectsOfType<PassengerBehaviour>());
        Assert.False(Active("ResultPanel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TollGateHoldsTheBusUntilPaidThenClosesBehindIt()
    {
        Road();
        At(111);
        var toll = Object.FindObjectOfType<TollGate>();
        // Inside the toll zone the bus loses control until the 500 toll is paid.
        Assert.False(car.canControl);
        Assert.True(Active("TollPanel"));
        Assert.Equal("500", Label("TollLabel"));

        // With no money the pay tap changes nothing: the gate stays shut and the panel stays up.
        Do("tap TollPayButton");        // no money yet
        Assert.False(toll.isOpen);
        Assert.True(Active("TollPanel"));

        MoneyManager.GetMoney(800);
        Do("tap TollPayButton");
        Assert.True(toll.isOpen);
        Assert.True(car.canControl);
        // 800 given, 500 paid: 300 left, and the barrier is raised to y 7.
        Assert.Equal(300, MoneyManager.Money);
        Assert.Equal(new Vector3(0, 7, 120), toll.gate.transform.position);

        Do("gas 4");
        Engine.Advance(1);
        Assert.True(bus.transform.position.z > 130);
        // Once the bus is past z 130 the gate shuts and the barrier drops back to y 2.
        Assert.False(toll.isOpen);
        Assert.Equal(new Vector3(0, 2, 120), toll.gate.transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FuelStationShowsAmountAndPriceWithTheEngineOffAndFillsUpWhenPaid()
    {
        Road();
        // Starting 25 short of the maximum gives an amount of 25.00 and a price of 500.
        BusElementAssistant.Fuel = BusElementAssistant.MaxFuel - 25;
        At(168);
        Assert.True(Active("SPBUWarning"));
        var pom = Object.FindObjectOfType<PomBehaviour>();
        int offs = 0;
        pom.OnEngineOff.AddListener(() => offs++);
        // A second vehicle stands in the station, and the panel must still appear for the bus.
        Vehicle(new Vector3(0, 0, 177));        // another car in the station too
        Engine.Advance(0.1f);
        Do("tap PowerButton");
        // The listener counts engine-off events; exactly one is expected from the power tap.
        Assert.Equal(1, offs);
        Assert.False(car.engineRunning);
        Assert.True(Active("SPBUAmount"));
        Assert.Equal("25.00", Label("SPBUAmountLabel"));
        Assert.Equal("500", Label("SPBUPriceLabel"));
        Assert.False(Active("SPBUWarning"));

        Do("tap SPBUFillButton");       // no money yet
        // A fill tap with no money leaves fuel unchanged to one decimal place.
        Assert.Equal(BusElementAssistant.MaxFuel - 25, BusElementAssistant.Fuel, 1);
        MoneyManager.GetMoney(600);
        Do("tap SPBUFillButton");
        Assert.Equal(BusElementAssistant.MaxFuel, BusElementAssistant.Fuel);
        // 600 given, 500 paid for the 25 units: 100 left and the tank full.
        Assert.Equal(100, MoneyManager.Money);
        Assert.False(Active("SPBUAmount"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrafficSpawnsUpToTheCapFollowsWaypointsMeetsObstaclesAndGoesBackAfter20s()
    {
        Road();
        // The car in a container, overtaking, standing with a car straight ahead: it stays braked.
        var carAI = Object.FindObjectOfType<DaltarioAI>();
        carAI.transform.SetParent(Container(), true);
        carAI.canOvertake = true;
        // A box 6 m straight ahead, turned like the car, keeps an overtaking car braked: gas 0 and
        // brake 1 after half a second.
        Vehicle(carAI.transform.position + carAI.transform.forward * 6).transform.rotation = carAI.transform.rotation;
        Engine.Advance(0.5f);
        Assert.Equal((0f, 1f), (carAI.carController.gasInput, carAI.carController.brakeInput));

        // With a cap of 2 the spawner makes exactly two cars, and AIManager.AI then gives null
        // because the cap is reached.
        AIManager._Instance.maxAI = 2;
        Do("gas 4");            // past the spawner at the start
        Engine.Advance(2);
        var cars = Traffic();
        Assert.Equal(2, cars.Length);
        Assert.Equal(2, AIManager._Instance.spawnedAI);
        Assert.Null(AIManager.AI);

        var first = cars[0];
        var target = first.waypoint;
        float z = first.transform.position.z;
        Engine.Advance(4);
        // In 4 s the first car must move more than 10 m toward lower z, change waypoint and stay
        // between x 3 and 9.
        Assert.True(first.transform.position.z < z - 10);      // down lane x=6
        Assert.NotSame(target, first.waypoint);
        Assert.InRange(first.transform.position.x, 3, 9);

        // A box 4 m ahead of the sensor starts avoiding, and the steer target becomes half of
        // maxAngle even with a waypoint to follow.
        Vehicle(first.sensor.position + first.transform.forward * 4);
        Engine.Advance(0.1f);
        Assert.True(first.canAvoid && first.avoiding);
        Assert.Equal(first.maxAngle * .5f, first.targetSteerAngle);     // the avoiding steer holds over the waypoint's

        AIManager._Instance.maxAI = 0;    // no more spawns: the two go back on their own
        // Populate places three more despite the cap of 0, raising the count from 2 to 5.
        Object.FindObjectOfType<AISpawner2>().Populate();   // placed past the cap, and counted while they drive
        Assert.Equal(5, AIManager._Instance.spawnedAI);
        Engine.Advance(16);
        // The first two have run about 22 s since the gas and are gone; the three from Populate
        // have run 16 s and remain until 6 s more puts them past 20 s.
        Assert.Equal(3, Traffic().Length);
        Engine.Advance(6);
        Assert.Empty(Traffic());
        Assert.Equal(0, AIManager._Instance.spawnedAI);

        // The traffic bus in a container, overtaking with every layer: its rays see a car ahead.
        var busAI = Object.FindObjectOfType<DaltarioBusAI>();
        busAI.transform.SetParent(Container(), true);
        (busAI.canOvertake, busAI.vehicleLayer, busAI.obstacleLayers) = (true, -1, -1);
        // Turning the component off and on runs its OnDisable and OnEnable again after the layer
        // masks change.
        busAI.enabled = false;
        busAI.enabled = true;
        Vehicle(busAI.transform.position + busAI.transform.forward * 6).transform.rotation = busAI.transform.rotation;
        Engine.Advance(0.05f);
        Assert.True(busAI.raycasting);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StuckInTheAdZoneTheVideoClearsTheTrafficOnce()
    {
        Road();
        Object.FindObjectOfType<CrowdArea>().Populate();
        Engine.Advance(6);
        // Populating the crowd area and running 6 s gives at least four traffic cars to clear.
        Assert.True(Traffic().Length >= 4);

        At(345, 3);
        Assert.True(Active("AIRemovalButton"));
        Assert.Equal("Macet? Tonton video untuk mengurai kemacetan", Find("AIRemovalText").GetComponent<TMPro.TextMeshProUGUI>().text);
        // The click is invoked on the button directly rather than through a typed tap.
        Find("AIRemovalButton").GetComponent<Button>().onClick.Invoke();
        Assert.Empty(Traffic());
        Assert.Equal(0, AIManager._Instance.spawnedAI);
        Object.FindObjectOfType<CrowdArea>().Populate();
        int left = Traffic().Length;
        // A second rewarded video after the clear must leave the new traffic in place, so the
        // clear happens once.
        UnityAdsManager.Instance.ShowRewardedAd();          // the next video clears nothing
        Assert.Equal(left, Traffic().Length);
        Assert.NotEqual(0, left);

        // Driving on out of the ad zone hides the offer.
        Do("gas 5");            // driving on: the offer goes
        Assert.False(Active("AIRemovalButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrafficLampsChangeOnTheirTimersAndBlockWhileRed()
    {
        Road();
        var lamp = Find("TrafficLamp-A").GetComponent<TrafficLamp>();
        Assert.False(lamp.isRed);
        Assert.False(Active("TrafficLamp-A-Blocker"));
        // After 12 s lamp A is red, its blocker is active, and lamp B is green at the same time.
        Engine.Advance(12);
        Assert.True(lamp.isRed);
        Assert.True(Active("TrafficLamp-A-Blocker"));
        Assert.Equal("Merah", Find("TrafficLamp-A-Label").GetComponent<TextMesh>().text);
        Assert.True(Active("TrafficLamp-B-Green"));     // the other road's lamp is out of step

        // A car spawned at z 256 facing 180° drives toward lower z, toward the red lamp, from
        // waypoint WP-A220.
        var stopped = AIManager._Instance.ais[0].Spawn(new Vector3(6, 0, 256), Quaternion.Euler(0, 180, 0));
        stopped.waypoint = Find("WP-A220").GetComponent<Waypoint>();
        Engine.Advance(3);
        // While red the car gets no torque and stays at z 256 to one decimal.
        Assert.Equal(0, stopped.targetTorque);                  // its sensor sees the red lamp's blocker
        Assert.Equal(256, stopped.transform.position.z, 1);
        Engine.Advance(6);
        Assert.False(lamp.isRed);
        // Six more seconds turn the lamp green, and the car has passed z 240.
        Assert.True(stopped.transform.position.z < 240);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RailCrossingClosesRunsTheTrainAndReopensOrTheVideoSkipsTheWait(bool video)
    {
        Road();
        var crossing = Object.FindObjectOfType<TrainGate>();
        At(257, 3);             // over the crossing's detector
        // A closed crossing holds gate 0 at local y 0, shows the train and loops the bell.
        Assert.Equal(0, crossing.gate[0].transform.localPosition.y);
        Assert.True(crossing.train.activeSelf);
        Assert.Contains("[sound] play Train_Warning (RailGate-Bell) loop", Engine.Logs);

        At(285, 4);             // waiting in its ad zone
        Assert.True(Active("AIRemovalButton"));
        // The video path skips the wait; the other path waits 37 s, sees the crossing still
        // running, then 6 s more.
        if (video) Do("tap AIRemovalButton");
        else
        {
            Engine.Advance(37);
            Assert.True(crossing.isProcess);
            Engine.Advance(6);
        }
        Engine.Advance(2);
        Assert.False(crossing.train.activeSelf);
        Assert.False(crossing.isProcess);
        // Reopened, the gate is back at local y 10 and the bell has stopped.
        Assert.Equal(10, crossing.gate[0].transform.localPosition.y);
        Assert.Contains("[sound] stop Train_Warning (RailGate-Bell)", Engine.Logs);
        // Stops are counted before another video so a later video can be shown to add no second
        // stop.
        int stops = Engine.Logs.Count(l => l == "[sound] stop Train_Warning (RailGate-Bell)");
        UnityAdsManager.Instance.ShowRewardedAd();      // a video after the crossing skips no train
        Engine.Advance(1);
        Assert.Equal(stops, Engine.Logs.Count(l => l == "[sound] stop Train_Warning (RailGate-Bell)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TeloletNearTheKidsScoresOnceTheTrafficBusAnswersAndTheBonusCounts()
    {
        Road();
        // Without kids near, a telolet tap scores nothing.
        Do("tap Telolet1Button");       // no kids near
        Assert.Equal(0, BusElementAssistant.TeloletCount);
        At(145);
        Assert.True(Find("TeloletKids").GetComponent<TeloletGroup>().isActive);
        Do("tap Telolet1Button");
        // Two taps near the kids score one telolet and one cheer, and the traffic bus answers with
        // a horn sound.
        Do("tap Telolet2Button");
        Engine.Advance(1.5f);
        Assert.Equal(1, BusElementAssistant.TeloletCount);
        Assert.Single(Engine.Logs, "[audio] play Bocah_Cheer");
        Assert.Contains(Engine.Logs, l => l.StartsWith("[sound] play AI_Telolet-") && l.EndsWith("(TrafficBus-Horn)"));

        GameManager.EndTrip();
        Assert.Equal("1", Label("TeloletResult"));
        // One telolet gives a bonus of 100.
        Assert.Equal("100", Label("TeloletBonusResult"));
        Do("tap ResultCloseButton");    // the next trip counts its own
        // Closing the result starts a new trip, so its count is 0 again.
        GameManager.EndTrip();
        Assert.Equal("0", Label("TeloletResult"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TownDetectorStreamsTheTownAndTheHelpersDoWhatTheySay()
    {
        Road();
        Assert.False(Active("Halte-Detail"));
        var walls = Object.FindObjectsOfType<RandomMat>().First().rend;
        // Walls get a material whose name starts with Ruko-, and the sign mesh's fourth uv is
        // (0.75, 0.5).
        Assert.StartsWith("Ruko-", walls[0].sharedMaterial.name);
        Assert.Equal(new Vector2(0.75f, 0.5f), Find("Sign-Atlas").GetComponent<MeshFilter>().sharedMesh.uv[3]);
        Assert.True(Find("Kid0").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Do("gas 5");
        Assert.True(Active("Halte-Detail"));

        bool Town() => SceneManager.GetSceneByName("SMG-JGJ").isLoaded;
        At(515);
        Assert.True(Town());
        // Leaving to 480 for 3 s and returning to 515 within 5 s keeps the town loaded, and only
        // one SMG-JGJ object exists.
        At(480, 3);             // out, and back in before the 5 s
        At(515, 4);
        Assert.True(Town());
        Assert.Single(Engine.SceneObjects, g => g.name == "SMG-JGJ");
        var becak = Object.FindObjectOfType<DaltarioAI2>();
        // The becak's forward is within 1° of its waypoint.
        Assert.True(Vector3.Angle(becak.transform.forward, becak.wp.transform.position - becak.transform.position) < 1);   // it turns left to its waypoint

        // The town car in a container: its rays see a car ahead, and it slows.
        var townCar = Object.FindObjectOfType<SimpleAI>();
        var container = Container();
        townCar.transform.SetParent(container, true);
        townCar.speed = 10;
        Vehicle(townCar.transform.position + townCar.transform.forward * 5).transform.rotation = townCar.transform.rotation;
        Engine.Advance(0.2f);
        // A box 5 m ahead slows the town car below its speed of 10 within 0.2 s.
        Assert.True(townCar.speed < 10);
        Object.Destroy(container.gameObject);
        // At 560 the town is still loaded after 4.9 s and unloaded by 5.1 s, so the unload waits 5
        // s out of the detector.
        At(560, 4.9f);
        Assert.True(Town());
        Engine.Advance(0.2f);
        Assert.False(Town());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StopZonesPollTheGearWhileTheBusIsInsideUntilItIsLow()
    {
        Road();
        // Disabling the controller keeps the gear where the test sets it.
        car.enabled = false;
        car.currentGear = 2;
        var zone = new GameObject("Zone").AddComponent<TriggerCheckSpeed>();
        zone.checkIteration = 0.5f;
        int drive = 0, stop = 0;
        zone.OnBusDrive.AddListener(() => drive++);
        zone.OnBusStop.AddListener(() => stop++);
        Scenes.Zone(zone.gameObject, new Vector3(4, 4, 4));
        Engine.Advance(1.1f);
        // With a 0.5 s interval, 1.1 s inside gives three drive events, at 0, 0.5 and 1.0 s.
        Assert.Equal(3, drive);
        Assert.Equal(0, stop);

        car.currentGear = 0;
        Engine.Advance(2);
        Assert.Equal(3, drive);
        // Gear 0 gives one stop event, and no further drive or stop follows in the next 2 s, so
        // polling ends.
        Assert.Equal(1, stop);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StopGateOpensAfterItsDelayAndClosesOnceTheVehicleIsPast()
    {
        Road();
        var gate = Object.FindObjectsOfType<StopGate>().Single(g => !(g is TollGate));
        // The truck stands 12 m before the barrier at z 100; the gate is processing at 2.9 s and
        // open by 5.1 s.
        var truck = Vehicle(new Vector3(6, 0, 112));     // waiting, 12 m before the barrier
        Engine.Advance(2.9f);
        Assert.True(gate.isProcess);
        Assert.False(gate.isOpen);
        Engine.Advance(2.2f);
        Assert.True(gate.isOpen);

        truck.transform.position = new Vector3(6, 0, 100);  // under the barrier
        Engine.Advance(0.5f);
        Assert.True(gate.isOpen);
        truck.transform.position = new Vector3(6, 0, 97);   // just past it
        Engine.Advance(0.1f);
        // Under the barrier the gate stays open; at z 97, just past it, it closes and the barrier
        // returns to y 1.
        Assert.False(gate.isOpen);
        Assert.Equal(new Vector3(6, 1, 100), gate.gate.transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(0, 0, 0f, "0")]
    [InlineData(2, 1, 0.5f, "630")]      // 2 × 225 + 1 × 100 + 0.5 × 16 × 10
    public void ResultAddsDistancePassengerAndTeloletBonuses(int passengers, int telolet, float distance, string total)
    {
        Road();
        for (int i = 0; i < passengers; i++) AIManager.Passenger.Spawn().SitOnBus();
        BusElementAssistant.IncreaseTeloletScore(telolet);
        BusElementAssistant._Instance.totalDistance = distance;
        GameManager.EndTrip();
        Assert.Equal(total, Label("SubTotalLabel"));
        // TotalLabel may group thousands, so commas are stripped before comparing.
        Assert.Equal(total, Label("TotalLabel").Replace(",", ""));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PoolReusesARecycledCarAndKeepsTheCap()
    {
        Road();
        AIManager._Instance.maxAI = 1;
        // Taking the only car under a cap of 1 makes the next call return null.
        var a = AIManager.AI;
        a.waypoint = Find("WP-A200").GetComponent<Waypoint>();
        Assert.Null(AIManager.AI);
        Engine.Advance(20.5f);
        // After 20.5 s the car is recycled: inactive, the count back to 0, and one prefab's pool
        // holds it.
        Assert.False(a.gameObject.activeSelf);
        Assert.Equal(0, AIManager._Instance.spawnedAI);
        var prefab = AIManager._Instance.ais.Single(p => ObjectPool.Count(p) == 1);
        // Spawning that prefab returns the same instance, active, and empties the pool.
        Assert.Same(a, prefab.Spawn());
        Assert.True(a.gameObject.activeSelf);
        Assert.Equal(0, ObjectPool.Count(prefab));
        Assert.Empty(Engine.Errors);
    }
}
