// The road's own jobs on the bus and its HUD (13, 21, 26, 30, 32, 33, 12's road effects) and the
// rules they rest on: the fuel and distance figures and the seat limit.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BusTests : Play
{
    /// From the loading scene to the road, with the bus moved off the map to an empty stretch.
    static BusElementAssistant Road(bool offMap = true)
    {
        // Rain is switched off before loading so each test starts dry. Load then runs the loading
        // scene for 3 seconds, enough for the map and bus to be up, as the first test checks. With
        // offMap false the bus stays where the map puts it, which the lamp and tree tests need
        // because they look up the map's own objects.
        WeatherManager.IsRaining = false;
        Load("Loading", 3);
        if (offMap) BusElementAssistant.SpawnBus(new Vector3(3000, 0, 3000), Quaternion.identity);
        return BusElementAssistant._Instance;
    }

    static GameObject Find(string name) => Program.Find(name);
    static bool Active(string name) => Find(name).activeInHierarchy;
    /// <summary>
    /// Reads a TextMeshPro label, unlike ProgressLabel below, which is a UI Text.
    /// </summary>
    static string Label(string name) => Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void LoadingLoadsEssentialBesideItThenTheMapUnloadsIt()
    {
        SceneManager.LoadScene("Loading");
        Engine.Advance(0.1f);
        // A tenth of a second in, the progress label already reads 90.00; three more seconds take
        // the game onto the map.
        Assert.Equal("90.00", Find("ProgressLabel").GetComponent<Text>().text);
        Engine.Advance(3);

        // Loading is gone while Essential and the map scene BDG stay loaded side by side.
        Assert.False(SceneManager.GetSceneByName("Loading").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Essential").isLoaded);
        Assert.True(SceneManager.GetSceneByName("BDG").isLoaded);
        Assert.True(BusElementAssistant.IsSpawned);
        Assert.True(Active("HUD"));
        // Camera.main must resolve to the MainCamera object's camera, found by its tag.
        Assert.Same(Camera.main, Find("MainCamera").GetComponent<Camera>());
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnEmptyTankHoldsTheBusUntilPaidOrAVideoRefuels15Percent(bool video)
    {
        var bus = Road();
        BusElementAssistant.Fuel = 0.1f;
        // With 0.1 of fuel at 7 a unit of distance the tank holds about 0.014 of distance, so six
        // seconds of throttle run it dry after the bus has moved more than 0.01.
        Do("gas 6");
        Assert.True(BusElementAssistant.Distance > 0.01f);
        Assert.True(BusElementAssistant.Fuel <= 0);
        Assert.True(Active("EmptyFuelPanel"));
        Assert.Equal("234", Label("EmptyFuelPriceLabel")); // 15% of 65 l at 20 a litre, plus 20%
        // The bus stays out of the driver's hands while the panel is open.
        Assert.False(BusElementAssistant.Vehicle.canControl);

        Do("tap EmptyFuelPayButton"); // no money yet
        Assert.True(Active("EmptyFuelPanel"));
        Assert.True(BusElementAssistant.Fuel <= 0);

        MoneyManager.GetMoney(1000);
        Do(video ? "tap EmptyFuelVideoButton" : "tap EmptyFuelPayButton");
        Assert.False(Active("EmptyFuelPanel"));
        // The refill is 15% of the 65 l tank, 0.15 × 65 = 9.75, added to an empty tank whichever
        // way it is paid.
        Assert.Equal(9.75f, BusElementAssistant.Fuel, 2);
        // Paying costs the 234 shown (9.75 × 20 = 195, plus 20% = 234), so 1000 − 234 = 766; the
        // video leaves the money at 1000.
        Assert.Equal(video ? 1000 : 766, MoneyManager.Money);
        Assert.True(BusElementAssistant.Vehicle.canControl);
        float distance = BusElementAssistant.Distance;
        Do("gas 2");
        Assert.True(BusElementAssistant.Distance > distance);
        float fuel = BusElementAssistant.Fuel;
        Do("quit"); // the bus's OnDisable saves the session
        // The saved lastfuel must equal the fuel read just before quitting, so nothing is burned
        // between the two.
        Assert.Equal(fuel, ES2.Load<float>("lastfuel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheFineShowsItsAmountAndPayingOrAVideoGivesControlBack()
    {
        Road();
        // Control is taken away by hand so the test can see the fine give it back.
        BusElementAssistant.Vehicle.canControl = false;
        GameManager.StartTilang();
        Assert.True(Active("TilangPanel"));
        Assert.Equal("1,000", Label("TilangLabel"));
        Assert.True(Active("TilangVideoButton"));

        Do("tap TilangPayButton"); // too little money
        Assert.True(Active("TilangPanel"));
        MoneyManager.GetMoney(1500);
        // The fine is 1,000, so 1,500 leaves 500; the video path below must leave those 500
        // untouched.
        Do("tap TilangPayButton");
        Assert.False(Active("TilangPanel"));
        Assert.Equal(500, MoneyManager.Money);
        Assert.True(BusElementAssistant.Vehicle.canControl);

        BusElementAssistant.Vehicle.canControl = false;
        GameManager.StartTilang();
        Do("tap TilangVideoButton");
        Assert.False(Active("TilangPanel"));
        Assert.Equal(500, MoneyManager.Money);
        Assert.True(BusElementAssistant.Vehicle.canControl);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NightAndRainLightTheStreetLamps()
    {
        Road(false);
        var weather = Object.FindObjectOfType<WeatherManager>();
        var lamp = Object.FindObjectsOfType<StreetLamp>().First().lamp;
        // A short transition and night make the whole cycle fit in seconds; ChangeTime is
        // rescheduled for one second in instead of waiting for its own day timer.
        weather.transitionDuration = 2;
        weather.nightDuration = 3;
        weather.CancelInvoke("ChangeTime");
        weather.Invoke("ChangeTime", 1); // as dayDuration would, sooner
        Assert.False(lamp.activeSelf);
        // By four seconds, with ChangeTime at one second and a two-second transition, the sky is
        // expected to be at night with the lamp lit.
        Engine.Advance(4);
        Assert.Equal(eDAY_STATE.NIGHT, SkyManager.TimeState);
        Assert.True(lamp.activeSelf);
        Engine.Advance(2.5f);
        Assert.True(lamp.activeSelf);   // dawn has begun, still short of 70%
        Engine.Advance(3.5f);
        Assert.Equal(eDAY_STATE.DAY, SkyManager.TimeState);
        Assert.False(lamp.activeSelf);

        // Equal minimum and maximum fix the rain's length at 2, so the first 20-second advance is
        // expected inside the rain and the second after it.
        weather.rainDurationMin = weather.rainDurationMax = 2;
        weather.ToggleWeather();
        Engine.Advance(20);
        Assert.True(WeatherManager.IsRaining);
        Assert.True(Active("RainWindow"));
        // Rain lights the lamps although the sky was just checked to be DAY.
        Assert.True(lamp.activeSelf);
        Assert.Contains("[audio] play Rain", Engine.Logs);
        Engine.Advance(20);
        Assert.False(WeatherManager.IsRaining);
        Assert.False(Active("RainWindow"));
        Assert.False(lamp.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("QualityLow", 0, 10, false)]
    [InlineData("QualityMedium", 1, 15, true)]
    [InlineData("QualityHigh", 2, 20, true)]
    public void QualityCapsTheTrafficAndLetsRainComeAboveLow(string toggle, int quality, int cap, bool rain)
    {
        Road();
        Do("tap PauseButton");
        // The opposite quality is switched on first so the chosen toggle starts off; Toggle.Set
        // returns at once when the value does not change, so its change would otherwise be
        // skipped.
        Do("toggle " + (quality == 0 ? "QualityHigh" : "QualityLow") + " on");
        Do("toggle " + toggle + " on");
        Do("toggle MirrorToggle on");
        Do("toggle MuteToggle on");
        Do("toggle SteerWheel on");
        Do("tap ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        // The traffic caps are 10, 15 and 20 for quality 0, 1 and 2.
        Assert.Equal(cap, AIManager._Instance.maxAI);
        Assert.Equal(quality, EasySaveManager.Quality);
        Assert.True(EasySaveManager.Spion && EasySaveManager.Mute && AudioController.Muted);
        Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering);
        Object.FindObjectOfType<WeatherManager>().ToggleWeather();
        Engine.Advance(20);
        // Only medium and high quality let ToggleWeather bring rain within 20 seconds.
        Assert.Equal(rain, WeatherManager.IsRaining);
        Do("tap CameraButton"); // the cabin view shows the side mirror
        Assert.True(Active("SideMirror"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachBusControlDoesWhatItsButtonSays()
    {
        // Strobe style 0 is saved and marked unlocked before loading, so the strobe button has a
        // strobe to switch on.
        ES2.Save(0, EasySaveManager.STROBO);
        ES2.Save(true, EasySaveManager.UNLOCKED_STROBO + 0);
        var bus = Road();
        var ui = UIManager.Instance;
        // One tap gives the FPS cabin view, which hides Dashboard and shows SupirIndicator.
        Do("tap CameraButton");
        Assert.Equal(RCC_Camera.CameraMode.FPS, RCC_Camera.MODE);
        Assert.False(Active("Dashboard"));
        Assert.True(Active("SupirIndicator"));
        Do("tap WiperButton");
        Assert.True(bus.wiperAnim.GetBool("BoolOn"));
        Do("wait 1.2"); // the wiper clip's events
        Assert.Contains("[audio] play Wiper_Up", Engine.Logs);
        Assert.Contains("[audio] play Wiper_Down", Engine.Logs);

        // Three taps cycle the headlights: on with a far clip of 50, then 75, then off.
        Do("tap LightButton");
        Assert.True(Active("Lights") && bus.lightLeft.farClipPlane == 50);
        Do("tap LightButton");
        Assert.Equal(75, bus.lightLeft.farClipPlane);
        Do("tap LightButton");
        Assert.False(Active("Lights"));

        Do("tap SeinKiriButton");
        Assert.True(Active("SeinKiri") && !Active("SeinKanan"));
        Do("tap HazardButton");
        // Hazard lights both indicators; a later right-indicator tap leaves only SeinKanan on.
        Assert.True(Active("SeinKiri") && Active("SeinKanan"));
        Do("wait 0.8");
        Assert.Contains("[audio] play Winker_1", Engine.Logs);
        Assert.Contains("[audio] play Winker_2", Engine.Logs);
        Do("tap SeinKananButton");
        Assert.True(!Active("SeinKiri") && Active("SeinKanan"));

        Do("tap StrobeButton");
        Assert.True(Active("Strobo") && Active("StrobeParticles"));
        Do("wait 0.2");
        // The strobe particles only flash: 0.2 seconds later they are inactive again.
        Assert.False(Active("StrobeParticles"));
        Do("tap AirBrakeButton");
        Assert.Contains("[audio] play Bus_Brake", Engine.Logs);
        Do("tap SpawnerButton");
        // One tap sets the spawner label to AI and False and swaps the add icon for the remove
        // one.
        Assert.Equal("AI\nFalse", bus.spawnerLabel.text);
        Assert.True(Active("SpawnerRemove") && !Active("SpawnerAdd"));

        Do("tap HUDButton");
        Assert.Equal(0.5f, ui.hudGroup.alpha);
        Do("tap DashboardButton");
        Assert.Equal(-1, ui.dashboardAnim.GetFloat("FloatMultiplier"));

        Do("brake 1.5"); // held at a standstill: reverse
        Assert.Equal("R", ui.gearText.text);
        Do("gas 1");
        Assert.Equal("D", ui.gearText.text);

        Do("tap PowerButton");
        Do("wait 2");
        // After the power tap and two seconds the engine is off and the power button shows the
        // powerOn sprite.
        Assert.False(bus.GetComponent<RCC_CarControllerV3>().engineRunning);
        Assert.Same(ui.powerOn, ui.powerBtnImg.sprite);

        Do("focus off");
        // Losing focus pauses into the option panel with time slowed; regaining focus and Resume
        // bring play back before the camera checks.
        Assert.True(Active("OptionPanel"));
        Assert.True(Time.timeScale < 1);
        Do("focus on");
        Do("tap ResumeButton");
        // Four more taps from FPS reach the TOP view, where Dashboard and LightFlare1 show again.
        for (int i = 0; i < 4; i++) Do("tap CameraButton");
        Assert.Equal(RCC_Camera.CameraMode.TOP, RCC_Camera.MODE);
        Assert.True(Active("Dashboard") && Active("LightFlare1"));
        int logged = Engine.Logs.Count;
        Do("wait 1.2"); // the wiper still runs, silent outside the cabin
        // Only logs after the mark are checked, so the wiper sounds from the cabin earlier do not
        // count.
        Assert.DoesNotContain(Engine.Logs.Skip(logged), l => l.StartsWith("[audio] play Wiper"));
        Assert.True(Active("MinimapCamera"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTreeButtonTogglesTheMapsTrees()
    {
        Road(false);
        var trees = Object.FindObjectsOfType<TreeContainer>().First().container;
        // Each tap flips the first TreeContainer's container, so two taps restore it.
        Do("tap TreeButton");
        Assert.False(trees.activeSelf);
        Do("tap TreeButton");
        Assert.True(trees.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachTutorialRunsOnceAndItsBrakeStepFinishesIt()
    {
        Road();
        var tutorial = Object.FindObjectOfType<TutorialManager>();
        var brake = Find("BrakeButton").transform;
        // The halte tutorial moves BrakeButton under tutGO; the brake tap closes it and returns
        // the button to tutGO's parent, and a second call shows nothing because each tutorial runs
        // once.
        tutorial.HalteTutorial();
        Assert.True(Active("TutHalte"));
        Assert.Same(tutorial.tutGO, brake.parent);
        Do("tap BrakeButton");
        Assert.False(Active("TutHalte"));
        Assert.Same(tutorial.tutGO.parent, brake.parent);
        tutorial.HalteTutorial();
        Assert.False(Active("TutHalte"));

        // The map's triggers: before and at the fuel station, and the road's end, each shown once.
        void At(float z) { BusElementAssistant.SpawnBus(new Vector3(0, 0, z), Quaternion.identity); Engine.Advance(1); }
        // The trigger positions along z, each with the action that closes its panel.
        foreach (var (z, panel, done) in new[] { (135, "TutBensin", "tap TutBensinOK"), (160, "TutSPBU", "tap TutSPBUOK"), (580, "TutMundur", "tap BrakeButton") })
        {
            At(z);
            Assert.True(Active(panel));
            // At the road's end the gear scroll is lifted under tutGO; it must be back under
            // tutGO's parent once the brake step finishes.
            if (z == 580) Assert.Same(tutorial.tutGO, tutorial.gearScroll.transform.parent.parent);
            Do(done);
            Assert.False(Active(panel));
            // Backing 20 units off and returning re-enters the trigger, which must not show the
            // panel a second time.
            At(z - 20);
            At(z);
            Assert.False(Active(panel));
        }
        Assert.Same(tutorial.tutGO.parent, tutorial.gearScroll.transform.parent.parent);
        Assert.Empty(Engine.Errors);
    }

    // Rules: fuel burns 7 a unit of distance; distance is speed integrated over hours; the bonuses.
    [Theory]
    [InlineData(false, 225)]
    [InlineData(true, 350)]
    public void FuelAndDistanceFigures(bool sdd, int fee)
    {
        // SDD sets the fee per seated passenger: 225 without it, 350 with it.
        ES2.Save(sdd, EasySaveManager.SDD);
        var bus = Road();
        // With bonusDistance 10, DistanceBonus is ten times TotalDistance, truncated: a distance
        // of 0.01 gives 0.16 total and a bonus of (int)1.6 = 1.
        bus.bonusDistance = 10;
        float fuel = BusElementAssistant.Fuel;
        Do("gas 5");
        float distance = BusElementAssistant.Distance;
        Assert.True(distance > 0.005f);
        // Fuel used is 7 times the distance covered, checked to three decimals.
        Assert.Equal(7 * distance, fuel - BusElementAssistant.Fuel, 3);
        Assert.Equal(16 * distance, BusElementAssistant.TotalDistance, 4);
        Assert.Equal((int)(16 * distance * 10), BusElementAssistant.DistanceBonus);
        // 15% of capacity is 9.75, the same 65-litre tank as the empty-tank refill.
        Assert.Equal(9.75f, BusElementAssistant.GetCapacityByPercentage(.15f), 3);

        // Two seats taken pay two fees, and three telolet points give 100 each, 300.
        BusElementAssistant.Chair();
        BusElementAssistant.Chair();
        BusElementAssistant.IncreaseTeloletScore(3);
        Assert.Equal(2 * fee, BusElementAssistant.PassengerBonus);
        Assert.Equal(300, BusElementAssistant.TeloletBonus);
        Assert.Equal("2", Label("PassengerLabel"));
    }

    [Theory]
    [InlineData(false, false, 8)]
    [InlineData(true, false, 11)]
    [InlineData(false, true, 0)]
    public void SeatsAreHandedOutWhileMoreThanTheLimitRemain(bool sdd, bool upgraded, int limit)
    {
        // Of the 30 seats, 8 are held back without SDD, 11 with it, and none once SHD_UPGRADED;
        // the label shows the rest in two digits, e.g. 22.
        ES2.Save(sdd, EasySaveManager.SDD);
        ES2.Save(upgraded, EasySaveManager.SHD_UPGRADED);
        Road();
        var chairs = Object.FindObjectOfType<IntereriorChair>();
        Assert.Equal(limit, chairs.Limit);
        Assert.Equal((30 - limit).ToString("D2"), Label("TotalChairLabel"));
        int seated = 0;
        // Chair hands out a seat while ChairAvailable holds and gives null after the last one.
        while (BusElementAssistant.ChairAvailable) { Assert.NotNull(BusElementAssistant.Chair()); seated++; }
        Assert.Equal(30 - limit, seated);
        Assert.Null(BusElementAssistant.Chair());
        // A passenger sent up the stairs after the seats ran out must stop walking and stand at
        // Stair(2), the top step.
        var late = AIManager.Passenger.Spawn(BusElementAssistant.Stair(0).transform.position, Quaternion.identity);
        late.transform.SetParent(BusElementAssistant.Vehicle.transform);   // on the steps when the last seat went
        late.GetOnBus();
        Engine.Advance(4);
        Assert.False(late.isWalk);      // stands at the top step
        Assert.InRange(Vector3.Distance(BusElementAssistant.Stair(2).transform.position, late.transform.position), 0, .1f);
        Assert.Empty(Engine.Errors);
        // The late passenger takes no seat: the free count stays at the limit and TotalPassenger
        // at 30 − limit.
        Assert.Equal(limit, chairs.availableChairs.Count);
        Assert.Equal(30 - limit, BusElementAssistant.TotalPassenger);
    }
}
