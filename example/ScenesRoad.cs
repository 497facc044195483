// The road's scenes: "Loading" (loads "Essential" beside it) and "Essential" (the bus, its cameras,
// the HUD, the popups and the road's managers; MapManager then loads the start map).
using System.Linq;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the loading scene: one canvas holding a LoadingManager aimed at the scene named
    /// "Essential", with an Image and a Text made beside it under the same canvas as its progress
    /// bar and label.
    /// </summary>
    static void Loading()
    {
        var canvas = Obj("LoadingCanvas");
        var loading = Add<LoadingManager>("LoadingManager", canvas.transform);
        loading.sceneName = "Essential";
        loading.progressBar = Add<Image>("ProgressBar", canvas.transform);
        loading.progressValue = Add<Text>("ProgressLabel", canvas.transform);
        Blank.Fill(canvas);
    }

    /// A HUD button: its click is a scene (persistent) listener, kept when code clears the runtime ones.
    static Button Hud(string name, Transform parent, UnityAction onClick = null, params Sprite[] sprites)
    {
        // Every HUD button gets an Image beside its Button, which gives it a graphic and lets
        // callers such as the door and power buttons below fetch it with GetComponent<Image>().
        var b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        // With no handler, as for the brake button, the button gets no listener at all; a handler
        // given here is stored with the scene rather than added at runtime.
        if (onClick != null) UnityEventTools.AddPersistentListener(b.onClick, onClick);
        // When no sprites are passed, params yields an empty array, so UIToggleSprite is only
        // added when there are states to cycle; Sprites("Wiper", 2) gives it two.
        if (sprites.Length > 0) b.gameObject.AddComponent<UIToggleSprite>().sprites = sprites;
        return b;
    }

    /// A popup's payment button, with its click sound.
    static Button Pay(string name, Transform parent, UnityAction onClick)
    {
        var b = Hud(name, parent, onClick);
        // The click sound component sits on the same object as the button that Hud built, with its
        // sound id set to "Button_OK".
        b.gameObject.AddComponent<UIButton>().sfxID = "Button_OK";
        return b;
    }

    /// <summary>
    /// Makes n sprites named by appending an index: Sprites("Light", 3) gives Light0, Light1 and
    /// Light2, each over a 1x1 rect with its pivot at zero; callers that need one sprite take
    /// element [0].
    /// </summary>
    static Sprite[] Sprites(string name, int n) => Enumerable.Range(0, n).Select(i =>
    {
        var s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name + i;
        return s;
    }).ToArray();

    static TextMeshProUGUI Tmp(string name, Transform parent) => Add<TextMeshProUGUI>(name, parent);

    static PassengerWaypoint Point(string name, Transform parent, Vector3 local)
    {
        var p = Add<PassengerWaypoint>(name, parent);
        // The position is local, so a waypoint made under the bus moves with the bus.
        p.transform.localPosition = local;
        return p;
    }

    static void Link(params PassengerWaypoint[] chain)
    {
        // Links neighbours both ways: for (a, b, c), a's next gets b, b's previous gets a, b's
        // next gets c and c's previous gets b. A chain of one or none adds nothing, and linking
        // the same pair twice appends duplicates.
        for (int i = 1; i < chain.Length; i++) { chain[i - 1].nextTargets.Add(chain[i]); chain[i].previousTarget.Add(chain[i - 1]); }
    }

    static NPCAnimation Npc(GameObject go, int clips)
    {
        // The Animator is added first, so it is present when NPCAnimation is attached; clip names
        // run Clip0 to Clip(n-1), so 5 gives Clip0 through Clip4.
        go.AddComponent<Animator>();
        var anim = go.AddComponent<NPCAnimation>();
        anim.clipName = Enumerable.Range(0, clips).Select(i => "Clip" + i).ToArray();
        return anim;
    }

    /// A looping clip of an animator's controller, held by the bool whileBool (empty: the entry state), with its events (time, function, parameter).
    static AnimationClip Clip(string name, float length, string whileBool, params (float time, string function, object parameter)[] events) =>
        new AnimationClip { name = name, length = length, whileBool = whileBool, events = events.Select(e => new AnimationEvent { time = e.time, functionName = e.function, parameter = e.parameter }).ToList() };

    static void Essential()
    {
        // This one Standard shader backs every material built below: the bus's, the sky's and the
        // passengers' shirts.
        var shader = Shader.Find("Standard");

        // The bus: tag and layer "Player", as the stops' triggers and the gates' rays look for.
        var bus = Obj("Bus");
        bus.tag = "Player";
        bus.layer = LayerMask.NameToLayer("Player");
        var car = bus.AddComponent<RCC_CarControllerV3>();
        var body = bus.AddComponent<BoxCollider>();
        // The center's y of 1.75 is half the 3.5 height, so the box's bottom sits at the bus's
        // origin; it is 12 long along z.
        body.size = new Vector3(2.5f, 3.5f, 12f);
        body.center = new Vector3(0, 1.75f, 0);
        var bea = bus.AddComponent<BusElementAssistant>();
        bea.maxFuel = 65;
        bea.bonusDistance = 10;
        bea.liveryMaterial = new Material(shader) { name = "Livery" };
        bea.velgMaterial = new Material(shader) { name = "Velg" };
        bea.lampMaterial = new Material(shader) { name = "Lamp" };
        // Three livery textures and three velg offsets along x (0, .25, .5), then two meshes for
        // each bumper; the two MeshFilters made next are children of the bus.
        bea.livery = Enumerable.Range(0, 3).Select(i => new Texture { name = "Livery" + i }).ToArray();
        bea.velgOffset = new[] { Vector2.zero, new Vector2(.25f, 0), new Vector2(.5f, 0) };
        bea.bumperFront = Enumerable.Range(0, 2).Select(i => new Mesh { name = "BumperFront" + i }).ToArray();
        bea.bumperRear = Enumerable.Range(0, 2).Select(i => new Mesh { name = "BumperRear" + i }).ToArray();
        bea.frontBumperMeshFilter = Add<MeshFilter>("FrontBumper", bus.transform);
        bea.rearBumperMeshFilter = Add<MeshFilter>("RearBumper", bus.transform);

        var chairs = Add<IntereriorChair>("Interior", bus.transform);
        // Thirty seats in rows of four, with z dropping .9 per row by integer division: i = 0 to 3
        // give x of -.9, -.4, .4 and .9 at z 3, and i = 29 falls in row 7 at z 3 - 6.3 = -3.3, so
        // the last row holds only seats 28 and 29.
        for (int i = 0; i < 30; i++)
        {
            var seat = Obj("Seat" + i, chairs.transform).transform;
            seat.localPosition = new Vector3(i % 4 < 2 ? -.9f + .5f * (i % 2) : .4f + .5f * (i % 2), 1.2f, 3f - (i / 4) * .9f);
            chairs.chairs.Add(seat);
        }
        // Boarding walks stair 0 (outside the door) -> 1 -> 2 and sits; getting off walks back from 2.
        var stairs = new[] { Point("Stair0", bus.transform, new Vector3(-2.2f, 0, 4.5f)), Point("Stair1", bus.transform, new Vector3(-1.2f, .5f, 4.5f)), Point("Stair2", bus.transform, new Vector3(-.4f, 1.2f, 4.5f)) };
        // After Link, Stair0 and Stair2 are the chain's two ends; Stair2 stands at the same local
        // spot as the conductor and KernekInside.
        Link(stairs);
        bea.stair = stairs;
        bea.driverSeat = Add<Waypoint>("DriverSeat", bus.transform);
        // The driver's seat is at x .8, on the opposite side from the door stairs, which sit at
        // negative x.
        bea.driverSeat.transform.localPosition = new Vector3(.8f, 1.2f, 5f);

        var conductor = Obj("Conductor", bus.transform);
        conductor.transform.localPosition = new Vector3(-.4f, 1.2f, 4.5f);
        var kernek = conductor.AddComponent<KernekBehaviour>();
        kernek.anim = Npc(conductor, 5);
        // Door open: down from the step along Prev to the ground; door closed: up along Next inside.
        var kInside = Point("KernekInside", bus.transform, new Vector3(-.4f, 1.2f, 4.5f));
        var kStep = Point("KernekStep", bus.transform, new Vector3(-1.2f, .5f, 4.8f));
        var kGround = Point("KernekGround", bus.transform, new Vector3(-2f, 0, 4.8f));
        // Only the step is linked: the ground and inside points get no links back, and this one
        // step serves as both the stair and the door waypoint.
        kStep.previousTarget.Add(kGround);
        kStep.nextTargets.Add(kInside);
        kernek.stairWaypoint = kernek.doorWaypoint = kStep;

        bea.doorAnim = Add<Animator>("Door", bus.transform);
        bea.wiperAnim = Add<Animator>("Wiper", bus.transform);
        bea.wiperAnim.gameObject.AddComponent<WiperSound>();
        // The wipe loop lasts 1.2s and is held while BoolOn is set, firing WiperUp at .3s and
        // WiperDown at .9s; WiperSound sits on the same object as the Animator, where animation
        // events are delivered.
        bea.wiperAnim.clips.Add(Clip("Wipe", 1.2f, "BoolOn", (.3f, "WiperUp", null), (.9f, "WiperDown", null)));
        bea.lights = Obj("Lights", bus.transform);
        // The lights, both turn signals, the reverse lamp, the side mirror and the strobe all
        // start inactive; the two flares and bodySHD stay active.
        bea.lights.SetActive(false);
        bea.lightLeft = Add<Projector>("LightLeft", bea.lights.transform);
        bea.lightRight = Add<Projector>("LightRight", bea.lights.transform);
        bea.lightFlare1 = Obj("LightFlare1", bus.transform);
        bea.lightFlare2 = Obj("LightFlare2", bus.transform);
        bea.seinKiri = Obj("SeinKiri", bus.transform);
        bea.seinKanan = Obj("SeinKanan", bus.transform);
        // The blink has no hold bool, so by Clip's rule it is the entry state; its events at 0 and
        // .4 of an .8s loop alternate Winker1 and Winker2, and both signals start inactive.
        foreach (var sein in new[] { bea.seinKiri, bea.seinKanan }) { sein.AddComponent<Animator>().clips.Add(Clip("Blink", .8f, "", (0f, "Winker1", null), (.4f, "Winker2", null))); sein.AddComponent<SeinSound>(); sein.SetActive(false); }
        bea.lampuMundur = Obj("LampuMundur", bus.transform);
        bea.lampuMundur.SetActive(false);
        bea.sideMirror = Obj("SideMirror", bus.transform);
        bea.sideMirror.SetActive(false);
        bea.bodySHD = Obj("BodySHD", bus.transform);
        bea.strobo = Obj("Strobo", bus.transform);
        var strobe = bea.strobo.AddComponent<StrobeLightController>();
        Add<ParticleSystem>("StrobeParticles", bea.strobo.transform);
        // Each side shows for .15s in an .8s loop: left shows at 0 and hides at .15, right at .4
        // and .55, with the side passed as the event's parameter.
        bea.strobo.AddComponent<Animator>().clips.Add(Clip("Flash", .8f, "", (0f, "DisplayParticle", eStrobeSide.LEFT), (.15f, "HideParticle", eStrobeSide.LEFT),
            (.4f, "DisplayParticle", eStrobeSide.RIGHT), (.55f, "HideParticle", eStrobeSide.RIGHT)));
        // Three red decals of size .4 at x -1.2, y 3.3 and z 5, 4 and 3 (5f - i); Mirror is called
        // only after all three are added.
        for (int i = 0; i < 3; i++) strobe.decalData.Add(new ParticleDecalData(new Vector3(-1.2f, 3.3f, 5f - i), .4f, Color.red));
        strobe.Mirror();
        bea.strobo.SetActive(false);
        // The traffic spawner's waypoint triggers ride with the bus: a band ahead, tagged as Waypoint reads it.
        bea.spawnerAdd = Obj("SpawnerAdd", bus.transform);
        bea.spawnerRemove = Obj("SpawnerRemove", bus.transform);
        foreach (var s in new[] { bea.spawnerAdd, bea.spawnerRemove })
        {
            // The tag is picked per object: SpawnerAdd gets "AddWaypoint" and SpawnerRemove gets
            // "RemoveWaypoint". Both sit 70 ahead and 3 down on the Ignore Raycast layer, which
            // default raycasts skip, each with the same 80x2x40 zone.
            s.tag = s == bea.spawnerAdd ? "AddWaypoint" : "RemoveWaypoint";
            s.layer = LayerMask.NameToLayer("Ignore Raycast");
            s.transform.localPosition = new Vector3(0, -3, 70);
            Zone(s, new Vector3(80, 2, 40));
        }
        // Only the add trigger is live at first.
        bea.spawnerRemove.SetActive(false);

        // Cameras: RCC's camera is the main one; they come on when the bus spawns.
        var camGo = Obj("MainCamera", null, typeof(Camera));
        camGo.tag = "MainCamera";
        // The same camera component is stored on bea and captured by the camera button's lambda
        // further down.
        var cam = bea.cam = camGo.AddComponent<RCC_Camera>();
        Add<Camera>("DoorCamera", camGo.transform).gameObject.AddComponent<RCCDoorCamera>();
        // ~0 sets every bit, so the top camera's layer value takes in all layers.
        Add<Camera>("TopCamera", camGo.transform).gameObject.AddComponent<RCCTopCamera>().layer = ~0;
        var minimap = Add<Camera>("MinimapCamera", camGo.transform);
        // This sets a world position; the rig's root was made with no parent, and the minimap
        // camera starts 100 up.
        minimap.transform.position = new Vector3(0, 100, 0);
        minimap.gameObject.AddComponent<MinimapCamera>();
        // The whole camera rig, children included, starts inactive.
        camGo.SetActive(false);

        // UI: the managers' canvas stays on; the HUD comes on when the bus spawns.
        var canvas = Obj("Canvas");
        var ui = canvas.AddComponent<UIManager>();
        var hud = Obj("HUD", canvas.transform);
        bea.uiCanvas = hud;
        var controls = Obj("Controls", hud.transform);
        ui.hudGroup = controls.AddComponent<CanvasGroup>();
        ui.passengerLabel = Tmp("PassengerLabel", controls.transform);
        ui.passengerLabel2 = Tmp("PassengerLabel2", controls.transform);
        // Both passenger labels start at "0", and the gear text starts at "D".
        ui.passengerLabel.text = ui.passengerLabel2.text = "0";
        bea.totalChairLabel = Tmp("TotalChairLabel", controls.transform);
        bea.totalChairLabel2 = Tmp("TotalChairLabel2", controls.transform);
        bea.fuelImg = Add<Image>("FuelBar", controls.transform);
        bea.fuelImg2 = Add<Image>("FuelBar2", controls.transform);
        // The cast to RectTransform works because Obj was asked to add a RectTransform to the gear
        // icon.
        ui.gear = Obj("GearIcon", controls.transform, typeof(RectTransform), typeof(Image)).transform as RectTransform;
        ui.gearText = Add<Text>("GearText", controls.transform);
        ui.gearText.text = "D";

        var door = Hud("DoorButton", controls.transform, ui.ToggleBusDoor);
        bea.doorButton = door.gameObject;
        ui.doorBtnImg = door.GetComponent<Image>();
        ui.doorOpen = Sprites("DoorOpen", 1)[0];
        ui.doorClose = Sprites("DoorClose", 1)[0];
        // The door button starts on the open sprite and stays hidden until something activates
        // bea.doorButton.
        ui.doorBtnImg.sprite = ui.doorOpen;
        door.gameObject.SetActive(false);
        Hud("WiperButton", controls.transform, ui.ToggleWiper, Sprites("Wiper", 2));
        var light = Hud("LightButton", controls.transform, bea.ToggleLight, Sprites("Light", 3));
        Hud("SeinKiriButton", controls.transform, bea.ToggleSeinKiri);
        Hud("SeinKananButton", controls.transform, bea.ToggleSeinKanan);
        Hud("HazardButton", controls.transform, bea.ToggleEmergency, Sprites("Hazard", 2));
        var strobeBtn = Hud("StrobeButton", controls.transform, bea.ToggleStrobo, Sprites("Strobe", 2));
        bea.stroboToggle = strobeBtn.GetComponent<UIToggleSprite>();
        // The strobe button's sprite toggle is stored on bea, with canToggle set to false.
        bea.stroboToggle.canToggle = false;
        Hud("AirBrakeButton", controls.transform, bea.SetAirBrake);
        Hud("SpawnerButton", controls.transform, bea.ToggleSpawner);
        bea.spawnerLabel = Add<Text>("SpawnerLabel", controls.transform);
        // The spawner label starts as two lines, "AI" above "True".
        bea.spawnerLabel.text = "AI\nTrue";
        Hud("KlaksonButton", controls.transform, bea.KlaksonOn);
        Hud("Telolet1Button", controls.transform, bea.Telolet1On);
        Hud("Telolet2Button", controls.transform, bea.Telolet2On);
        var power = Hud("PowerButton", controls.transform, car.KillOrStartEngine);
        // A second persistent listener follows the engine toggle, so one click calls
        // car.KillOrStartEngine and then ui.TogglePowerButton; the icon starts on powerOff, and
        // SPBUManager is handed this same button below.
        UnityEventTools.AddPersistentListener(power.onClick, ui.TogglePowerButton);
        ui.powerBtnImg = power.GetComponent<Image>();
        ui.powerOff = Sprites("PowerOff", 1)[0];
        ui.powerOn = Sprites("PowerOn", 1)[0];
        ui.powerBtnImg.sprite = ui.powerOff;
        // Each click asks for the camera after the current cameraSwitchCount, which the captured
        // cam reads at click time.
        Hud("CameraButton", controls.transform, () => cam.ChangeCamera(cam.cameraSwitchCount + 1));
        Hud("TreeButton", controls.transform, ui.ToggleTree);
        // The HUD and dashboard toggles sit on HUD itself, outside Controls and the CanvasGroup on
        // it.
        Hud("HUDButton", hud.transform, ui.ToggleHUDVisibility);
        Hud("DashboardButton", hud.transform, ui.ToggleDashboardUI);
        ui.dashboardAnim = Add<Animator>("DashboardUI", hud.transform);
        ui.dashboardGO = Obj("Dashboard", hud.transform);
        ui.supirIndicatorGO = Obj("SupirIndicator", hud.transform);
        ui.supirIndicatorGO.SetActive(false);
        var touch = Obj("TouchArea", hud.transform);
        touch.AddComponent<Image>();

        // Tutorials: the brake pedal and the gear lever are lifted above the overlay while one runs.
        var tutorial = Add<TutorialManager>("TutorialManager", canvas.transform);
        // The overlay is under Controls, and the brake button gets no click listener because Hud
        // is given no handler.
        tutorial.tutGO = Obj("TutorialOverlay", controls.transform).transform;
        tutorial.brakeBtn = Hud("BrakeButton", controls.transform);
        tutorial.gearScroll = Add<Scrollbar>("GearScroll", Obj("GearPanel", controls.transform).transform);
        // Five tutorial panels are made under the overlay, each shown by its show event; TutBensin
        // and TutSPBU pass no finish event, so Tutorial gives them an OK button instead.
        Tutorial(tutorial.tutGO, "TutLampu", tutorial.OnTrafficLamp, tutorial.OnTrafficLampFinish);
        Tutorial(tutorial.tutGO, "TutHalte", tutorial.OnHalte, tutorial.OnHalteFinish);
        Tutorial(tutorial.tutGO, "TutBensin", tutorial.OnBensin, null);
        Tutorial(tutorial.tutGO, "TutSPBU", tutorial.OnSPBU, null);
        Tutorial(tutorial.tutGO, "TutMundur", tutorial.OnDeadEnd, tutorial.OnDeadEndFinish);

        var popups = Obj("Popups", canvas.transform);
        var ads = Add<UnityAdsManager>("UnityAdsManager", canvas.transform);
        var result = ui.resultGO = Obj("ResultPanel", popups.transform);
        ui.passengerResult = Tmp("PassengerResult", result.transform);
        ui.passengerBonusResult = Tmp("PassengerBonusResult", result.transform);
        ui.teloletResult = Tmp("TeloletResult", result.transform);
        ui.teloletBonusResult = Tmp("TeloletBonusResult", result.transform);
        ui.distanceResult = Tmp("DistanceResult", result.transform);
        ui.distanceBonusResult = Tmp("DistanceBonusResult", result.transform);
        ui.subTotalLabel = Tmp("SubTotalLabel", result.transform);
        ui.dendaResult = Tmp("DendaResult", result.transform);
        ui.totalLabel = Tmp("TotalLabel", result.transform);
        // The result panel's video button calls the ads manager's rewarded ad, and its close
        // button also has the click sound from Pay.
        ui.resultIklan = Hud("ResultVideoButton", result.transform, ads.ShowRewardedAd);
        Pay("ResultCloseButton", result.transform, ui.CloseResult);

        ui.tilangGO = Obj("TilangPanel", popups.transform);
        ui.tilangLabel = Tmp("TilangLabel", ui.tilangGO.transform);
        // Tilang, empty fuel and toll share one shape: a label, a pay button with sound and a
        // video button calling ShowRewardedAd; ui keeps the tilang and toll video buttons, but not
        // the empty-fuel one.
        Pay("TilangPayButton", ui.tilangGO.transform, ui.BayarTilang);
        ui.tilangAds = Hud("TilangVideoButton", ui.tilangGO.transform, ads.ShowRewardedAd).gameObject;

        ui.emptyFuelGo = Obj("EmptyFuelPanel", popups.transform);
        ui.emptyFuelPriceLabel = Tmp("EmptyFuelPriceLabel", ui.emptyFuelGo.transform);
        Pay("EmptyFuelPayButton", ui.emptyFuelGo.transform, ui.BuyEmptyFuel);
        Hud("EmptyFuelVideoButton", ui.emptyFuelGo.transform, ads.ShowRewardedAd);

        ui.tollPaymentGo = Obj("TollPanel", popups.transform);
        ui.tollLabel = Tmp("TollLabel", ui.tollPaymentGo.transform);
        Pay("TollPayButton", ui.tollPaymentGo.transform, ui.BayarToll);
        ui.tollAds = Hud("TollVideoButton", ui.tollPaymentGo.transform, ads.ShowRewardedAd).gameObject;

        ui.aiRemovalAd = Hud("AIRemovalButton", popups.transform, ads.ShowRewardedAd).gameObject;
        // The AI removal text is a child of its own button.
        ui.aiRemovalText = Tmp("AIRemovalText", ui.aiRemovalAd.transform);

        var spbu = Add<SPBUManager>("SPBUManager", canvas.transform);
        // The SPBU manager's engineButton is the power button built above.
        spbu.engineButton = power;
        spbu.warningGO = Obj("SPBUWarning", popups.transform);
        spbu.amountGO = Obj("SPBUAmount", popups.transform);
        spbu.amountLabel = Tmp("SPBUAmountLabel", spbu.amountGO.transform);
        spbu.priceLabel = Tmp("SPBUPriceLabel", spbu.amountGO.transform);
        Pay("SPBUFillButton", spbu.amountGO.transform, spbu.FillUp);

        // The back key presses the pause button, or what a popup registers until it is answered.
        var back = canvas.AddComponent<VeltaRo.AndroidBackButtonHandler>();
        var rate = Add<RateManager>("RateManager", canvas.transform);
        rate.androidLink = "market://details?id=com.example.bussim";
        rate.ratePopup = Obj("RatePopup", popups.transform);
        Hud("RateAgreeButton", rate.ratePopup.transform, rate.Agree);
        rate.noButton = Hud("RateNeverButton", rate.ratePopup.transform, rate.Never);
        Hud("RateLaterButton", rate.ratePopup.transform, rate.Later);
        // This runs while the rate popup is still active, before it is hidden below, so
        // GetComponentsInChildren, which skips inactive objects by default, finds all three
        // answers; each then also calls back.ResetButton after its own handler.
        foreach (var answer in rate.ratePopup.GetComponentsInChildren<Button>()) UnityEventTools.AddPersistentListener(answer.onClick, back.ResetButton);

        // Options: opened by pause and on lost focus.
        var option = ui.optionGO = Obj("OptionPanel", popups.transform);
        var share = Add<ShareImage>("ShareImage", canvas.transform);
        // resume is declared null first because the pause lambda reads it only when clicked, by
        // which time the next line has assigned the resume button.
        Button resume = null;
        // Pause pauses, shows the options and registers resume with the back handler; resume
        // undoes all three in the same order.
        back.defaultButton = Hud("PauseButton", hud.transform, () => { ui.TogglePause(true); option.SetActive(true); back.RegisterActionButton(resume); });
        resume = Hud("ResumeButton", option.transform, () => { ui.TogglePause(false); option.SetActive(false); back.ResetButton(); });
        Hud("ShareButton", option.transform, share.shareImage);
        // Home unpauses first, then calls ChangeScebe(1).
        Hud("HomeButton", option.transform, () => { ui.TogglePause(false); ui.ChangeScebe(1); });
        var quality = Obj("QualityToggles", option.transform).AddComponent<ToggleGroup>();
        ui.highGraphicToggle = new[] { Choice("QualityLow", quality, ui.SetLowQuality), Choice("QualityMedium", quality, ui.SetMediumQuality), Choice("QualityHigh", quality, ui.SetHighQuality) };
        var steer = Obj("SteerToggles", option.transform).AddComponent<ToggleGroup>();
        // Each lambda's i is its own Select parameter, so toggle 0 (buttons), 1 (wheel) or 2
        // (tilt) calls SelectSteerMethod with its own index, and only when turned on, not when the
        // group turns the old one off.
        ui.steerToggle = Enumerable.Range(0, 3).Select(i => Choice(new[] { "SteerButtons", "SteerWheel", "SteerTilt" }[i], steer, b => { if (b) ui.SelectSteerMethod(i); })).ToArray();
        var language = Obj("LanguageToggles", option.transform).AddComponent<ToggleGroup>();
        var localization = language.gameObject.AddComponent<LocalizationManager>();
        ui.languageToggle = new[] { Choice("LangEnglish", language, localization.SetEnglish), Choice("LangBahasa", language, localization.SetBahasa) };
        // The mute and mirror toggles take no group.
        ui.muteSoundToggle = Choice("MuteToggle", null, ui.SetMute);
        ui.spionToggle = Choice("MirrorToggle", null, ui.SetSpion);
        // Choice makes each toggle with no parent, so this moves each one under its group's
        // object, or under the option panel when it has no group, with false keeping local values
        // rather than world ones.
        foreach (var t in ui.highGraphicToggle.Concat(ui.steerToggle).Concat(ui.languageToggle).Concat(new[] { ui.muteSoundToggle, ui.spionToggle }))
            t.transform.SetParent(t.group ? t.group.transform : option.transform, false);
        // Every popup is hidden only after all are built and after the rate buttons were collected
        // above.
        foreach (var panel in new[] { result, ui.tilangGO, ui.emptyFuelGo, ui.tollPaymentGo, ui.aiRemovalAd, spbu.warningGO, spbu.amountGO, rate.ratePopup, option })
            panel.SetActive(false);
        var misc = Add<MiscManager>("MiscManager", canvas.transform);
        misc.fpsLabel = Add<Text>("FPSLabel", hud.transform);
        misc.isFPS = true;
        // The HUD starts inactive, like the cameras, with every control already built beneath it.
        hud.SetActive(false);

        // The road's managers.
        var managers = Obj("Managers");
        Add<GameManager>("GameManager", managers.transform);
        var ai = Add<AIManager>("AIManager", managers.transform);
        ai.maxAI = 15;
        // Four traffic prefabs: i = 1 gives Bus1, and the others are Car0, Car2 and Car3.
        ai.ais = Enumerable.Range(0, 4).Select(i => CarPrefab(i == 1 ? "Bus" + i : "Car" + i)).ToList();
        ai.passengers = Enumerable.Range(0, 2).Select(i => PassengerPrefab("Passenger" + i, shader)).ToList();
        // Npc gives the police prefab two clips, and its PoliceBehaviour's anim is the
        // NPCAnimation that Npc put on the same object.
        ai.polisiTilang = Prefab("Polisi", go => Npc(go, 2).gameObject.AddComponent<PoliceBehaviour>().anim = go.GetComponent<NPCAnimation>()).GetComponent<PoliceBehaviour>();
        Add<MapManager>("MapManager", managers.transform).startMap = "BDG";

        var weather = Add<WeatherManager>("WeatherManager", managers.transform);
        RenderSettings.ambientLight = new Color(.6f, .6f, .6f);
        weather.gameObject.AddComponent<Animator>();
        // The skybox and weather.sky are one shared material, not two copies.
        RenderSettings.skybox = weather.sky = new Material(shader) { name = "Sky" };
        weather.spriteMat = new Material(shader) { name = "SkySprite" };
        weather.sceneLighting = Add<Light>("SceneLight", managers.transform);
        weather.rainWindow = Obj("RainWindow", hud.transform);
        weather.rainWindow.SetActive(false);
        weather.rainPrefab = Prefab("Rain", go => go.AddComponent<RainParticleController>()).GetComponent<RainParticleController>();
        var sun = Add<DayNightCycleManager>("Sun", managers.transform);
        // The day speed has only an x part, and the sun starts tilted 50 degrees about x.
        sun.daySpeed = new Vector3(.01f, 0, 0);
        sun.minIntensity = .1f; sun.maxIntensity = 1; sun.minPoint = .2f; sun.minAmbient = .1f; sun.maxAmbient = 1;
        sun.gameObject.AddComponent<Light>();
        sun.transform.rotation = Quaternion.Euler(50, 0, 0);

        Blank.Fill(bus, camGo, canvas, managers);
    }

    static void Tutorial(Transform overlay, string name, UnityEvent show, UnityEvent finish)
    {
        // Each panel starts hidden; its show event activates it, and it is deactivated either by
        // its finish event or, when there is none, by an OK button made inside it.
        var panel = Obj(name, overlay);
        UnityEventTools.AddPersistentListener(show, () => panel.SetActive(true));
        if (finish != null) UnityEventTools.AddPersistentListener(finish, () => panel.SetActive(false));
        else Hud(name + "OK", panel.transform, () => panel.SetActive(false));
        panel.SetActive(false);
    }

    static Toggle Choice(string name, ToggleGroup group, UnityAction<bool> onChange)
    {
        // The toggle is made with no parent; Essential reparents it afterwards, and its value
        // change is a persistent listener.
        var t = Tgl(name, null);
        t.group = group;
        UnityEventTools.AddPersistentListener(t.onValueChanged, onChange);
        return t;
    }

    static AIWheelDrive CarPrefab(string name) => Prefab(name, go =>
    {
        // Each car gets a 2 x 1.5 x 4.5 box, and only names starting "Bus" get the Bus tag.
        go.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4.5f);
        if (name.StartsWith("Bus")) go.tag = "Bus";
        var ai = go.AddComponent<AIWheelDrive>();
        // The obstacle mask includes Player, so these cars' rays can hit the bus.
        ai.obstacleLayer = LayerMask.GetMask("Default", "Player");
        ai.shortRayLength = 3; ai.mediumRayLength = 6; ai.longRayLength = 10;
        // canAvoid is true only for names starting "Car" other than Car0, so of the four prefabs
        // only Car2 and Car3 avoid.
        ai.turnSpeed = 5; ai.maxSpeed = 40; ai.maxTorque = 1500; ai.canAvoid = name.StartsWith("Car") && name != "Car0";
        ai.sensor = Obj("Sensor", go.transform).transform;
        ai.sensor.localPosition = new Vector3(0, .6f, 2.4f);
        var wheels = new[] { "FL", "FR", "RL", "RR" }.Select((w, i) =>
        {
            var wc = Add<WheelCollider>("Wheel" + w, go.transform);
            wc.radius = .4f;
            // Even i goes left at -.9 and odd i right at .9, the first two front at z 1.5: FL
            // (-.9, .4, 1.5), FR (.9, .4, 1.5), RL (-.9, .4, -1.5), RR (.9, .4, -1.5).
            wc.transform.localPosition = new Vector3(i % 2 == 0 ? -.9f : .9f, .4f, i < 2 ? 1.5f : -1.5f);
            return wc.transform;
        }).ToArray();
        // Take(2) and Skip(2) depend on the FL, FR, RL, RR order of the names above.
        ai.frontWheels = wheels.Take(2).ToArray();
        ai.rearWheels = wheels.Skip(2).ToArray();
    }).GetComponent<AIWheelDrive>();

    static PassengerBehaviour PassengerPrefab(string name, Shader shader) => Prefab(name, go =>
    {
        go.layer = 9; // the passengers' own layer: their rays see one another, not the stops' zones
        Npc(go, 5);
        go.AddComponent<BoxCollider>().size = new Vector3(.5f, 1.7f, .5f);
        var p = go.AddComponent<PassengerBehaviour>();
        p.walkSpeed = 1.5f; p.stairSpeed = 1;
        p.tightRayLength = .6f;
        // 1 << 9 is 512, the bit for layer 9 set above, so the layer and this mask must change
        // together.
        p.npcMask = 1 << 9;
        p.mat = new[] { new Material(shader) { name = "Shirt0" }, new Material(shader) { name = "Shirt1" } };
        p.rayPos = Obj("RayPos", go.transform).transform;
        p.rayPos.localPosition = new Vector3(0, 1, .3f);
    }).GetComponent<PassengerBehaviour>();
}
