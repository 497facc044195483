/*
 * Plays the wiper up and down sounds only while the camera is in FPS mode.
 */
using UnityEngine;

public class WiperSound : MonoBehaviour
{
    public void WiperUp()
    {
        if (RCC_Camera.MODE == RCC_Camera.CameraMode.FPS)
        {
            AudioController.Play("Wiper_Up");
        }
    }

    public void WiperDown()
    {
        if (RCC_Camera.MODE == RCC_Camera.CameraMode.FPS)
        {
            AudioController.Play("Wiper_Down");
        }
    }
}
