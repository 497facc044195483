/*
 * Switches a lamp on sky and weather events. It starts lit only at night, SetLight lights it at
 * night or in rain, and OnAlmost lights it unless it is already night. Handlers are removed on
 * disable, so inactive lamps ignore the events.
 */
using UnityEngine;

public class StreetLamp : MonoBehaviour {

    public GameObject lamp;

    private void OnEnable()
    {
        SkyManager.OnAlmost += ToggleLight;
        SkyManager.OnNight += SetLight;
        SkyManager.OnDay += SetLight;
        WeatherManager.OnRaining += SetLight;
        WeatherManager.OnSunny += SetLight;

        // The initial state looks only at the time of day, not at rain.
        if (SkyManager.TimeState == eDAY_STATE.NIGHT)
        {
            lamp.SetActive(true);
        }
        else
        {
            lamp.SetActive(false);
        }
    }

    private void OnDisable()
    {
        SkyManager.OnAlmost -= ToggleLight;
        SkyManager.OnNight -= SetLight;
        SkyManager.OnDay -= SetLight;
        WeatherManager.OnRaining -= SetLight;
        WeatherManager.OnSunny -= SetLight;
    }


    #region Command/Request
    void ToggleLight()
    {
        // For example, OnAlmost before night gives true and lights the lamp, while OnAlmost during
        // night turns it off.
        bool b = true;
        if (SkyManager.TimeState == eDAY_STATE.NIGHT)
        {
            b = false;
        }
        lamp.SetActive(b);
    }

    void SetLight()
    {
        bool b = false;
        if (SkyManager.TimeState == eDAY_STATE.NIGHT || WeatherManager.IsRaining)
        {
            b = true;
        }
        lamp.SetActive(b);
    }
    #endregion
}
