/*
 * Drives the in-game HUD and its panels. Awake registers the component as the static Instance, and
 * Start and OnEnable restore saved options. While enabled, it listens to GameManager and
 * RCC_Camera events that open the result, Tilang, empty-fuel, toll and AI-removal panels or switch
 * dashboards. Each payment panel subscribes its hide method to UnityAdsManager.videoFinish, so
 * either a finished video or a successful MoneyManager payment closes it, and the hide method
 * unsubscribes. The result panel totals the trip bonuses, saves running totals, and pays out on
 * close, doubled if a video finished first.
 */
using System.Collections;
using System.Collections.Generic;
using VeltaRo;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{

    #region Singleton

    /// <summary>
    /// Holds whichever instance last ran Awake; the static members IsTouch and ReverseGearIcon go
    /// through it.
    /// </summary>
    public static UIManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    #endregion

    #region UI Stuff

    public TextMeshProUGUI passengerLabel;
    public TextMeshProUGUI passengerLabel2;
    /// <summary>
    /// True while the empty screen area is held, as set by ToggleTouch; read through IsTouch.
    /// </summary>
    private bool isTouchEmptyArea;

    //dashboard stuff
    public RectTransform gear;
    public Text gearText;

    //result stuff
    public TextMeshProUGUI passengerResult, passengerBonusResult;
    public TextMeshProUGUI teloletResult, teloletBonusResult;
    public TextMeshProUGUI distanceResult, distanceBonusResult;
    public TextMeshProUGUI subTotalLabel, dendaResult;
    public TextMeshProUGUI totalLabel;

    public GameObject resultGO;
    public GameObject tilangGO;
    public GameObject dashboardGO;
    public GameObject supirIndicatorGO;
    public GameObject optionGO;
    public Button resultIklan;

    //tilang stuff
    public GameObject tilangAds;
    public TextMeshProUGUI tilangLabel;

    public GameObject tollAds;
    public TextMeshProUGUI tollLabel;

    public GameObject tollPaymentGo;

    //Empty stuff
    private int emptyFuelPrice;
    public GameObject emptyFuelGo;

    //Empty Fuel
    public TextMeshProUGUI emptyFuelPriceLabel;

    //Button
    public Image doorBtnImg;
    public Sprite doorClose, doorOpen;

    public Image powerBtnImg;
    public Sprite powerOff, powerOn;

    public Animator dashboardAnim;

    public CanvasGroup hudGroup;
    /// <summary>
    /// Alpha steps for the HUD canvas group, cycled by ToggleHUDVisibility: full, half, hidden.
    /// </summary>
    private float[] hudVisibility = new float[] { 1.0f, 0.5f, 0.0f };
    /// <summary>
    /// Index into hudVisibility; starts at 0, which is full alpha.
    /// </summary>
    private int visibilityIndex;

    #region Extras
    public GameObject aiRemovalAd;
    public TextMeshProUGUI aiRemovalText;
    #endregion

    #region Options

    /// <summary>
    /// Indexed by the saved quality, steering mode and language values, so those values must be
    /// valid indices.
    /// </summary>
    public Toggle[] highGraphicToggle;
    public Toggle[] steerToggle;
    public Toggle[] languageToggle;
    public Toggle muteSoundToggle;
    public Toggle spionToggle;

    #endregion

    #endregion

    #region Events

    public delegate void TreeEventHandler();
    public static event TreeEventHandler OnTreeToggle;

    public delegate void QualityEventHandler(int q);
    /// <summary>
    /// Raised with the Quality value as an int when a quality toggle turns on; WeatherManager
    /// allows rain only for values above 0.
    /// </summary>
    public static event QualityEventHandler OnQualitySet;

    public delegate void MuteEventHandler(bool b);
    public static event MuteEventHandler OnMute;

    public delegate void TerminalEventHandler();
    /// <summary>
    /// Raised by CloseResult after the payout and before the next trip starts.
    /// </summary>
    public static event TerminalEventHandler OnContinue;
    #endregion

    /// <summary>
    /// Trip payout shown on the result panel; DoubleResult can double it and CloseResult pays it.
    /// </summary>
    private int total;

    #region Properties
    public static bool IsTouch
    {
        // Throws if no instance has run Awake, because Instance is then null.
        get { return Instance.isTouchEmptyArea; }
    }
    #endregion

    void Start()
    {
        // Caps rendering at 45 frames per second.
        Application.targetFrameRate = 45;

        // Restores saved options into the UI; the saved quality picks which toggle in the group
        // turns on.
        highGraphicToggle[EasySaveManager.Quality].isOn = true;
        muteSoundToggle.isOn = EasySaveManager.Mute;
        spionToggle.isOn = EasySaveManager.Spion;
        AudioController.MuteSound(EasySaveManager.Mute);

        languageToggle[LocalizationManager.Localization].isOn = true;
    }

    private void OnEnable()
    {
        // Runs on each enable; SelectSteerMethod applies the mode to RCC settings and also saves
        // it back.
        steerToggle[EasySaveManager.SteerInput].isOn = true;
        SelectSteerMethod(EasySaveManager.SteerInput);

        // Each subscription here is removed in OnDisable, so a disabled manager receives no game
        // events.
        GameManager.OnTripEnd += ShowResult;
        GameManager.OnTilangStart += ShowTilang;
        GameManager.OnEmptyFuelStart += ShowEmptyFuel;
        GameManager.OnTrafficStuck += ShowAIRemoval;
        GameManager.OnTrafficEnd += HideAIRemoval;
        GameManager.OnTollPaymentStart += ShowTollPayment;
        RCC_Camera.OnCabinCamera += ShowCabinDashboard;
        RCC_Camera.OnTopCamera += ShowTopDashboard;
    }

    private void OnDisable()
    {
        GameManager.OnTripEnd -= ShowResult;
        GameManager.OnTilangStart -= ShowTilang;
        GameManager.OnEmptyFuelStart -= ShowEmptyFuel;
        GameManager.OnTrafficStuck -= ShowAIRemoval;
        GameManager.OnTrafficEnd -= HideAIRemoval;
        GameManager.OnTollPaymentStart -= ShowTollPayment;
        RCC_Camera.OnCabinCamera -= ShowCabinDashboard;
        RCC_Camera.OnTopCamera -= ShowTopDashboard;
    }

    /// <summary>
    /// The cabin view hides the dashboard and shows the driver indicator; the top view does the
    /// reverse.
    /// </summary>
    void ShowCabinDashboard()
    {
        dashboardGO.SetActive(false);
        supirIndicatorGO.SetActive(true);
    }

    void ShowTopDashboard()
    {
        dashboardGO.SetActive(true);
        supirIndicatorGO.SetActive(false);
    }

    void OnApplicationFocus(bool b)
    {
        // Losing focus pauses the game, shows ads and opens the options panel. Regaining focus
        // does nothing, so the game stays paused until the player resumes.
        if (!b)
        {
            TogglePause(true);
            optionGO.SetActive(true);
        }
    }

    #region Utilities

    public void SelectSteerMethod(int index)
    {
        // Index 1 selects the steering wheel and 2 the accelerometer; any other value, such as 0,
        // turns both off.
        RCC_Settings.Instance.useSteeringWheelForSteering = index == 1 ? true : false;
        RCC_Settings.Instance.useAccelerometerForSteering = index == 2 ? true : false;
        EasySaveManager.SteerInput = index;
    }

    public void TogglePause(bool b)
    {
        // Pausing uses a time scale of 0.01 instead of 0, so game time still moves slowly.
        Time.timeScale = b? 0.01f : 1;
		if (b)
        {
            AdMobController.ShowAds();
        }
        else
        {
            AdMobController.HideAds();
        }
    }

    public void ToggleGameObject(GameObject go)
    {
        go.SetActive(!go.activeSelf);
    }

    public void ChangeScebe(int i)
    {
        SceneManager.LoadScene(i);
    }
    #endregion

    #region Button Dashboard
    //toggle pintu
    public void ToggleBusDoor()
    {
        BusElementAssistant.ToggleDoor();
    }

    public void ToggleTouch(bool b)
    {
        // Leaves the flag equal to b.
        isTouchEmptyArea = b ? true : false;
        if (b)
        {
            // A press records how many touches are down at that moment into RCC_Camera.TouchID; a
            // release leaves it unchanged.
            RCC_Camera.TouchID = Input.touchCount;
        }
    }

    public void UpdatePassengerLabel()
    {
        // Both labels show the same passenger count; ShowResult resets both to 0.
        passengerLabel.text = BusElementAssistant.TotalPassenger.ToString();
        passengerLabel2.text = BusElementAssistant.TotalPassenger.ToString();
    }

    public static void ReverseGearIcon()
    {
        // Flips the gear icon and its text vertically. The sign of y after the flip picks the
        // label: positive shows a green D, negative a red R. Starting from y = 1, one call gives
        // -1 and shows R.
        var scale = Instance.gear.localScale;
        scale.y *= -1;
        Instance.gear.localScale = scale;
        Instance.gearText.rectTransform.localScale = scale;

        Instance.gearText.text = scale.y > 0 ? "D" : "R";
        Instance.gearText.color = scale.y > 0 ? Color.green : Color.red;
    }
    #endregion

    #region Show Panel
    //Show hasil sesudah ganti halte
    void ShowResult()
    {
        // Each result line reads BusElementAssistant; the trip distance, passenger count and
        // income are also added to their saved totals.
        RateManager.Check();
        // Lets a finished ad video double the payout; the result ad button is enabled for that.
        UnityAdsManager.videoFinish += DoubleResult;
        resultIklan.interactable = true;
        int distBonus = BusElementAssistant.DistanceBonus;
        distanceResult.text = BusElementAssistant.TotalDistance.ToString("N2");
        distanceBonusResult.text = distBonus.ToString("N0");
        // The distance is truncated to whole units for the achievement increments.
        GooglePlayGameServices.IncrementAchievement("YOUR_ACHIEVEMENT_ID_JARAK_1X20",(int)BusElementAssistant.TotalDistance);
        GooglePlayGameServices.IncrementAchievement("YOUR_ACHIEVEMENT_ID_JARAK_1X25",(int)BusElementAssistant.TotalDistance);
        GooglePlayGameServices.IncrementAchievement("YOUR_ACHIEVEMENT_ID_JARAK_1X40",(int)BusElementAssistant.TotalDistance);
        // Adds this trip's distance to the saved running distance.
        float tdist = EasySaveManager.Distance;
        tdist += BusElementAssistant.TotalDistance;
        EasySaveManager.Distance = tdist;

        int passBonus = BusElementAssistant.PassengerBonus;
        passengerResult.text = BusElementAssistant.TotalPassenger.ToString();
        passengerBonusResult.text = passBonus.ToString("N0");
        GooglePlayGameServices.IncrementAchievement("YOUR_ACHIEVEMENT_ID_PENUMPANG_1X100",BusElementAssistant.TotalPassenger);
        GooglePlayGameServices.IncrementAchievement("YOUR_ACHIEVEMENT_ID_PENUMPANG_1X150",BusElementAssistant.TotalPassenger);
        GooglePlayGameServices.IncrementAchievement("YOUR_ACHIEVEMENT_ID_PENUMPANG_1X200",BusElementAssistant.TotalPassenger);
        int tpass = EasySaveManager.Passenger;
        tpass += BusElementAssistant.TotalPassenger;
        EasySaveManager.Passenger = tpass;

        int teloBonus = BusElementAssistant.TeloletBonus;
        teloletResult.text = BusElementAssistant.TeloletCount.ToString();
        teloletBonusResult.text = teloBonus.ToString();
        // Resets the saved lasttelolet key to 0 after each result.
        ES2.Save(0, "lasttelolet");

        // The subtotal is the sum of the three bonuses; for example, 120 + 300 + 50 = 470.
        int subt = distBonus + passBonus + teloBonus;
        subTotalLabel.text = subt.ToString();

        // The fine is fixed at 0 here, so total equals subtotal.
        int den = 0;
        dendaResult.text = den.ToString("N0");

        total = subt - den;
        totalLabel.text = total.ToString("N0");

        // Saved income gets the undoubled total; a later doubling changes only the amount paid by
        // CloseResult.
        int tmn = EasySaveManager.Income;
        tmn += total;
        EasySaveManager.Income = tmn;

        // Resets the passenger labels to 0 for the next trip.
        passengerLabel.text = "0";
        passengerLabel2.text = "0";

        resultGO.SetActive(true);
    }

    void DoubleResult()
    {
        // Disables the ad button and unsubscribes, so one video doubles the total only once; for
        // example, 470 becomes 940.
        resultIklan.interactable = false;
        total *= 2;
        totalLabel.text = total.ToString("N0");

        UnityAdsManager.videoFinish -= DoubleResult;
    }

    public void CloseResult()
    {
        // Unsubscribes in case no video finished, then pays the total, raises OnContinue, hides
        // the panel and starts the next trip.
        UnityAdsManager.videoFinish -= DoubleResult;
        MoneyManager.GetMoney(total);
		if (OnContinue != null)
        {
            OnContinue();
        }
        resultGO.SetActive(false);
        GameManager.StartTrip();
    }

    //tilang
    public void ShowTilang()
    {
        // A finished video or a successful BayarTilang both end the Tilang through HideTilang.
        UnityAdsManager.videoFinish += HideTilang;
        // The ad option appears only when an ad is available.
        if (UnityAdsManager.IsAvailable)
        {
            tilangAds.SetActive(true);
        }
        else
        {
            tilangAds.SetActive(false);
        }
        // The fine comes from the PlayerPrefs key DendaTilang (default 1000); BayarTilang reads
        // the same key, so the shown and charged amounts match.
        tilangLabel.text = PlayerPrefs.GetInt("DendaTilang",1000).ToString("N0");
        tilangGO.SetActive(true);
    }

    public void HideTilang()
    {
        tilangGO.SetActive(false);
        // Gives control back to the vehicle, tells GameManager the Tilang has ended, and
        // unsubscribes from the video event.
        BusElementAssistant.Vehicle.canControl = true;
        GameManager.EndTilang();
        UnityAdsManager.videoFinish -= HideTilang;
    }

    public void BayarTilang()
    {
        // If UseMoney returns false, the panel stays open.
        if (MoneyManager.UseMoney(PlayerPrefs.GetInt("DendaTilang",1000)))
        {
            HideTilang();
        }
        
    }

    public void ShowEmptyFuel()
    {
        //empty fuel ads
        UnityAdsManager.videoFinish += HideEmptyFuel;
        // The empty-fuel panel uses tilangAds as its ad option.
        if (UnityAdsManager.IsAvailable)
        {
            tilangAds.SetActive(true);
        }
        else
        {
            tilangAds.SetActive(false);
        }

        // Stops the bus with full brake, cut gas and control off until HideEmptyFuel runs.
        BusElementAssistant.Vehicle.brakeInput = 1;
        BusElementAssistant.Vehicle.cutGas = true;
        BusElementAssistant.Vehicle.canControl = false;
        // The price covers 15 percent of tank capacity plus 20 percent, truncated twice. A base
        // price of 1000 becomes 1200, and 999 becomes 1198.
        float neededFuel = BusElementAssistant.GetCapacityByPercentage(.15f);
        emptyFuelPrice = (int)SPBUManager.GetPrice(neededFuel);
        emptyFuelPrice = (int)(emptyFuelPrice + (emptyFuelPrice * 0.2f));
        Debug.Log(emptyFuelPrice);
        emptyFuelPriceLabel.text = emptyFuelPrice.ToString("N0");
        emptyFuelGo.SetActive(true);
    }

    public void BuyEmptyFuel()
    {
        // Too little money keeps the panel and the empty tank.
        if (MoneyManager.UseMoney(emptyFuelPrice))
            HideEmptyFuel();
    }

    public void HideEmptyFuel()
    {
        // Either path, video or payment, refills the same 15 percent of capacity that was priced.
        BusElementAssistant.Fuel += BusElementAssistant.GetCapacityByPercentage(.15f);
        GameManager.EndEmptyFuel();
        BusElementAssistant.Vehicle.canControl = true;
        emptyFuelGo.SetActive(false);
        UnityAdsManager.videoFinish -= HideEmptyFuel;
    }
    #endregion

    #region Extra Button
    public void ToggleWiper()
    {
        BusElementAssistant.ToggleWiper();
    }

    public void ToggleTree()
    {
        if (OnTreeToggle != null) OnTreeToggle();
    }

    public void TogglePowerButton()
    {
        // After a 1.5 second wait, the button image is chosen from the engine state at that
        // moment.
        StartCoroutine("TogglePowerButtonImage");
    }

    IEnumerator TogglePowerButtonImage()
    {
        yield return new WaitForSeconds(1.5f);
        Debug.Log(BusElementAssistant.Vehicle.engineRunning);
        // A running engine shows powerOff and a stopped engine shows powerOn.
        if (BusElementAssistant.Vehicle.engineRunning)
        {
            powerBtnImg.sprite = powerOff;
        }
        else
        {
            powerBtnImg.sprite = powerOn;
        }
    }

    public void ToggleDashboardUI()
    {
        // Any multiplier other than -1, such as 1, becomes -1, plays DashboardUI from normalized
        // time 0.5 and hides the driver indicator. A multiplier of -1 becomes 1, plays from 0.25
        // and shows the indicator.
        float sign = dashboardAnim.GetFloat("FloatMultiplier") != -1 ? -1 : 1;
        float value = sign == 1 ? .25f : .5f;
        dashboardAnim.SetFloat("FloatMultiplier", sign);
        dashboardAnim.Play("DashboardUI", 0, value);
        if (sign == 1)
        {
            supirIndicatorGO.SetActive(true);
        }
        else
        {
            supirIndicatorGO.SetActive(false);
        }
    }

    public void ToggleHUDVisibility()
    {
        // Starting from index 0, successive calls set alpha to 0.5, 0.0, then 1.0, and the cycle
        // repeats.
        visibilityIndex = ++visibilityIndex % hudVisibility.Length;
        hudGroup.alpha = hudVisibility[visibilityIndex];
    }

    #region AI
    void ShowAIRemoval(string text)
    {
        // The AI removal panel opens only when an ad is available; otherwise this handler does
        // nothing on the stuck event.
        if (UnityAdsManager.IsAvailable)
        {
            AIManager.AssignAIRemoval();
            aiRemovalAd.SetActive(true);
            aiRemovalText.text = text;
        }
    }

    void HideAIRemoval(string text)
    {
        // Runs on traffic end whether or not the panel was shown.
        AIManager.ResignAIRemoval();
        aiRemovalAd.SetActive(false);
    }
    #endregion

    #region Toll
    void ShowTollPayment()
    {
        UnityAdsManager.videoFinish += HideTollPayment;
        if (UnityAdsManager.IsAvailable)
        {
            tollAds.SetActive(true);
        }
        else
        {
            tollAds.SetActive(false);
        }
        // The toll comes from the PlayerPrefs key BiayaToll (default 500), the same key BayarToll
        // charges.
        tollLabel.text = PlayerPrefs.GetInt("BiayaToll", 500).ToString("N0");
        tollPaymentGo.SetActive(true);
    }

    void HideTollPayment()
    {
        // For either a finished video or a payment, tells GameManager the toll is paid, closes the
        // panel and unsubscribes.
        GameManager.PaidTollPayment();
        tollPaymentGo.SetActive(false);
        UnityAdsManager.videoFinish -= HideTollPayment;
    }

    public void BayarToll()
    {
        if(MoneyManager.UseMoney(PlayerPrefs.GetInt("BiayaToll", 500)))
        {
            HideTollPayment();
        }
    }
    #endregion
    #endregion

    #region Options
    public void SetLowQuality(bool b)
    {
        // Only the toggle that turns on saves the quality and raises OnQualitySet; a toggle
        // turning off does nothing, so a group switch saves once.
        if (b)
        {
            EasySaveManager.Quality = (int)Quality.Low;
            if(OnQualitySet != null)
            {
                OnQualitySet((int)Quality.Low);
            }
        }
    }

    public void SetMediumQuality(bool b)
    {
        if (b)
        {
            EasySaveManager.Quality = (int)Quality.Medium;
            if (OnQualitySet != null)
            {
                OnQualitySet((int)Quality.Medium);
            }
        }
    }

    public void SetHighQuality(bool b)
    {
        if (b)
        {
            EasySaveManager.Quality = (int)Quality.High;
            if (OnQualitySet != null)
            {
                OnQualitySet((int)Quality.High);
            }
        }
    }

    public void SetMute(bool b)
    {
        // Saves the mute state, applies it to AudioController, notifies listeners, then plays
        // Button_OK.
        EasySaveManager.Mute = b;
        AudioController.MuteSound(EasySaveManager.Mute);
        if (OnMute != null) OnMute(b);
        AudioController.Play("Button_OK");
    }

    public void SetSpion(bool b)
    {
        // Only saves the setting; nothing here applies it.
        EasySaveManager.Spion = b;
    }
    #endregion
}
