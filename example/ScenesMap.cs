// The map "BDG": one road along +z (the home terminal with the spawn point, a bus stop, the toll,
// telolet kids, the fuel station, a checkpoint, traffic lamps, a rail crossing, a jam, the far
// terminal, the town detector), traffic lanes at x=6 (-z) and x=12 (+z); and the town "SMG-JGJ".
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Layer 2 is Ignore Raycast.
    /// </summary>
    const int IgnoreRaycast = 2;
    /// <summary>
    /// (1 &lt;&lt; 0) | (1 &lt;&lt; 8) = 257: the Default and Player layers together.
    /// </summary>
    const int Vehicles = (1 << 0) | (1 << 8); // Default (traffic, barriers) and Player

    /// <summary>
    /// Looked up when the trigger fires, not while the map is built.
    /// </summary>
    static T Live<T>() where T : Object => Object.FindObjectOfType<T>();

    /// A trigger zone on the Ignore Raycast layer, so no ray of the gates or the traffic sees it. A
    /// PlayerDetector fires for any collider: its zone sits at roof height (3.2-6), which only the bus reaches.
    static T Detector<T>(string name, Vector3 at, Vector3 size, Transform parent, Quaternion? rotation = null) where T : Component
    {
        // Placed at the given point, then turned by the optional rotation.
        var c = Add<T>(name, at, parent);
        c.transform.rotation = rotation ?? Quaternion.identity;
        // Holds for PlayerDetector and any type derived from it.
        bool roof = typeof(PlayerDetector).IsAssignableFrom(typeof(T));
        var box = Zone(c.gameObject, roof ? new Vector3(size.x, 2.8f, size.z) : size);
        // The lift is meant along world up and is turned into the zone's local space. A roof zone
        // (4, 4, 20) becomes (4, 2.8, 20) centred at 4.6, spanning 3.2 to 6. Others keep their
        // size centred 2 up, e.g. 0 to 4.
        box.center = Quaternion.Inverse(c.transform.rotation) * new Vector3(0, roof ? 4.6f : 2, 0);
        c.gameObject.layer = IgnoreRaycast;
        return c;
    }

    static Waypoint Wp(string name, Vector3 at, Transform parent)
    {
        var w = Add<Waypoint>(name, at, parent);
        // Below the road: only the bus's AddWaypoint/RemoveWaypoint triggers reach it, not cars or spawn checks.
        Zone(w.gameObject, Vector3.one).center = new Vector3(0, -3, 0);
        // Kept off every raycast layer.
        w.gameObject.layer = IgnoreRaycast;
        return w;
    }

    static GameObject Barrier(string name, Vector3 at, Vector3 size, Transform parent)
    {
        var go = Obj(name, parent);
        go.transform.position = at;
        // A solid box on Default, one of the layers in Vehicles.
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    static AudioSource Sound(string name, Transform parent, string clip)
    {
        var a = Add<AudioSource>(name, parent);
        // A looping mono clip, 44100 × 3 samples at 44100 Hz: three seconds.
        a.clip = AudioClip.Create(clip, 44100 * 3, 1, 44100, false);
        a.loop = true;
        a.gameObject.AddComponent<AudioBehaviour>();
        return a;
    }

    static TerminalBehaviour Terminal(string map, float z, Transform root)
    {
        // The terminal zone is 4 × 4 × 20, centred on the road at z.
        var t = Detector<TerminalBehaviour>("Terminal-" + map, new Vector3(0, 0, z), new Vector3(4, 4, 20), root);
        t.map = map;
        t.checkIteration = 0.5f;
        // The passengers' rendezvous point is 10 m to the left of the road, level with the
        // terminal.
        t.rendevouzPoint = Add<PassengerWaypoint>("Terminal-" + map + "-Rendezvous", new Vector3(-10, 0, z), t.transform);
        t.instruction = Obj("Terminal-" + map + "-Instruction", t.transform);
        return t;
    }

    static void Map()
    {
        var root = Add<Map>("BDG").transform;
        // The spawn point is at the origin, inside the BDG terminal's zone.
        Add<SpawnPoint>("SpawnPoint", Vector3.zero, root).location = "BDG";
        Terminal("BDG", 0, root);

        // Traffic: one loop of waypoints, down lane x=6 and back up lane x=12.
        var traffic = Add<WaypointContainer>("TrafficWaypoints", root);
        var loop = traffic.waypoints;
        // Lane A runs from z 520 down to -60: 30 waypoints.
        for (int z = 520; z >= -60; z -= 20) loop.Add(Wp("WP-A" + z, new Vector3(6, 0, z), traffic.transform));
        // A U-turn at x 9 links the lanes below the road's start.
        loop.Add(Wp("WP-U-80", new Vector3(9, 0, -80), traffic.transform));
        // Lane B climbs back from -60 to 520: another 30 waypoints, with the U-turn at 540 making
        // 62 in all.
        for (int z = -60; z <= 520; z += 20) loop.Add(Wp("WP-B" + z, new Vector3(12, 0, z), traffic.transform));
        loop.Add(Wp("WP-U540", new Vector3(9, 0, 540), traffic.transform));
        for (int i = 0; i < loop.Count; i++)
        {
            // The modulo closes the loop, so WP-U540 leads back to WP-A520. Each waypoint also
            // faces its successor.
            loop[i].nextTargets.Add(loop[(i + 1) % loop.Count]);
            loop[i].transform.LookAt(loop[(i + 1) % loop.Count].transform.position);
        }
        // Looked up by name: z must be a multiple of 20 from -60 to 520, or First throws.
        Waypoint A(int z) => loop.First(w => w.name == "WP-A" + z);
        Waypoint B(int z) => loop.First(w => w.name == "WP-B" + z);

        // Spawners: oncoming cars at the start, a queue at the lamps, SpawnSphere round the bus.
        var spawner = Detector<AISpawner>("AISpawner", new Vector3(0, 0, 15), new Vector3(4, 4, 2), root);
        // Five spawn waypoints, from A(140) to A(220), in the oncoming lane.
        spawner.wp = new List<Waypoint> { A(140), A(160), A(180), A(200), A(220) };
        // Checks the Default layer only.
        spawner.mask = 1 << 0;
        spawner.OnPlayerEnter.AddListener(spawner.Spawn);
        var spawner2 = Detector<AISpawner2>("AISpawner2", new Vector3(0, 0, 185), new Vector3(4, 4, 2), root);
        foreach (int z in new[] { 196, 208, 220 })
        {
            var cp = Add<CrowdPoint>("CrowdPoint" + z, new Vector3(12, 0, z), spawner2.transform);
            // Targets the next lane-B waypoint ahead: 196 / 20 = 9, and (9 + 1) × 20 = 200. 208
            // gives B(220) and 220 gives B(240).
            cp.target = B((z / 20 + 1) * 20);
            spawner2.cp.Add(cp);
        }
        spawner2.OnPlayerEnter.AddListener(spawner2.Populate);
        var sphere = Add<SpawnSphere>("SpawnSphere", root);
        sphere.mask = 1 << 0;
        sphere.checker = Add<SpawnCheck>("SpawnCheck", sphere.transform);
        // The checker is a 2.5 × 2 × 5 box centred 1 m up. It starts inactive.
        Zone(sphere.checker.gameObject, new Vector3(2.5f, 2, 5)).center = new Vector3(0, 1, 0);
        sphere.checker.gameObject.SetActive(false);

        // Bus stop: populated from a detector before it; the stop across the road is the wrong side.
        var halte = Detector<HalteBehaviour>("Halte", new Vector3(0, 0, 70), new Vector3(4, 4, 20), root, Quaternion.Euler(0, 0, 90));
        // The stop is turned 90° about z.
        halte.checkIteration = 0.5f;
        for (int i = 0; i < 5; i++)
        {
            // Five waiting spots at x -7, z 62 to 78 every 4 m. Their default animation alternates
            // 0, 1, 0, 1, 0.
            var p = Add<HumanSpawnPoint>("Halte-SpawnPoint" + i, new Vector3(-7, 0, 62 + 4 * i), halte.transform);
            p.defaultAnimation = i % 2;
            halte.spawnPoint.Add(p);
        }
        var halteDetail = Obj("Halte-Detail", halte.transform);
        // At z 25, well before the stop at 70, the detail is shown and the stop populated; leaving
        // the zone hides the detail again.
        var lod = Detector<LODDetector>("Halte-LOD", new Vector3(0, 0, 25), new Vector3(4, 4, 4), root);
        lod.OnPlayerEnter.AddListener(() => { halteDetail.SetActive(true); halte.Populate(); });
        lod.OnPlayerExit.AddListener(() => halteDetail.SetActive(false));
        // The stop across the road sits at z 37, turned the opposite way (-90°).
        Detector<HalteBehaviour>("Halte-Seberang", new Vector3(0, 0, 37), new Vector3(4, 4, 16), root, Quaternion.Euler(0, 0, -90)).checkIteration = 0.5f;
        var tutHalte = Detector<TutorialTrigger>("Tutorial-Halte", new Vector3(0, 0, 56.5f), new Vector3(4, 4, 2), root);
        // The tutorial fires only for colliders tagged "Player".
        tutHalte.triggerTag = "Player";
        tutHalte.OnTrigger.AddListener(() => Live<TutorialManager>().HalteTutorial());

        // Gates: the angled ray looks down past the barrier on the exit side (-45° about the gate's right).
        var stop = Add<StopGate>("StopGate", new Vector3(6, 0, 100), root);
        // Turned 180°, so the gate faces -z, the way lane x 6 runs.
        stop.transform.rotation = Quaternion.Euler(0, 180, 0);
        stop.gate = Barrier("StopGate-Barrier", new Vector3(6, 1, 100), new Vector3(3, 2, 0.3f), stop.transform);
        stop.pivot = Obj("StopGate-Pivot", stop.transform).transform;
        stop.pivot.position = new Vector3(6, 0.5f, 100);
        stop.vehicleLayers = Vehicles;
        stop.openRayDegree1 = -45;
        stop.closeRayLength = 15; // traffic brakes for the barrier farther off than the default 5
        var toll = Add<TollGate>("Toll", new Vector3(0, 0, 120), root);
        toll.gate = Obj("Toll-Barrier", toll.transform);
        // The toll's barrier and pivot both sit 2 m up at z 120.
        toll.gate.transform.position = new Vector3(0, 2, 120);
        toll.pivot = Obj("Toll-Pivot", toll.transform).transform;
        toll.pivot.position = new Vector3(0, 2, 120);
        toll.plang = Add<Animator>("Toll-Plang", toll.transform);
        toll.vehicleLayers = Vehicles;
        // The toll uses the same vehicle layers and angled opening ray as the stop gate.
        toll.openRayDegree1 = -45;

        // Telolet kids: they wait while the bus is near and cheer once for a telolet.
        var kids = Detector<TeloletGroup>("TeloletKids", new Vector3(-3, 0, 145), new Vector3(10, 4, 10), root);
        // The kids' voice is a looping clip.
        kids.audio = Sound("TeloletKids-Voice", kids.transform, "Bocah_Teriak");
        for (int i = 0; i < 3; i++)
        {
            // Three kids at x -7, z 143, 145 and 147, each with an Animator and two clip names.
            var kid = Obj("Kid" + i, kids.transform, typeof(Animator), typeof(NPCAnimation));
            kid.transform.position = new Vector3(-7, 0, 143 + 2 * i);
            kid.GetComponent<NPCAnimation>().clipName = new[] { "Idle", "Cheer" };
        }
        // Entering the zone activates the kids; leaving calls Boo.
        kids.OnPlayerEnter.AddListener(kids.Activate);
        kids.OnPlayerExit.AddListener(kids.Boo);

        // The fuel station at z 170 is turned 90° about z like the bus stop.
        var pom = Detector<PomBehaviour>("SPBU", new Vector3(0, 0, 170), new Vector3(4, 4, 16), root, Quaternion.Euler(0, 0, 90));
        pom.checkIteration = 0.5f;
        // The fuel tutorials: the gauge's before the station, the station's at it.
        var tutBensin = Detector<TutorialTrigger>("Tutorial-Bensin", new Vector3(0, 0, 135), new Vector3(4, 4, 2), root);
        tutBensin.triggerTag = "Player";
        tutBensin.OnTrigger.AddListener(() => Live<TutorialManager>().BensinTutorial());
        var tutSPBU = Detector<TutorialTrigger>("Tutorial-SPBU", new Vector3(0, 0, 160), new Vector3(4, 4, 2), root);
        tutSPBU.triggerTag = "Player";
        tutSPBU.OnTrigger.AddListener(() => Live<TutorialManager>().SPBUTutorial());

        var sign = Add<DisablingObject>("CheckPoint-Sign", new Vector3(-4, 0, 195), root);
        // Passing the checkpoint at z 200 disables the sign just before it at 195.
        var check = Detector<CheckPoint>("CheckPoint", new Vector3(0, 0, 200), new Vector3(4, 4, 2), root);
        check.map = "BDG";
        check.OnPlayerEnter.AddListener(sign.Disable);

        // Traffic lamps: each blocker stands in its own lane, tagged for the traffic buses.
        TrafficLamp Lamp(string name, float x, float z, bool red, float start)
        {
            // The lamp post stands 4 m to the right of its blocker. The blocker is a 3 × 3 × 1 box
            // centred 1.5 m up in the lane.
            var lamp = Add<TrafficLamp>(name, new Vector3(x + 4, 0, z), root);
            lamp.collider = Barrier(name + "-Blocker", new Vector3(x, 1.5f, z), new Vector3(3, 3, 1), lamp.transform);
            // As a trigger it stops nothing by collision; the tag is what marks it as a lamp.
            lamp.collider.GetComponent<BoxCollider>().isTrigger = true;
            lamp.collider.tag = "TrafficLamp";
            lamp.redLights = new[] { Obj(name + "-Red", lamp.transform) };
            lamp.yellowLights = new[] { Obj(name + "-Yellow", lamp.transform) };
            lamp.greenLights = new[] { Obj(name + "-Green", lamp.transform) };
            // Red lasts 8 s and green 12 s.
            lamp.redLightDuration = 8;
            lamp.greenLightDuration = 12;
            lamp.isRed = red;
            lamp.isCountDown = true;
            lamp.startCountDown = start;
            lamp.debugLabel = Add<TextMesh>(name + "-Label", lamp.transform);
            return lamp;
        }
        // Lamp A in lane x 6 starts green, and lamp B in lane x 12 starts red.
        Lamp("TrafficLamp-A", 6, 244, false, 0);
        Lamp("TrafficLamp-B", 12, 236, true, 0);
        var tutLamp = Detector<TutorialTrigger>("Tutorial-TrafficLamp", new Vector3(0, 0, 225), new Vector3(4, 4, 2), root);
        tutLamp.triggerTag = "Player";
        tutLamp.OnTrigger.AddListener(() => Live<TutorialManager>().TrafficLampTutorial());

        // Rail crossing: a detector closes it; waiting in its ad zone offers the video that skips the train.
        var train = Add<TrainGate>("TrainGate", new Vector3(0, 0, 300), root);
        // The train starts hidden.
        train.train = Obj("Train", train.transform);
        train.train.SetActive(false);
        Transform Mark(string name, float x) { var t = Obj(name, train.transform).transform; t.position = new Vector3(x, 0, 300); return t; }
        // Markers at x ±120 and ±20 across the road at z 300.
        train.rightSide = Mark("Train-RightSide", 120);
        train.leftSide = Mark("Train-LeftSide", -120);
        train.rightPos = Mark("Train-RightPos", 20);
        train.leftPos = Mark("Train-LeftPos", -20);
        train.speed = 40;
        // Both rail barriers are 30 m wide and hang 10 m up, 6 m either side of the track.
        train.gate = new[] { Barrier("RailGate-In", new Vector3(0, 10, 294), new Vector3(30, 2, 0.3f), train.transform),
            Barrier("RailGate-Out", new Vector3(0, 10, 306), new Vector3(30, 2, 0.3f), train.transform) };
        train.posAnim = new[] { Add<Animator>("RailGate-In-Post", train.transform), Add<Animator>("RailGate-Out-Post", train.transform) };
        train.warningSignal = Sound("RailGate-Bell", train.transform, "Train_Warning");
        train.adOffer = Detector<AdOffer>("AdOffer-Rel", new Vector3(0, 0, 285), new Vector3(4, 4, 14), root);
        // The offer's two texts, in the order given.
        train.adOffer.text = new[] { "Tonton video untuk melewati kereta", "Watch a video to skip the train" };
        var trainTrigger = Detector<PlayerDetector>("TrainTrigger", new Vector3(0, 0, 262), new Vector3(4, 4, 2), root);
        // The trigger at z 262 sets the crossing, 38 m before the track.
        trainTrigger.OnPlayerEnter.AddListener(train.SetTrain);

        // Jam: cars queue in lane x=12 ahead; stuck in the zone, the video clears the traffic.
        var crowd = Add<CrowdArea>("CrowdArea", new Vector3(12, 0, 320), root);
        // Four cars come from B(320).
        crowd.spawnPoint = B(320);
        crowd.totalAI = 4;
        var crowdTrigger = Detector<PlayerDetector>("CrowdTrigger", new Vector3(0, 0, 312), new Vector3(4, 4, 2), root);
        crowdTrigger.OnPlayerEnter.AddListener(crowd.Populate);
        // The jam zone spans z 330 to 360.
        var jam = Detector<AdOffer>("AdOffer-Macet", new Vector3(0, 0, 345), new Vector3(4, 4, 30), root);
        jam.text = new[] { "Macet? Tonton video untuk mengurai kemacetan", "Stuck in traffic? Watch a video to clear it" };
        foreach (var ad in new[] { train.adOffer, jam })
        {
            ad.checkIteration = 0.5f;
            // For both offers, stopping inside shows the video offer and driving on hides it.
            ad.OnBusStop.AddListener(ad.OfferVideoAd);
            ad.OnBusDrive.AddListener(ad.HideVideoAd);
        }

        // The far terminal stands at z 420.
        Terminal("SMG", 420, root);

        // A bay the traffic buses ("Bus" tag) are sent through.
        var bay1 = Wp("WP-Bay1", new Vector3(20, 0, 455), traffic.transform);
        // The bay runs Bay1, then Bay2, then rejoins lane B at B(480).
        var bay2 = Wp("WP-Bay2", new Vector3(20, 0, 470), traffic.transform);
        bay1.nextTargets.Add(bay2);
        bay2.nextTargets.Add(B(480));
        // The alter zone sits in lane B at z 440, 3 m wide.
        var alter = Detector<WaypointAlter>("WaypointAlter", new Vector3(12, 0, 440), new Vector3(3, 4, 2), root);
        alter.alterWaypoint = bay1;

        var town = Detector<TownDetector>("TownDetector", new Vector3(0, 0, 520), new Vector3(4, 4, 40), root);
        town.OnPlayerEnter.AddListener(town.LoadMap);
        town.OnPlayerExit.AddListener(town.RemovingMap);
        // The road's end: the bus must reverse.
        var tutMundur = Detector<TutorialTrigger>("Tutorial-Mundur", new Vector3(0, 0, 580), new Vector3(4, 4, 2), root);
        tutMundur.triggerTag = "Player";
        tutMundur.OnTrigger.AddListener(() => Live<TutorialManager>().MundurTutorial());

        // Traffic on the car controller, roots of their own as cars are: a bus answering telolets, and a car.
        var aiBus = Add<RCC_CarControllerV3>("TrafficBus", B(0).transform.position);
        aiBus.transform.rotation = B(0).transform.rotation;
        // The bus body is a 2.5 × 3 × 11 box.
        aiBus.gameObject.AddComponent<BoxCollider>().size = new Vector3(2.5f, 3, 11);
        // Only a front-left wheel collider is set by hand.
        aiBus.FrontLeftWheelCollider = Add<WheelCollider>("TrafficBus-Wheel", aiBus.transform);
        aiBus.FrontLeftWheelCollider.transform.localPosition = new Vector3(-1, 0.5f, 4);
        var rccPath = Add<RCC_AIWaypointsContainer>("TrafficBusPath", root);
        // The path reuses the transforms of the waypoint loop.
        rccPath.waypoints = loop.Select(w => w.transform).ToList();
        var busAI = aiBus.gameObject.AddComponent<DaltarioBusAI>();
        busAI.carController = aiBus;
        busAI.waypointsContainer = rccPath;
        busAI.nextWaypointPassRadius = 8;
        // The bus looks for vehicles and obstacles on Default only.
        busAI.vehicleLayer = 1 << 0;
        busAI.obstacleLayers = 1 << 0;
        var horn = aiBus.gameObject.AddComponent<AITelolet>();
        horn.audio = Add<AudioSource>("TrafficBus-Horn", aiBus.transform);
        horn.audio.gameObject.AddComponent<AudioBehaviour>();
        horn.telolet = new[] { AudioClip.Create("AI_Telolet-1", 44100, 1, 44100, false), AudioClip.Create("AI_Telolet-2", 44100, 1, 44100, false) };
        // Enabling the bus lets it telolet; disabling stops it.
        aiBus.gameObject.AddComponent<EnabledBehaviour>().onEnabled.AddListener(() => horn.CanTelolet(true));
        aiBus.gameObject.AddComponent<DisabledBehaviour>().onDisabled.AddListener(() => horn.CanTelolet(false));
        // The car starts at A(400), already facing A(380), its first target.
        var car = Add<RCC_CarControllerV3>("TrafficCar", A(400).transform.position);
        car.transform.rotation = A(400).transform.rotation;
        car.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4.5f);
        car.FrontLeftWheelCollider = Add<WheelCollider>("TrafficCar-Wheel", car.transform);
        car.FrontLeftWheelCollider.transform.localPosition = new Vector3(-0.8f, 0.4f, 1.5f);
        var carAI = car.gameObject.AddComponent<DaltarioAI>();
        carAI.carController = car;
        carAI.currentWaypoint = A(380);
        carAI.nextWaypointPassRadius = 8;
        carAI.limitSpeed = true;
        carAI.maximumSpeed = 40;
        carAI.obstacleLayers = 1 << 0;
        // The car AI's collider is the box added just above.
        carAI.col = car.GetComponent<BoxCollider>();

        // Roadside: street lamps, trees, shops with a random colour, an atlas sign, a billboard.
        for (int z = 50; z <= 450; z += 100)
        {
            // Street lamps at z 50, 150, 250, 350 and 450, each with a Light child as its lamp.
            var lamp = Add<StreetLamp>("StreetLamp" + z, new Vector3(-10, 0, z), root);
            lamp.lamp = Add<Light>("StreetLamp" + z + "-Light", lamp.transform).gameObject;
        }
        var trees = Add<TreeContainer>("Trees", root);
        trees.container = Obj("Trees-Container", trees.transform);
        // Trees at z 100, 180 and 260.
        for (int i = 0; i < 3; i++) Obj("Tree" + i, trees.container.transform).transform.position = new Vector3(-15, 0, 100 + 80 * i);
        // All three shops share these three materials.
        var colours = new[] { new Material(Shader.Find("Standard")) { name = "Ruko-Red" }, new Material(Shader.Find("Standard")) { name = "Ruko-Blue" }, new Material(Shader.Find("Standard")) { name = "Ruko-Green" } };
        for (int i = 0; i < 3; i++)
        {
            // Shops at z 180, 195 and 210.
            var shop = Add<RandomMat>("Ruko" + i, new Vector3(-20, 0, 180 + 15 * i), root);
            shop.mats = colours;
            shop.rend = new[] { Add<MeshRenderer>("Ruko" + i + "-Wall", shop.transform) };
        }
        var atlas = Add<AtlasUV>("Sign-Atlas", new Vector3(-6, 0, 110), root);
        atlas.meshFilter = atlas.gameObject.AddComponent<MeshFilter>();
        // A four-vertex mesh with UVs at the unit square's corners.
        atlas.meshFilter.sharedMesh = new Mesh { name = "Sign", uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) } };
        atlas.xIndex = 2;
        atlas.yIndex = 1;
        atlas.GetUV();        // what the editor buttons stored in the scene
        // Repositions the UVs to the cell picked by the indices above.
        atlas.RepositionUV();
        var board = Add<VisibilityBehaviour>("Billboard", new Vector3(-12, 0, 260), root);
        // The renderer lets the billboard become visible or invisible.
        board.gameObject.AddComponent<MeshRenderer>();
        var boardLight = Obj("Billboard-Light", board.transform);
        board.OnVisible.AddListener(() => boardLight.SetActive(true));
        board.OnInvisible.AddListener(() => boardLight.SetActive(false));
        // Three camera spots 30 m up, at z 0, 150 and 300.
        Add<PerformanceTest>("PerformanceTest", root).camPos = new[] { new Vector3(0, 30, 0), new Vector3(0, 30, 150), new Vector3(0, 30, 300) };

        // The bus and the car are roots of their own, so each is filled separately.
        Blank.Fill(root.gameObject, aiBus.gameObject, car.gameObject);
    }

    /// The town the detector streams in: shops, lamps and its own little traffic.
    static void Town()
    {
        var root = Obj("SMG-JGJ").transform;
        // Town lamps and shops at z 560, 620 and 680.
        for (int z = 560; z <= 680; z += 60)
        {
            var lamp = Add<StreetLamp>("Town-StreetLamp" + z, new Vector3(-10, 0, z), root);
            lamp.lamp = Add<Light>("Town-StreetLamp" + z + "-Light", lamp.transform).gameObject;
            var shop = Add<RandomMat>("Town-Shop" + z, new Vector3(-20, 0, z), root);
            // Each town shop gets its own two materials.
            shop.mats = new[] { new Material(Shader.Find("Standard")) { name = "Shop-White" }, new Material(Shader.Find("Standard")) { name = "Shop-Yellow" } };
            shop.rend = new[] { Add<MeshRenderer>("Town-Shop" + z + "-Wall", shop.transform) };
        }
        // Two waypoints pointing at each other, so traffic goes back and forth between z 560 and
        // 680.
        var street = new[] { Add<Waypoint>("Town-WP0", new Vector3(-30, 0, 560), root), Add<Waypoint>("Town-WP1", new Vector3(-30, 0, 680), root) };
        street[0].nextTargets.Add(street[1]);
        street[1].nextTargets.Add(street[0]);
        // The car starts at z 600, heading for WP1.
        var car = Add<SimpleAI>("Town-Car", new Vector3(-30, 0, 600));
        car.waypoint = street[1];
        car.obstacleLayer = 1 << 0;
        // Four wheels at x ±0.8 and z ±1.4.
        foreach (var x in new[] { -0.8f, 0.8f })
            foreach (var z in new[] { -1.4f, 1.4f })
            {
                var wheel = Add<AIWheel>("Town-Car-Wheel", car.transform);
                wheel.transform.localPosition = new Vector3(x, 0.3f, z);
                wheel.rotation = new Vector3(10, 0, 0);
            }
        // The becak starts near WP0, heading for WP1.
        var becak = Add<DaltarioAI2>("Town-Becak", new Vector3(-26, 0, 560));
        becak.wp = street[1];
        // The car and the becak are roots of their own, so they are filled alongside the town.
        Blank.Fill(root.gameObject, car.gameObject, becak.gameObject);
    }
}
