using UnityEngine;

public enum eDAY_STATE
{
    DAY,
    NIGHT
}

/// <summary>
/// Day and night cycle. After dayDuration the sky blends to night over transitionDuration, one
/// SetTransition step every refreshRate seconds; after nightDuration it blends back to day.
/// OnAlmost fires once a transition is past 70%, then OnNight or OnDay when it ends.
/// </summary>
public class SkyManager : MonoBehaviour
{
    #region Attributes

    public static eDAY_STATE TimeState;

    public Material sky;
    public Material spriteMat;
    public Color spriteNightColor = new Color(.3f, .3f, .45f);
    public Color nightAmbient = new Color(.1f, .1f, .15f);

    public float dayDuration = 300;
    public float nightDuration = 180;
    public float transitionDuration = 30;
    public float refreshRate = .1f;

    /// <summary>
    /// True while a day/night transition runs.
    /// </summary>
    protected bool isCalculate;
    protected float blend;
    protected float targetBlend;
    protected float transitionMultiplier = 1;
    protected Color targetAmbient;
    protected Color targetSpriteColor;
    protected bool almostFinish;

    private Color dayAmbient;
    private Color spriteDayColor;

    #endregion

    #region Events

    public delegate void OnDayChangedEventListener();
    public static event OnDayChangedEventListener OnAlmost, OnNight, OnDay;

    #endregion

    #region Messages

    protected virtual void Awake()
    {
        // Every road session starts in daylight.
        TimeState = eDAY_STATE.DAY;
        blend = 0;
    }

    protected virtual void Start()
    {
        // The day look is the one the scene starts with.
        dayAmbient = RenderSettings.ambientLight;
        spriteDayColor = spriteMat.color;
        sky.SetFloat("_Blend", blend);
        Invoke("ChangeTime", dayDuration);
    }

    protected virtual void Update()
    {
        if (isCalculate)
        {
            sky.SetFloat("_Blend", blend);
        }
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Starts the transition to the other time of day: the blend goes to 1 for night, 0 for day.
    /// </summary>
    protected void ChangeTime()
    {
        bool toNight = TimeState == eDAY_STATE.DAY;
        targetBlend = toNight ? 1 : 0;
        transitionMultiplier = toNight ? 1 : -1;
        targetAmbient = toNight ? nightAmbient : dayAmbient;
        targetSpriteColor = toNight ? spriteNightColor : spriteDayColor;
        almostFinish = false;
        isCalculate = true;
        InvokeRepeating("SetTransition", refreshRate, refreshRate);
    }

    protected virtual void SetTransition()
    {
        blend = Mathf.Clamp(blend + (refreshRate / transitionDuration * transitionMultiplier), 0, 1);
        RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, targetAmbient, refreshRate * 2.5f / transitionDuration);
        spriteMat.color = Color.Lerp(spriteMat.color, targetSpriteColor, refreshRate * 2.5f / transitionDuration);
        if (blend == targetBlend)
        {
            CancelInvoke("SetTransition");
            FinishTransition();
        }
        // Progress is how far the blend has moved from where it started, 1 - targetBlend.
        else if (Mathf.Abs(blend - (1 - targetBlend)) > .7f && !almostFinish)
        {
            SetAlmost();
        }
    }

    protected void SetAlmost()
    {
        almostFinish = true;
        if (OnAlmost != null) OnAlmost();
    }

    /// <summary>
    /// Settles the look on its target, sets TimeState, raises OnNight or OnDay and schedules the
    /// next change.
    /// </summary>
    protected void FinishTransition()
    {
        isCalculate = false;
        sky.SetFloat("_Blend", blend);
        RenderSettings.ambientLight = targetAmbient;
        spriteMat.color = targetSpriteColor;
        if (targetBlend == 1)
        {
            TimeState = eDAY_STATE.NIGHT;
            Invoke("ChangeTime", nightDuration);
            if (OnNight != null) OnNight();
        }
        else
        {
            TimeState = eDAY_STATE.DAY;
            Invoke("ChangeTime", dayDuration);
            if (OnDay != null) OnDay();
        }
    }

    #endregion
}
