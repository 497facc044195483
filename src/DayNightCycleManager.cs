/*
 * Turns the attached light by daySpeed each frame and scales sun intensity and scene ambient
 * intensity by how far the light points downward.
 */
using UnityEngine;

public class DayNightCycleManager : MonoBehaviour
{
    private Light sun;

    public Vector3 daySpeed;

    public float minIntensity;
    public float maxIntensity;
    public float minPoint;

    public float minAmbient;
    public float maxAmbient;

    private Material sky;

    private bool invokeNight;

    private void Awake()
    {
        sun = GetComponent<Light>();
        sky = RenderSettings.skybox;
    }

    private void Update()
    {
        sun.transform.Rotate(daySpeed);
        var adjust = 1.0f - minPoint;
        var dot = Vector3.Dot(sun.transform.forward, Vector3.down);
        // The dot is 1 with the light straight down and is remapped so minPoint gives 0 and 1
        // gives 1; minPoint 0.2 and dot 0.6 give 0.5, the middle of the intensity range.
        var dif = Mathf.Clamp01((dot - minPoint) / adjust);

        var delta = (maxIntensity - minIntensity) * dif + minIntensity;

        sun.intensity = delta;

        adjust = 1.0f - minAmbient;
        // The ambient step uses minAmbient both as the dot threshold and as the lowest output.
        dif = Mathf.Clamp01((dot - minAmbient) / adjust);

        delta = (maxAmbient - minAmbient) * dif + minAmbient;

        RenderSettings.ambientIntensity = delta;
    }

    private void SetAtmosphereThickness(float value)
    {
        sky.SetFloat("_AtmosphereThickness", value);
    }
}
