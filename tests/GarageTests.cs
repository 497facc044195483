// The garage and menu jobs (1-19), each run through the scenes as the start builds them, and the
// rules they rest on: money, the save's defaults and adding setters, the cloud round trip.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Threading;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using VeltaRo;
using Xunit;

/// <summary>
/// Each test drives the game with text commands through Do, then checks scene objects, the save
/// store, and the engine's logs and errors. The static cloud server is started once and shared by
/// every instance. Each instance points the scenes at it and clears the sign-in variable both when
/// it is built and when it is disposed, so a test is signed out unless it calls SignIn.
/// </summary>
public class GarageTests : Play, IDisposable
{
    /// <summary>
    /// A static readonly field is set up once for the type, so uploads from earlier tests stay on
    /// this server. SignIn's unique addresses keep the tests' saves apart.
    /// </summary>
    static readonly CloudServer Cloud = CloudServer.Start();

    public GarageTests()
    {
        // xUnit builds a new instance for each test, so this runs before every test.
        Scenes.CloudUrl = Cloud.BaseUrl;
        Environment.SetEnvironmentVariable(PlayGamesPlatform.EmailVariable, null);
    }

    /// <summary>
    /// xUnit calls this after each test. The plain Dispose() call cannot reach this explicit
    /// implementation, so it binds to the inherited Dispose rather than recursing.
    /// </summary>
    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable(PlayGamesPlatform.EmailVariable, null);
        Dispose();
    }

    /// <summary>
    /// Starts from the "Splash" scene instead of the garage itself, so the garage is built by the
    /// same start-up path the game uses. The popular-scenes test relies on "Splash" and "Home" both
    /// being loaded afterwards.
    /// </summary>
    static void Garage() => Load("Splash", 1.5f);

    /// A new run of the game on the same save.
    static void Restart()
    {
        // Errors from the first run are checked before Reset, so they are not lost when the engine
        // is reset.
        Assert.Empty(Engine.Errors);
        Engine.Reset();
        Garage();
    }

    /// <summary>
    /// A fresh GUID address on every call means each sign-in is a new player. Cloud.Saves is keyed
    /// by that address, so a test finds only its own upload.
    /// </summary>
    static void SignIn() => Environment.SetEnvironmentVariable(PlayGamesPlatform.EmailVariable, Guid.NewGuid().ToString("N") + "@example.com");
    static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    static bool Active(string name) => Program.Find(name).activeInHierarchy;
    static string Shown(string name) => Program.Show(Program.Find(name));
    /// <summary>
    /// Returns -99 for a missing key. This keeps "never saved" apart from -1, which the bumper and
    /// strobe choices use for None, and from real ids starting at 0.
    /// </summary>
    static int Saved(string key) => ES2.Exists(key) ? ES2.Load<int>(key) : -99;
    static LobbyBusManager Lobby => UnityEngine.Object.FindObjectOfType<LobbyBusManager>();
    /// <summary>
    /// Passing true includes inactive children, so locked or hidden entries still keep their list
    /// index.
    /// </summary>
    static AccesoryButton Item(string list, int i) => Program.Find(list).GetComponentsInChildren<AccesoryButton>(true)[i];

    /// Runs the loop until a web reply has come and done its work.
    static void Until(Func<bool> done)
    {
        // Gives a reply up to 300 steps, or 30 game seconds and about 3 real seconds. The real
        // sleep lets work outside the game loop finish. The final assert fails the test if the
        // condition never became true.
        for (int i = 0; i < 300 && !done(); i++) { Engine.Advance(0.1f); Thread.Sleep(10); }
        Assert.True(done());
    }

    /// Plays from the garage to the road: the loading scene, "Essential" and the map.
    static void Road()
    {
        // The loop ends only once "BDG" is loaded. The extra second lets that scene's start-up run
        // before the caller looks at it.
        Do("tap Play");
        Until(() => Loaded("BDG"));
        Engine.Advance(1f);
    }

    /// Runs a command that reloads the garage, until the new one is up.
    static void Reloaded(string command)
    {
        // The old garage is captured so the wait can tell a fresh one apart. ReferenceEquals
        // compares identity, while the != null check uses Unity's own test for destroyed objects.
        var old = Lobby;
        Do(command);
        Until(() => Lobby != null && !ReferenceEquals(Lobby, old));
        Engine.Advance(1f);
    }

    // Jobs 1-6: the buy rule every part shares.
    [Theory]
    [InlineData("LiveryList", 2, "Livery", "livery-2", "buslivery", 2, 15000)]
    [InlineData("VelgList", 1, "Velg", "velg-1", "velg", 1, 5000)]
    [InlineData("KlaksonList", 2, "Klakson", "klakson-2", "klakson", 2, 3000)]
    [InlineData("TeloletList", 3, "Telolet", "telolet-3", null, 0, 3000)]
    [InlineData("FBumperList", 2, "FBumper", "fBumper-1", "fBumper", 1, 7500)]
    [InlineData("RBumperList", 1, "RBumper", "rBumper-0", "rBumper", 0, 7500)]
    [InlineData("StroboList", 1, "Strobo", "strobo-0", "strobo", 0, 10000)]
    public void BuyingAPartNeedsItsPriceThenUnlocksSavesAndKeepsIt(string list, int index, string part, string unlock, string choice, int id, int price)
    {
        // Money starts one short of the price. For livery 2 at 15000, the first Buy sees 14999, so
        // nothing is saved, the lock and buy button stay, and the choice key is not set. Adding 1
        // makes the second Buy spend exactly 15000, leaving 0. The Telolet row has no choice key,
        // so both choice checks are skipped.
        Garage();
        MoneyManager.GetMoney(price - 1);
        Do($"tap {part}Tab");
        Do($"tap {list} {index}");
        Assert.True(Active(part + "Buy"));
        Do("tap Buy" + part);
        Assert.False(ES2.Exists(unlock));
        Assert.Equal(price - 1, MoneyManager.Money);
        Assert.True(Active(part + "Buy"));
        Assert.True(Item(list, index).lockGO.activeSelf);
        // On a failed buy the saved choice must still differ from the part's id.
        if (choice != null) Assert.NotEqual(id, Saved(choice));

        MoneyManager.GetMoney(1);
        Do("tap Buy" + part);
        Assert.Equal(0, MoneyManager.Money);
        Assert.True(ES2.Load<bool>(unlock));
        Assert.False(Active(part + "Buy"));
        if (choice != null) Assert.Equal(id, Saved(choice));

        // After the restart only the saved unlock can clear the lock, since the preview state is
        // gone.
        Restart();
        Assert.False(Item(list, index).lockGO.activeSelf);
        Assert.Equal(0, MoneyManager.Money);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 1
    public void ALockedLiveryIsPreviewedAndDroppedOnClose()
    {
        Garage();
        Do("tap LiveryList 2");
        // List index 2 previews the texture named "Livery-3", while the saved livery stays at its
        // default 0 until a buy.
        Assert.Equal("Livery-3", Lobby.liveryMat.mainTexture.name);
        Assert.Equal(0, EasySaveManager.Livery);
        Do("tap CloseCustomize");
        Assert.Equal("Livery-1", Lobby.liveryMat.mainTexture.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 2
    public void ALockedRimIsPreviewedAndDroppedOnClose()
    {
        Garage();
        Do("tap VelgTab");
        Do("tap VelgList 2");
        // The preview only moves the rim texture's offset. Closing the panel puts back the zero
        // offset of the saved rim 0.
        Assert.Equal(new Vector2(0.5f, 0), Lobby.velgMat.mainTextureOffset);
        Assert.Equal(0, EasySaveManager.Velg);
        Do("tap CloseCustomize");
        Assert.Equal(Vector2.zero, Lobby.velgMat.mainTextureOffset);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 3
    public void AHornPreviewPlaysAloneAndAFreeHornIsChosen()
    {
        Garage();
        Do("tap TeloletTab");
        // A telolet is played first, so the later check that only "Klakson-2" is playing shows
        // that a horn preview stops other sounds.
        Do("tap TeloletList 0");
        Do("tap KlaksonTab");
        Do("tap KlaksonList 1");
        Assert.Equal(new[] { "Klakson-2" }, AudioController.Playing);
        Assert.Equal(0, EasySaveManager.Klakson);
        // Entry 0 is a horn the player already owns, so tapping it chooses it and shows no buy
        // button.
        Do("tap KlaksonList 0");
        Assert.Equal(new[] { "Klakson-1" }, AudioController.Playing);
        Assert.False(Active("KlaksonBuy"));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 4
    public void AnOwnedTeloletGoesToSlotAOrB()
    {
        Garage();
        Do("tap TeloletTab");
        // Before any purchase, tapping entry 1 only previews its sound. The set panel first
        // appears after a buy.
        Do("tap TeloletList 1");
        Assert.False(Active("TeloletSet"));
        Assert.Equal("Telolet-2", AudioController.Playing.Last());
        MoneyManager.GetMoney(3000);
        Do("tap TeloletList 3");
        Assert.False(Active("TeloletSet"));
        Do("tap BuyTelolet");
        Assert.True(Active("TeloletSet"));
        Do("tap SetTeloletB");
        // B takes the bought telolet 3 while A keeps its default 0. SetTeloletA later changes only
        // A, giving (1, 3).
        Assert.Equal((0, 3), (EasySaveManager.TeloletA, EasySaveManager.TeloletB));
        // Setting a slot moves the chosen list entry onto that slot's position.
        Assert.Equal(Item("TeloletList", 3).transform.position, Program.Find("TeloletB").transform.position);
        Assert.False(Active("TeloletSet"));
        Do("tap TeloletList 1");
        Do("tap SetTeloletA");
        Assert.Equal((1, 3), (EasySaveManager.TeloletA, EasySaveManager.TeloletB));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 5
    public void BumpersAcceptNone()
    {
        Garage();
        // With no saved front bumper (default -1), the bumper is hidden, and list entry 0 is
        // labelled "None".
        Assert.False(Active("FrontBumper"));
        Assert.Equal("None", Item("FBumperList", 0).label.text);
        MoneyManager.GetMoney(7500);
        Do("tap FBumperTab");
        Do("tap FBumperList 1");
        Do("tap BuyFBumper");
        Assert.True(Active("FrontBumper"));
        Assert.Equal("FrontBumper-1", Lobby.frontBumper.mesh.name);
        Do("tap FBumperList 0");
        Assert.False(Active("FrontBumper"));
        // Choosing entry 0 saves -1, and the bumper object is hidden again.
        Assert.Equal(-1, EasySaveManager.FRONT_BUMPER);
        Do("tap RBumperTab");
        Do("tap RBumperList 0");
        // Read through Saved, so a key that was never written would give -99 instead of -1.
        Assert.Equal(-1, Saved("rBumper"));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 6
    public void TheStrobeShowsOnlyWhenOwnedAndAcceptsNone()
    {
        Garage();
        Do("tap StroboTab");
        Do("tap StroboList 1");
        Assert.False(Active("StrobeLight"));
        MoneyManager.GetMoney(10000);
        Do("tap BuyStrobo");
        Assert.True(Active("StrobeLight"));
        // Strobe ids are one less than the list index, because entry 0 is None. List entry 1 is
        // saved as id 0, and entry 0 as -1.
        Assert.Equal(0, EasySaveManager.USED_STROBO);
        Do("tap StroboList 0");
        Assert.False(Active("StrobeLight"));
        Assert.Equal(-1, EasySaveManager.USED_STROBO);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 7
    public void SddStaysLockedUntilBoughtAndTheShdUpgradeFreesTheSeats()
    {
        Garage();
        // The 25000 matches the upgrade price shown in the price test, so the SHD upgrade takes
        // all of it. The later SDD buy then fails with 0 money and the lock stays.
        MoneyManager.GetMoney(25000);
        Do("tap BodyTab");
        Assert.True(Active("SDDLock"));
        Do("tap UpgradeSHD");
        Assert.True(Active("SHDBInfo"));
        Assert.False(Active("SHDInfo") || Active("UpgradeSHD"));
        Do("tap SDD");
        Assert.True(Active("SDDBuy"));
        Assert.False(Active("BodySHD"));
        Do("tap BuySDD");
        Assert.True(Active("SDDLock"));
        Do("tap CloseCustomize");
        // Closing the panel drops the SDD preview: IsSDD stays false and the SHD body returns.
        Assert.False(EasySaveManager.IsSDD);
        Assert.True(Active("BodySHD"));
        // 50000 is the SDD price, so the second buy succeeds and leaves exactly 0.
        MoneyManager.GetMoney(50000);
        Do("tap SDD");
        Do("tap BuySDD");
        Assert.False(Active("SDDLock") || Active("SDDBuy"));
        Assert.Equal(0, MoneyManager.Money);
        Do("tap SHD");
        Road();
        // After the upgrade, the seat object on the road reads a limit of 0.
        Assert.Equal(0, Find<IntereriorChair>().Limit);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 8
    public void BuyButtonsShowTheirPricesAndCountersReadOwnedOfTotal()
    {
        Garage();
        // Each tab and entry is visited once, so every price label has been filled before they are
        // read together.
        foreach (var tap in new[] { "LiveryList 1", "VelgTab", "VelgList 1", "KlaksonTab", "KlaksonList 1", "TeloletTab", "TeloletList 2", "FBumperTab", "FBumperList 1",
            "RBumperTab", "RBumperList 1", "StroboTab", "StroboList 1", "BodyTab", "SDD" })
            Do("tap " + tap);
        Do("tap SHD");
        // Prices are shown with thousands separators.
        Assert.Equal(new[] { "15,000", "5,000", "3,000", "3,000", "7,500", "7,500", "10,000", "50,000", "25,000" },
            new[] { "Livery", "Velg", "Klakson", "Telolet", "FBumper", "RBumper", "Strobo", "SDD", "Upgrade" }.Select(p => Program.Find(p + "Price").GetComponent<UnityEngine.UI.Text>().text));
        Do("tap LiveryTab");
        Do("tap TeloletTab");
        // Counters read owned/total. By default that is 1 of 3 liveries and 2 of 4 telolets.
        // Switching tabs is what refreshes each counter.
        Assert.Equal(("1/3", "2/4"), (Lobby.unlockedBus.text, Lobby.unlockedTelolet.text));
        // 18000 is livery 1 at 15000 plus telolet 2 at 3000, so both buys succeed and each counter
        // goes up by one.
        MoneyManager.GetMoney(18000);
        Do("tap LiveryTab");
        Do("tap LiveryList 1");
        Do("tap BuyLivery");
        Do("tap TeloletTab");
        Do("tap TeloletList 2");
        Do("tap BuyTelolet");
        Do("tap LiveryTab");
        Do("tap TeloletTab");
        Assert.Equal(("2/3", "3/4"), (Lobby.unlockedBus.text, Lobby.unlockedTelolet.text));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 9
    public void ADragTurnsTheGarageCameraRoundTheBus()
    {
        Garage();
        var camera = Program.Find("GarageCamera").transform;
        var bus = Program.Find("Bus").transform.position;
        var start = camera.position;
        int ends = 0;
        // Counts gesture ends raised through the static event during this test.
        GestureManager.OnEnd += _ => ends++;
        Engine.Advance(0.5f);           // no finger: no gesture ends
        Do("drag 100 0");
        Assert.Equal(1, ends);          // once, when the finger lifts
        Assert.True(Vector3.Distance(start, camera.position) > 1f);
        // The camera moved more than a unit but kept its distance to the bus and its height, to
        // three decimals. So the drag rotated it around the bus horizontally.
        Assert.Equal(Vector3.Distance(start, bus), Vector3.Distance(camera.position, bus), 3);
        Assert.Equal(start.y, camera.position.y, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 10
    public void TheGiftPaysOnceThenCountsDownThreeHours()
    {
        Garage();
        Do("tap Gift");
        Assert.Equal(20000, MoneyManager.Money);
        // The gift pays 20000 once. Its value label hides after a second, and the timer starts
        // counting down from three hours.
        Assert.Equal("GiftValue (active): +20000", Shown("GiftValue"));
        Do("wait 1");
        Assert.False(Active("GiftValue"));
        Assert.StartsWith("GiftTimer (active): 02:59:5", Shown("GiftTimer"));
        Do("tap Gift");
        Assert.Equal(20000, MoneyManager.Money);
        Restart();
        Assert.False(Program.Find("Gift").GetComponent<UnityEngine.UI.Button>().interactable);
        // The claim time is saved as DateTime.Now's current-culture string. Saving one from three
        // hours and one second ago makes the gift ready again after a restart, so a second payment
        // brings the money to 40000.
        ES2.Save(DateTime.Now.AddHours(-3).AddSeconds(-1).ToString(), "FreeGift");
        Restart();
        Do("tap Gift");
        Assert.Equal(40000, MoneyManager.Money);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 11
    public void CloudSaveNeedsSignInThenUploadsShowsAndRestores()
    {
        Garage();
        Do("tap CloudButton");
        Assert.True(Active("NotLoggedIn"));
        // Saving while signed out only shows a popup.
        Do("tap Save");
        Assert.True(Active("NotLoggedInPopup"));
        SignIn();
        Do("tap Login");
        // The first login finds nothing on the cloud for the new address, so the retry panel shows
        // "Data not found".
        Until(() => Active("TryAgain"));
        Assert.StartsWith("TryAgainLabel (active): Data not found", Shown("TryAgainLabel"));
        // 7000 pays for horn 2 and telolet 2 at 3000 each, leaving 1000. That is the amount the
        // cloud panel then shows.
        MoneyManager.GetMoney(7000);
        Do("tap KlaksonTab");
        Do("tap KlaksonList 2");
        Do("tap BuyKlakson");
        Do("tap TeloletTab");
        Do("tap TeloletList 2");
        Do("tap BuyTelolet");
        Do("tap Save");
        Until(() => Cloud.Saves.ContainsKey(Environment.GetEnvironmentVariable("PLAYER_EMAIL")));
        Do("tap TryAgain");
        Until(() => Shown("CloudMoney").EndsWith("1,000"));
        Assert.Equal("CloudKlakson (active): 5", Shown("CloudKlakson"));
        // Local money and the telolet 2 unlock are changed after the upload. Loading must restore
        // the uploaded 1000 and the unlock, and it reloads the garage.
        MoneyManager.GetMoney(5000);
        ES2.Save(false, "telolet-2");
        Reloaded("tap Load");
        Assert.Equal(1000, MoneyManager.Money);
        Assert.True(EasySaveManager.IsTeloletUnlocked(2));
        Assert.False(Item("TeloletList", 2).lockGO.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 12
    public void SettingsChangeTheGameAndLast()
    {
        // Rain is switched off first, so the weather checks start from a known state.
        WeatherManager.IsRaining = false;
        Garage();
        Do("tap Language");
        Do("tap CloudButton");
        // After the language tap, the garage, play and cloud titles show the other language's
        // texts.
        Assert.Equal(new[] { "GARASI", "MAIN", "SIMPAN DI CLOUD" }, new[] { "GarageTitle", "PlayLabel", "CloudTitle" }.Select(n => Program.Find(n).GetComponent<UnityEngine.UI.Text>().text));
        Road();
        // The road starts with 15 AI cars at the default quality 1. Low quality gives 10 and high
        // gives 20.
        Assert.Equal(15, Find<AIManager>().maxAI);
        Do("tap PauseButton");
        Do("toggle QualityLow on");
        Assert.Equal(10, Find<AIManager>().maxAI);
        Do("tap ResumeButton");
        // A wait of just over a minute passes at each setting. Rain is checked after the
        // low-quality wait and again after the high-quality one.
        Do("wait 61");
        Assert.False(WeatherManager.IsRaining);
        Do("tap PauseButton");
        Do("toggle QualityHigh on");
        Do("toggle MuteToggle on");
        Do("tap ResumeButton");
        Assert.Equal(20, Find<AIManager>().maxAI);
        Assert.True(AudioController.Muted);
        Assert.Equal(0, Find<AudioBehaviour>().GetComponent<AudioSource>().volume);
        Do("wait 61");
        Assert.True(WeatherManager.IsRaining);
        // Language, mute and high quality all survive the restart. The garage audio source starts
        // at volume 0, and the road again allows 20 cars.
        Restart();
        Assert.Equal("GarageTitle (active): GARASI", Shown("GarageTitle"));
        Assert.Equal(0, Find<AudioBehaviour>().GetComponent<AudioSource>().volume);
        Road();
        Assert.Equal(20, Find<AIManager>().maxAI);
        Assert.True(AudioController.Muted);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 13
    public void PlayGoesThroughLoadingToTheRoadAndQuitEnds()
    {
        Garage();
        // Garage leaves both "Splash" and "Home" loaded.
        Assert.True(Loaded("Splash") && Loaded("Home"));
        Do("tap Play");
        Until(() => Loaded("Loading"));
        // One frame in "Loading" gives the progress label a number with two decimals.
        Engine.Frame();
        Assert.Matches(@"ProgressLabel \(active\): \d+\.\d\d$", Shown("ProgressLabel"));
        Until(() => Loaded("BDG"));
        Engine.Advance(1f);
        Assert.True(Loaded("Essential"));
        Assert.False(Loaded("Loading") || Loaded("Home") || Loaded("Splash"));
        // && on Unity objects uses their bool conversion, so each service instance must exist and
        // not be destroyed.
        Assert.True(AdMobController._instance && GooglePlayGameServices._Instance && NotificationManager.Instance);
        Do("quit");
        Assert.True(Engine.QuitRequested);
        // Quitting leaves three reminders scheduled.
        Assert.Equal(3, LocalNotification.Scheduled.Count);
        Assert.Empty(Engine.Errors);
    }

    [Theory] // 14
    [InlineData("Agree", "Already")]
    [InlineData("Never", "Never")]
    public void TheRatePromptShowsAfterATripAgainFiveTripsAfterLaterUntilAgreedOrNever(string answer, string stored)
    {
        Garage();
        Road();
        // Traced over seven trips: trip 1 shows the prompt and Later is tapped, trips 2 to 5 show
        // none, and trip 6 shows it again and takes the answer. Trip 7 shows none for either
        // answer.
        for (int trip = 1; trip <= 7; trip++)
        {
            GameManager.EndTrip();
            Engine.Frame();
            Assert.Equal(trip == 1 || trip == 6, Active("RatePopup"));     // Later asks again five trips on
            if (trip == 1) Do("tap RateLaterButton");
            if (trip == 6) Do($"tap Rate{answer}Button");
        }
        Assert.False(Active("RatePopup"));
        Assert.Equal(stored, PlayerPrefs.GetString("Rate"));
        // Only Agree opens the store page, which appears as a logged url.
        Assert.Equal(answer == "Agree", Engine.Logs.Contains("[url] market://details?id=com.example.bussim"));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 15
    public void LosingFocusSchedulesTheRemindersAndReturningCancelsThem()
    {
        Garage();
        Do("focus off");
        // Losing focus schedules reminders 4, 5 and 6, and regaining focus cancels every scheduled
        // one.
        Assert.Equal(new[] { 4, 5, 6 }, LocalNotification.Scheduled.Keys.OrderBy(k => k));
        Do("focus on");
        Assert.Empty(LocalNotification.Scheduled);
        Do("tap Gift");
        Do("focus off");
        // Once the gift is claimed, reminder 7 is added with a delay just under 10800 seconds,
        // which is the gift's three hours.
        Assert.InRange(LocalNotification.Scheduled[7].Delay, 10790, 10800);
        Do("focus on");
        Assert.Empty(LocalNotification.Scheduled);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 16
    public void ShareWritesAScreenPngAndSendsItOnce()
    {
        Garage();
        Road();
        var share = Find<ShareImage>();
        // Two calls in the same frame must still produce one share activity and one PNG.
        share.shareImage();
        share.shareImage();
        Engine.Frame();
        var intent = Assert.Single(AndroidJavaObject.StartedActivities).ToString();
        var png = Assert.Single(Directory.GetFiles(Engine.DataPath, "*.png"));
        var bytes = File.ReadAllBytes(png);
        // In the PNG format, width and height are big-endian ints at bytes 16 and 20, after the
        // signature and the header chunk's length and type. They must match the screen size.
        Assert.Equal((Screen.width, Screen.height), (BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20))));
        Assert.Contains("act=android.intent.action.SEND", intent);
        Assert.Contains("file://" + png, intent);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 17
    public void SignInReportsScoresAndTheUisSignInFirst()
    {
        // The distance is set before the garage loads, so the later sign-in has a score to post.
        EasySaveManager.Distance = 1234;
        Garage();
        Do("tap Achievements");
        Do("tap Achievements");
        Do("tap Leaderboard");
        // Taps made while signed out log a sign-in failure.
        Assert.Contains(Engine.Logs, l => l.Contains("sign-in failed"));
        SignIn();
        Do("tap Achievements");
        // After signing in, one tap opens the achievements UI once and the leaderboards UI once.
        Assert.Single(Engine.Logs, l => l == "[play] achievements: none");     // once for the sign-in they waited for
        Assert.Single(Engine.Logs, l => l.StartsWith("[play] leaderboards: "));
        Restart();
        // After the restart the player is signed in again without a tap, the distance is posted,
        // and no UI opens.
        Assert.True(GooglePlayGameServices.LoggedIn);
        Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("[play] achievements") || l.StartsWith("[play] leaderboards"));   // a later sign-in opens nothing
        Assert.Equal(1234, PlayGamesPlatform.Instance.Scores["YOUR_DISTANCE_LEADERBOARD_ID"]);
        MoneyManager.GetMoney(15000);
        Do("tap LiveryList 1");
        Do("tap BuyLivery");
        // Buying livery 1 adds one step to its achievement.
        Assert.Equal(1, PlayGamesPlatform.Instance.AchievementSteps["ACHIEVEMENT_LIVERY_1_ID"]);
        Do("tap Leaderboard");
        Assert.Contains(Engine.Logs, l => l.StartsWith("[play] leaderboards: ") && l.Contains("1234"));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 18: interstitials, rewarded videos, the native ad
    public void AdsShowOnPauseEveryThirdCountAndRewardOnce()
    {
        Garage();
        int admob = 0, unity = 0;
        AdMobController.RewardAdFinishEventHandler onAdMob = () => admob++;
        UnityAdsManager.RewardVideoFinishEventHandler onUnity = () => unity++;
        AdMobController.rewardAdFinish += onAdMob;
        UnityAdsManager.videoFinish += onUnity;
        // The handlers are added to static events, so finally removes them even when an assert
        // fails and they cannot reach later tests.
        try
        {
            // Interstitials show on every third count. Seven counts reach 3 and 6, which gives 2.
            for (int i = 0; i < 7; i++) Do("call VeltaRo.AdMobController CountIntertitial");
            Assert.Equal(2, InterstitialAd.ShownCount);
            Do("call VeltaRo.AdMobController ShowRewardVideoAds");
            Do("call UnityAdsManager ShowRewardedAd");
            Assert.Equal((1, 1), (admob, unity));
        }
        finally
        {
            AdMobController.rewardAdFinish -= onAdMob;
            UnityAdsManager.videoFinish -= onUnity;
        }
        Assert.True(Active("NativeAd"));
        Assert.NotNull(AdMobController._instance.nativeAdContainer.iconMat.GetTexture("_MainTex"));
        Road();
        // The banner shows only while the game is paused.
        Assert.Empty(BannerView.Shown);
        Do("tap PauseButton");
        Assert.Single(BannerView.Shown);
        Do("tap ResumeButton");
        Assert.Empty(BannerView.Shown);

        // The object is inactive before AddComponent, so Unity runs none of the controller's
        // start-up. Only the two calls below act on it.
        var off = new GameObject("NoInterstitial");
        off.SetActive(false);
        var none = off.AddComponent<AdMobController>();
        none.interstitialAdUnitId = "";
        none.RequestInterstitial();     // an empty unit id makes no interstitial
        none.CountIntertitial();        // and the count reaches it
        Assert.Empty(Engine.Errors);
    }

    [Fact] // 19
    public void EscapePressesTheRegisteredButton()
    {
        Garage();
        Do("key Escape");
        Assert.True(Active("ExitPopup"));
        Do("key Escape");
        Assert.False(Active("ExitPopup"));
        // The second handler is built inactive and is given the same default button before it is
        // switched on, so it is ready when enabled.
        var second = new GameObject("SecondHandler");
        second.SetActive(false);
        second.AddComponent<AndroidBackButtonHandler>().defaultButton = Find<AndroidBackButtonHandler>().defaultButton;
        second.SetActive(true);
        Do("key Escape");               // one press, one click, however many handlers
        Assert.True(Active("ExitPopup"));
        Do("tap ExitNo");
        // Clearing the static registration leaves Escape with nothing to press. Quitting is then
        // done through the Exit and ExitYes buttons.
        AndroidBackButtonHandler.ActionButton = null;
        Do("key Escape");               // nothing registered: nothing happens
        Do("tap Exit");
        Do("tap ExitYes");
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(500, 500, true, 0)]
    [InlineData(499, 500, false, 499)]
    public void MoneyPaysOnlyWhatItCovers(int money, int price, bool paid, int left)
    {
        MoneyManager.GetMoney(money);
        // With 500 against a price of 500, the payment goes through, leaving 0 and recording 500
        // spent. With 499, it is refused, 499 stays, and nothing counts as spent.
        Assert.Equal(paid, MoneyManager.UseMoney(price));
        Assert.Equal(left, MoneyManager.Money);
        Assert.Equal(paid ? price : 0, EasySaveManager.MoneySpent);
    }

    [Fact]
    public void TheSaveHasDefaultsAndItsTotalsAdd()
    {
        // Defaults for a new save: the A telolet is 0 and B is 1. The strobe and both bumpers are
        // -1 for None, quality is 1, fuel is 100, and the last map is "Bandung".
        Assert.Equal((0, 0, 0, 1, -1, -1, -1, 1, 100f, "Bandung"), (EasySaveManager.Livery, EasySaveManager.Velg, EasySaveManager.TeloletA,
            EasySaveManager.TeloletB, EasySaveManager.USED_STROBO, EasySaveManager.FRONT_BUMPER, EasySaveManager.REAR_BUMPER,
            EasySaveManager.Quality, EasySaveManager.Fuel, EasySaveManager.LastMap));
        Assert.False(EasySaveManager.IsSDD || EasySaveManager.SDD_Unlocked || EasySaveManager.SHD_Upgraded || EasySaveManager.Mute);
        // Setting MoneySpent adds to the total instead of replacing it: 500 then 200 gives 700.
        EasySaveManager.MoneySpent = 500;
        EasySaveManager.MoneySpent = 200;
        Assert.Equal(700, EasySaveManager.MoneySpent);
        // PlayTime adds the same way: 1:00:50 plus 0:59:20 gives 2:00:10.
        EasySaveManager.PlayTime = new TimeSpan(1, 0, 50);
        EasySaveManager.PlayTime = new TimeSpan(0, 59, 20);
        Assert.Equal(new TimeSpan(2, 0, 10), EasySaveManager.PlayTime);
    }

    [Fact]
    public void EveryListMakesTheCloudRoundTrip()
    {
        // The player signs in before the garage loads, so "key S" can upload straight away.
        SignIn();
        Garage();
        foreach (var key in new[] { "livery-2", "velg-1", "klakson-2", "telolet-3", "fBumper-0", "rBumper-1", "strobo-0", "sddunlocked", "shdupgraded" })
            ES2.Save(true, key);
        Do("key S");
        Until(() => Cloud.Saves.ContainsKey(Environment.GetEnvironmentVariable("PLAYER_EMAIL")));
        foreach (var key in new[] { "livery-2", "velg-1", "klakson-2", "telolet-3", "fBumper-0", "rBumper-1", "strobo-0", "sddunlocked", "shdupgraded" })
            ES2.Save(false, key);
        Do("tap CloudButton");
        Reloaded("tap Load");
        // Each array marks owned entries with 1, and the defaults are kept. Livery 0 plus the
        // uploaded livery 2 gives {1,0,1}. Telolets 0 and 1 plus telolet 3 give {1,1,0,1}.
        Assert.Equal(new[] { 1, 0, 1 }, LobbyBusManager.Liveries);
        Assert.Equal(new[] { 1, 1, 0 }, LobbyBusManager.Velgs);
        Assert.Equal(new[] { 1, 0, 1 }, LobbyBusManager.Klakson);
        Assert.Equal(new[] { 1, 1, 0, 1 }, LobbyBusManager.Telolet);
        Assert.Equal(new[] { 1, 0 }, LobbyBusManager.FrontBumpers);
        Assert.Equal(new[] { 0, 1 }, LobbyBusManager.RearBumpers);
        Assert.Equal(new[] { 1 }, LobbyBusManager.Strobo);
        Assert.True(EasySaveManager.SHD_Upgraded);
        Assert.Empty(Engine.Errors);
    }
}
