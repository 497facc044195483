/*
 * A traffic light that counts down once per second while enabled and shows either red or green
 * lights. The yellow lights come on in the last second, and the collider object is active only
 * while red. isRed holds the phase, and lightDuration holds the seconds left in it.
 */
using UnityEngine;

public class TrafficLamp : MonoBehaviour
{
    public GameObject collider;
    public GameObject[] redLights, yellowLights, greenLights;

    public float redLightDuration;
    public float greenLightDuration;

    public float lightDuration;
    public float startCountDown;

    public bool isRed;
    public bool isCountDown;

    public TextMesh debugLabel;

    public bool canCount = true;


    private void Start()
    {
        SetLight();
        SetTrafficLight();

        // A positive startCountDown replaces only the length of the first phase.
        if (startCountDown > 0)
        {
            lightDuration = startCountDown;
        }
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so this first call uses the serialized isRed.
        SetCollider(isRed);
        InvokeRepeating("CountDown", 1, 1);
    }

    private void OnDisable()
    {
        CancelInvoke("CountDown");
    }

    void CountDown()
    {
        // Both flags must be set; otherwise the count stays at its current value.
        if (!canCount) return;
        if (isCountDown)
        {
            lightDuration--;
            // Example with greenLightDuration 10: ticks bring it down to 1, which lights yellow,
            // and the next tick reaches 0, turns red and loads redLightDuration.
            if (lightDuration <= 0)
            {
                ToggleLight();
                SetLight();
            }
            else if (lightDuration < 2)
            {
                // The first yellow light stands for all of them, so the set is switched on only
                // once per phase.
                if (!yellowLights[0].activeSelf)
                {
                    for (int i = 0; i < yellowLights.Length; i++)
                    {
                        yellowLights[i].SetActive(true);
                    }
                }
            }
        }
    }

    void SetLight()
    {
        if (!isRed)
        {
            lightDuration = greenLightDuration;
        }
        else
        {
            lightDuration = redLightDuration;
        }
    }

    void ToggleLight()
    {
        isRed = !isRed;
        SetTrafficLight();
        SetCollider(isRed);

    }

    void SetTrafficLight()
    {
        // Uses the length of redLights to index the green and yellow arrays too, so those need at
        // least as many elements.
        for (int i = 0; i < redLights.Length; i++)
        {
            redLights[i].SetActive(isRed);
            greenLights[i].SetActive(!isRed);
            yellowLights[i].SetActive(false);
        }
    }

    void SetCollider(bool b)
    {
        collider.SetActive(b);

        if (debugLabel)
        {
            debugLabel.text = b ? "Merah" : "Hijau";
        }
    }

}
