// The garage side: "Splash" (the managers that outlive every scene, then "Home" loaded) and "Home"
// (the garage: a tab a part, each with its buy prompt; gift, cloud save, language, camera, navigation).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using VeltaRo;

public static partial class Scenes
{
    static void Splash()
    {
        // The ad controller gets four unit ids, an interstitial limit of 3, and a native container
        // as its child.
        var ads = Add<AdMobController>("AdMobController");
        (ads.bannerAdUnitID, ads.interstitialAdUnitId, ads.rewardedAdUnitId, ads.nativeAdUnitId) = ("banner", "interstitial", "rewarded", "native");
        ads.interstitialLimit = 3;
        ads.nativeAdContainer = Add<AdMobNativeAdsContainer>("NativeAd", ads.transform);
        ads.nativeAdContainer.iconMat = new Material(Shader.Find("Unlit/Texture"));
        ads.nativeAdContainer.adChoiceMat = new Material(Shader.Find("Unlit/Texture"));
        // The native container starts inactive.
        ads.nativeAdContainer.gameObject.SetActive(false);
        var loading = Add<LoadingManager>("LoadingManager");
        // The loading manager is pointed at "Home".
        loading.sceneName = "Home";
        // Fill runs after the hand-set fields, so only references still empty get blanks. The
        // audio object carries an AudioSource and AudioBehaviour next to its manager.
        Blank.Fill(ads.gameObject, loading.gameObject, Obj("AudioManager", null, typeof(AudioManager), typeof(AudioSource), typeof(AudioBehaviour)),
            Obj("NotificationManager", null, typeof(NotificationManager)), Obj("GooglePlayGameServices", null, typeof(GooglePlayGameServices)));
    }

    static void Home()
    {
        var garage = Obj("Garage").transform;
        var bus = Obj("Bus", garage).transform;
        var camera = Add<Camera>("GarageCamera", new Vector3(0, 2, -8), garage);
        // The MainCamera tag is what Camera.main looks for.
        camera.tag = "MainCamera";
        // The camera's rotation centre is the bus transform.
        camera.gameObject.AddComponent<LobbyCameraManager>().rotationCenter = bus;
        // Registers the gesture manager here in the scene.
        Add<GestureManager>("GestureManager", garage).registered = true; // touches on the garage turn the camera
        var ui = Obj("GarageUI").transform;
        // All the garage's managers share one object, so later code fetches each with GetComponent
        // on m.
        var m = Obj("Managers", null, typeof(MoneyManager), typeof(LobbyManager), typeof(UnityAdsManager), typeof(LocalizationManager),
            typeof(SceneNavigation), typeof(CloudDataManager), typeof(AndroidBackButtonHandler));

        var lbm = Add<LobbyBusManager>("LobbyBusManager", garage);
        lbm.bodySHD = Obj("BodySHD", bus);
        lbm.stroboObject = Obj("StrobeLight", bus);
        lbm.frontBumper = Add<MeshFilter>("FrontBumper", bus);
        lbm.rearBumper = Add<MeshFilter>("RearBumper", bus);
        lbm.liveryMat = new Material(Shader.Find("Standard")) { name = "Livery" };
        lbm.velgMat = new Material(Shader.Find("Standard")) { name = "Velg" };
        // Three livery textures, three velg offsets and sprites, and two meshes for each bumper.
        lbm.livery = Enumerable.Range(1, 3).Select(i => (Texture)new Texture2D(4, 4) { name = "Livery-" + i }).ToArray();
        lbm.velgOffset = new[] { Vector2.zero, new Vector2(0.25f, 0), new Vector2(0.5f, 0) };
        lbm.velgSprite = Enumerable.Range(1, 3).Select(i => new Sprite { name = "Velg-" + i }).ToArray();
        lbm.bumperFront = Enumerable.Range(1, 2).Select(i => new Mesh { name = "FrontBumper-" + i }).ToArray();
        lbm.bumperRear = Enumerable.Range(1, 2).Select(i => new Mesh { name = "RearBumper-" + i }).ToArray();
        (lbm.klaksonsCount, lbm.teloletsCount, lbm.stroboCount) = (3, 4, 1);

        // Each Item builds a prefab asset whose AccesoryButton is wired to its own Button and
        // OutlineElement. Prefab then fills whatever is still empty, and Item returns the
        // component on the prefab.
        AccesoryButton Item(string name) => Prefab(name, go =>
        {
            var a = go.AddComponent<AccesoryButton>();
            a.btn = go.AddComponent<Button>();
            a.outlineElement = go.AddComponent<OutlineElement>();
        }).GetComponent<AccesoryButton>();
        // The customising panel: each part's list, outline and buy prompt on a panel of its own.
        var panels = new[] { "Livery", "Velg", "Klakson", "Telolet", "FBumper", "RBumper", "Strobo", "Body" }.ToDictionary(p => p, p => Obj(p + "Panel", ui).transform);
        // A part's list is a RectTransform child of its panel, named part + "List".
        Transform List(string part) => Obj(part + "List", panels[part], typeof(RectTransform)).transform;
        RectTransform Outline(string part) => (RectTransform)Obj(part + "Outline", panels[part], typeof(RectTransform)).transform;
        // Builds a "<part>Buy" holder with a "Buy<part>" button carrying a LobbyBuyButton of the
        // given type and a "<part>Price" label. The optional panel lets a prompt sit in another
        // part's panel.
        GameObject Prompt(string part, eBuyType type, UnityAction buy, string panel = null)
        {
            var go = Obj(part + "Buy", panels[panel ?? part]);
            var b = Btn("Buy" + part, go.transform, buy).gameObject.AddComponent<LobbyBuyButton>();
            b.type = type;
            b.priceLabel = Add<Text>(part + "Price", b.transform);
            // Starts hidden.
            go.SetActive(false);
            return go;
        }
        (lbm.liveryBtnPrefab, lbm.velgBtnPrefab, lbm.klaksonBtnPrefab) = (Item("LiveryButton"), Item("VelgButton"), Item("KlaksonButton"));
        (lbm.teloletBtnPrefab, lbm.bumperPrefab, lbm.stroboBtnPrefab) = (Item("TeloletButton"), Item("BumperButton"), Item("StroboButton"));
        (lbm.liveryList, lbm.velgList, lbm.klaksonList, lbm.teloletList) = (List("Livery"), List("Velg"), List("Klakson"), List("Telolet"));
        (lbm.fBumperList, lbm.rBumperList, lbm.stroboList) = (List("FBumper"), List("RBumper"), List("Strobo"));
        (lbm.liveryOutline, lbm.velgOutline, lbm.klaksonOutline, lbm.teloletOutline) = (Outline("Livery"), Outline("Velg"), Outline("Klakson"), Outline("Telolet"));
        (lbm.fBumpOutline, lbm.rBumpOutline, lbm.stroboOutline) = (Outline("FBumper"), Outline("RBumper"), Outline("Strobo"));
        // For "Livery": LiveryBuy under LiveryPanel, holding BuyLivery (which calls BuyLivery) and
        // its LiveryPrice label.
        lbm.liveryBuyGO = Prompt("Livery", eBuyType.LIVERY, lbm.BuyLivery);
        lbm.velgBuyGo = Prompt("Velg", eBuyType.VELG, lbm.BuyVelg);
        lbm.klaksonBuyGO = Prompt("Klakson", eBuyType.KLAKSON, lbm.BuyKlakson);
        lbm.teloletBuyGO = Prompt("Telolet", eBuyType.KLAKSON, lbm.BuyTelolet);
        lbm.fBumperBuyGO = Prompt("FBumper", eBuyType.BUMPER, lbm.BuyFBumper);
        lbm.rBumperBuyGO = Prompt("RBumper", eBuyType.BUMPER, lbm.BuyRBumper);
        lbm.stroboBuyGO = Prompt("Strobo", eBuyType.STROBO, lbm.BuyStrobo);
        // There is no "SDD" panel, and panels["SDD"] would throw, so its prompt goes into the Body
        // panel.
        lbm.sddBuyGO = Prompt("SDD", eBuyType.SDD, lbm.BuySDD, "Body");
        var telolet = panels["Telolet"];
        lbm.teloletSetGO = Obj("TeloletSet", telolet);
        // The two set buttons choose telolet slot 1 or slot 2.
        Btn("SetTeloletA", lbm.teloletSetGO.transform, () => lbm.SetTelolet(1));
        Btn("SetTeloletB", lbm.teloletSetGO.transform, () => lbm.SetTelolet(2));
        // The slot picker starts hidden.
        lbm.teloletSetGO.SetActive(false);
        (lbm.teloletIndex1, lbm.teloletIndex2) = (Obj("TeloletA", telolet), Obj("TeloletB", telolet));

        var body = panels["Body"];
        var bodyOutline = Outline("Body");
        // The SHD and SDD buttons share the Body panel's one outline.
        lbm.shdButton = Btn("SHD", body, () => lbm.SetSDD(false)).gameObject.AddComponent<OutlineElement>();
        lbm.sddButton = Btn("SDD", body, () => lbm.SetSDD(true)).gameObject.AddComponent<OutlineElement>();
        lbm.shdButton.outline = lbm.sddButton.outline = bodyOutline;
        // The SDD lock marker is a child of the SDD button.
        lbm.sddLockedGO = Obj("SDDLock", lbm.sddButton.transform);
        (lbm.shdInfo, lbm.shdBInfo, lbm.sddInfo) = (Obj("SHDInfo", body), Obj("SHDBInfo", body), Obj("SDDInfo", body));
        (lbm.shdTicket, lbm.sddTicket) = (Obj("SHDTicket", body), Obj("SDDTicket", body));
        // The upgrade button also carries a LobbyBuyButton of type SHD, so it has its own price
        // label.
        lbm.buttonSHDUpgrade = Btn("UpgradeSHD", body, lbm.UpgradeSHD).gameObject;
        var upgrade = lbm.buttonSHDUpgrade.AddComponent<LobbyBuyButton>();
        upgrade.type = eBuyType.SHD;
        upgrade.priceLabel = Add<Text>("UpgradePrice", upgrade.transform);
        lbm.unlockedBus = Add<TextMeshProUGUI>("UnlockedBus", panels["Livery"]);
        lbm.unlockedTelolet = Add<TextMeshProUGUI>("UnlockedTelolet", telolet);
        // The tabs and the close button: each puts back the saved choices and closes every prompt;
        // a tab then shows its part's panel alone (the livery's at first) and refreshes it.
        void PutBack()
        {
            // Resets the livery, accessory and SDD choices, then hides the livery, velg, klakson
            // and telolet prompts and the telolet slot picker.
            lbm.ResetLivery(); lbm.ResetAccesories(); lbm.ResetSDD();
            foreach (var prompt in new[] { lbm.liveryBuyGO, lbm.velgBuyGo, lbm.klaksonBuyGO, lbm.teloletBuyGO, lbm.teloletSetGO }) prompt.SetActive(false);
        }
        // Only the Livery, Telolet and Body tabs have a refresh step.
        var refresh = new Dictionary<string, UnityAction> { ["Livery"] = lbm.UpdateUnlockedBusLabel, ["Telolet"] = lbm.UpdateUnlockedTeloletLabel, ["Body"] = lbm.CheckSDDLocked };
        foreach (var part in panels.Keys)
        {
            // Each loop pass has its own `part`, so each tab's lambda shows only its own panel
            // after PutBack.
            var tab = Btn(part + "Tab", ui, () => { PutBack(); foreach (var p in panels) p.Value.gameObject.SetActive(p.Key == part); });
            // Added after the first listener, so the refresh runs once the panel is shown.
            if (refresh.TryGetValue(part, out var shown)) tab.onClick.AddListener(shown);
            // At start only the Livery panel is active.
            panels[part].gameObject.SetActive(part == "Livery");
        }
        // Closing runs PutBack but leaves every panel as it is.
        Btn("CloseCustomize", ui, PutBack);

        var gift = Add<BusSimFreeGift>("FreeGift", ui);
        // A redeemed gift is worth 20000.
        gift.giftAmount = 20000;
        gift.giftBtn = Btn("Gift", gift.transform, gift.RedeemGift);
        gift.countDown = Add<Text>("GiftTimer", gift.transform);
        // The timer object is the countdown label's own object.
        gift.timerGO = gift.countDown.gameObject;
        gift.value = Add<Text>("GiftValue", gift.transform);
        // The value label starts hidden.
        gift.value.gameObject.SetActive(false);

        var cloud = m.GetComponent<CloudDataManager>();
        (cloud.uploadUrl, cloud.downloadUrl, cloud.testURL) = (CloudUrl + "upload", CloudUrl + "download", CloudUrl + "test");
        var panel = Obj("CloudPanel", ui).transform;
        // Two rows of labels: "Local..." for this device and "Cloud..." for the server's copy.
        cloud.dataUI = new[] { Data("Local", panel), Data("Cloud", panel) };
        cloud.playerEmailLabel = Add<Text>("PlayerEmail", panel);
        cloud.lastUpdateLabel = Add<Text>("LastUpdate", panel);
        var retry = Btn("TryAgain", panel);
        // A retry hides its own button before asking the cloud for details again.
        retry.onClick.AddListener(() => { retry.gameObject.SetActive(false); cloud.GetCloudDetail(); });
        cloud.tryAgainLabel = Add<Text>("TryAgainLabel", retry.transform);
        cloud.loading = Obj("CloudLoading", panel);
        cloud.notLoggedIn = Obj("NotLoggedIn", panel);
        Btn("Login", cloud.notLoggedIn.transform, cloud.Login);
        cloud.notLoggedInPopup = Obj("NotLoggedInPopup", ui);
        Btn("ClosePopup", cloud.notLoggedInPopup.transform, () => cloud.notLoggedInPopup.SetActive(false));
        // The manager holds the Save and Load buttons through CanvasGroups added to them.
        cloud.saveBtn = Btn("Save", panel, cloud.Save).gameObject.AddComponent<CanvasGroup>();
        cloud.loadButton = Btn("Load", panel, cloud.Load).gameObject.AddComponent<CanvasGroup>();
        // Hidden after their children are built, so everything under them starts out of the
        // hierarchy; the panel opens only through CloudButton.
        foreach (var hidden in new[] { retry.gameObject, cloud.loading, cloud.notLoggedIn, cloud.notLoggedInPopup, panel.gameObject }) hidden.SetActive(false);
        // Opening the panel asks for both the local and the cloud details.
        Btn("CloudButton", ui, () => { panel.gameObject.SetActive(true); cloud.GetDetail(); cloud.GetCloudDetail(); });
        Btn("CloseCloud", panel, () => panel.gameObject.SetActive(false));

        // The language button calls the manager's ToggleLocalization.
        Btn("Language", ui, m.GetComponent<LocalizationManager>().ToggleLocalization);
        var nav = m.GetComponent<SceneNavigation>();
        var play = Btn("Play", ui, () => nav.LoadScene("Loading"));
        // Each label gets a LocalizedText holding its two texts, e.g. "PLAY" and "MAIN".
        Localized(Add<Text>("PlayLabel", play.transform), "PLAY", "MAIN");
        Localized(Add<Text>("GarageTitle", ui), "GARAGE", "GARASI");
        Localized(Add<Text>("CloudTitle", panel), "CLOUD SAVE", "SIMPAN DI CLOUD");
        // _Instance is read at click time, so the object built in Splash is the one used.
        Btn("Achievements", ui, () => GooglePlayGameServices._Instance.ShowAchievements());
        Btn("Leaderboard", ui, () => GooglePlayGameServices._Instance.ShowLeaderboard());
        var back = m.GetComponent<AndroidBackButtonHandler>();
        var exit = Obj("ExitPopup", ui);
        Btn("ExitYes", exit.transform, nav.Quit);
        // "No" closes the popup and resets the back-button handler.
        var stay = Btn("ExitNo", exit.transform, () => { exit.SetActive(false); back.ResetButton(); });
        exit.SetActive(false);
        // The Exit button is the back handler's default. Opening the popup registers ExitNo, so it
        // becomes the back button's action.
        back.defaultButton = Btn("Exit", ui, () => { exit.SetActive(true); back.RegisterActionButton(stay); });
        // Filled last, after every hand-set field.
        Blank.Fill(garage.gameObject, ui.gameObject, m);
    }

    static DataUI Data(string prefix, Transform parent)
    {
        // Only shdPlus is an object; the rest of the row is built by reflection below.
        var d = new DataUI { shdPlus = Obj(prefix + "ShdPlus", parent) };
        foreach (var f in typeof(DataUI).GetFields())
            if (f.FieldType == typeof(Text)) f.SetValue(d, Add<Text>(prefix + char.ToUpper(f.Name[0]) + f.Name.Substring(1), parent));
        return d;
    }

    static void Localized(Text label, params string[] texts) => label.gameObject.AddComponent<LocalizedText>().localizedText = texts;
}
