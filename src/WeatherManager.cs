/*
 * Adds rain on top of SkyManager's day cycle. A quality above 0 schedules ToggleWeather for 60
 * seconds later. When it is dry, the toggle turns cloudy, and Update then eases the sky blend,
 * sprite color and ambient light toward the rain values until the ambient is close, after which
 * SetRainy spawns rain on the vehicle. Raining counts down a random duration, eases back to the
 * colors saved when the clouds started, and then SetSunny removes the rain and schedules the next
 * toggle 300 to 599 seconds later. While IsRaining is true, SetTransition skips the day cycle.
 */
using UnityEngine;

public class WeatherManager : SkyManager
{

    #region Attributes

    /// <summary>
    /// Static, so it is shared and other code can read it; SetCloudy sets it and SetSunny clears
    /// it.
    /// </summary>
    public static bool IsRaining;
    public Light sceneLighting;
    private float defaultSceneLightingIntensity;

    public float cloudyTransitionSpeed = .1f;
    public float rainDuration;
    public int rainDurationMin = 30;
    public int rainDurationMax = 60;
    public int sunnyTransitionDuration = 20;
    /// <summary>
    /// Per-second factor for the rain lerps; SetCloudy sets it to cloudyTransitionSpeed.
    /// </summary>
    private float transitionSpeed = 1;

    /// <summary>
    /// The ambient and sprite colors captured when the clouds start; Raining eases back to them.
    /// </summary>
    private Color lastAmbient;
    private Color lastSpriteColor;
    public Color rainAmbientColor = new Color(.2f, .2f, .2f);

	public ParticleController rainPrefab;
    public ParticleController rain;
    public GameObject rainWindow;

    /// <summary>
    /// The sky _Blend value used during rain; each toggle starts it from the day-cycle blend.
    /// </summary>
    private float weatherBlend;
    /// <summary>
    /// Stays false until QualityCheck receives a quality above 0; while it is false, ToggleWeather
    /// does nothing.
    /// </summary>
    private bool canRain;
    private Animator anim;

    #endregion

    #region Events

    public static event OnDayChangedEventListener OnRaining, OnSunny;

    #endregion

    #region Messages

    protected virtual void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
    }

    void OnEnable()
    {
        UIManager.OnQualitySet += QualityCheck;
    }

    void OnDisable()
    {
        UIManager.OnQualitySet -= QualityCheck;
    }

    protected virtual void Start()
    {
        base.Start();
        defaultSceneLightingIntensity = sceneLighting.intensity;
		// Creates the pool that SetRainy spawns rain from, so it must run before any rain.
		rainPrefab.CreatePool ();
    }
		
    protected override void Update()
    {
        // Outside a transition, only the rain countdown runs, and only while it is raining.
        if (!isCalculate) 
        {
            if (IsRaining)
            {
                Raining();
            }
            return;
        }
        if (IsRaining)
        {
            // Each frame closes a fraction deltaTime * transitionSpeed of the gap; at speed 0.1
            // and 60 fps, that is about 0.17 percent per frame.
            weatherBlend = Mathf.Lerp(weatherBlend, 1, Time.deltaTime * transitionSpeed);
            spriteMat.color = Color.Lerp(spriteMat.color, spriteNightColor, Time.deltaTime * transitionSpeed);
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, rainAmbientColor, Time.deltaTime * transitionSpeed);
            // The transition ends once ambient red is less than 0.1 above the rain color; for
            // example, red 0.29 against 0.2 passes.
            if (RenderSettings.ambientLight.r - rainAmbientColor.r < .1f)
            {
                isCalculate = false;
                SetRainy();
            }
            sky.SetFloat("_Blend", weatherBlend);
        }
    }

    #endregion

    #region Utilities

    void QualityCheck(int q)
    {
        // Quality 0 stops rain. Any higher quality cancels a pending toggle and restarts the 60
        // second timer.
        canRain = q > 0 ? true : false;

        if (canRain)
        {
            CancelInvoke("ToggleWeather");
            Invoke("ToggleWeather", 60);
        }
    }

    protected override void SetTransition()
    {
        // Day-cycle blending pauses while it rains, so the rain colors are not overwritten.
        if (IsRaining)
        {
            return;
        }

        // Each call adds refreshRate / transitionDuration * transitionMultiplier, clamped to 0..1;
        // for example, 0.1 / 10 * 1 adds 0.01.
        blend = Mathf.Clamp(blend + (refreshRate / transitionDuration * transitionMultiplier), 0, 1);
        sky.SetFloat("_Blend", blend);
        RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, targetAmbient, refreshRate * 2.5f / transitionDuration);
        spriteMat.color = Color.Lerp(spriteMat.color, targetSpriteColor, refreshRate * 2.5f / transitionDuration);
        // Reaching targetBlend cancels the repeating SetTransition call and finishes. Otherwise,
        // once blend is more than 0.7 away from 1 - targetBlend, SetAlmost runs unless
        // almostFinish is set.
        if (blend == targetBlend)
        {
            CancelInvoke("SetTransition");
            FinishTransition();
        }
        else if (Mathf.Abs(blend - (1 - targetBlend)) > .7f && !almostFinish)
        {
            SetAlmost();
        }
    }

    public void ToggleWeather()
    {
        if (!canRain)
            return;

        // Rain blending starts from the current day-cycle blend.
        weatherBlend = blend;
        if (IsRaining)
        {
            SetSunny();
        }
        else
        {
            SetCloudy();
        }
    }

    void SetCloudy()
    {
        lastAmbient = RenderSettings.ambientLight;
        lastSpriteColor = spriteMat.color;
        transitionSpeed = cloudyTransitionSpeed;
        // The scene light stays off for the whole rain; SetSunny restores it.
        sceneLighting.intensity = 0;
        isCalculate = true;
        IsRaining = true;
        // The first thunder comes 5 to 9 seconds later (integer Range excludes the max).
        // SetThunder then reschedules itself every 15 to 19 seconds until SetSunny cancels it.
        Invoke("SetThunder", Random.Range(5, 10));
    }

    void SetRainy()
    {
        AudioController.Play("Rain");
        // Rain is spawned from the pool and parented to the vehicle at a fixed local offset, so it
        // follows the bus.
        Vector3 pos = new Vector3(0, 10, 5.5f);
        rain = rainPrefab.Spawn();
		rain.transform.parent = BusElementAssistant.Vehicle.transform;
		rain.transform.localPosition = pos;
		rain.transform.rotation = Quaternion.identity;
        rainWindow.SetActive(true);
        // Integer Range gives a whole number of seconds, from rainDurationMin to rainDurationMax -
        // 1.
        rainDuration = Random.Range(rainDurationMin, rainDurationMax);
        if (OnRaining != null) OnRaining();
    }

    void SetThunder()
    {
        var invokeDur = Random.Range(15, 20);
        Invoke("SetThunder", invokeDur);
        anim.Play("Thunder",0,.1f);
        AudioController.Play("Thunder");
    }

    void Raining()
    {
        if (rainDuration > 0)
        {
            rainDuration -= Time.deltaTime;
        }
        else
        {
            weatherBlend = Mathf.Lerp(weatherBlend, blend, Time.deltaTime * transitionSpeed);
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, lastAmbient, Time.deltaTime * transitionSpeed);
            spriteMat.color = Color.Lerp(spriteMat.color, lastSpriteColor, Time.deltaTime * transitionSpeed);

            // Ends once ambient red is within 0.1 below the saved color, then switches to sunny.
            if (lastAmbient.r - RenderSettings.ambientLight.r < .1f)
            {
                CancelInvoke("Raining");
                SetSunny();
            }
            sky.SetFloat("_Blend", weatherBlend);
        }
    }

    void SetSunny()
    {
        AudioController.Stop("Rain");
        CancelInvoke("SetThunder");
        sceneLighting.intensity = defaultSceneLightingIntensity;
        // Disable is virtual; for a RainParticleController it fades the emission to 0 before
        // recycling.
        if (rain != null)
        {
			rain.Disable ();
        }
        rainWindow.SetActive(false);
        IsRaining = false;
        // Schedules the next weather toggle 300 to 599 seconds later.
        Invoke("ToggleWeather", Random.Range(300, 600));
        if (OnSunny != null) OnSunny();
    }

    #endregion

}
