/*
 * Keeps this object's AudioSource in step with the mute setting. Start applies the saved mute
 * state, and while the object is enabled each UIManager.OnMute event sets the volume to 0 or 1.
 */
using UnityEngine;

public class AudioBehaviour : MonoBehaviour
{
    AudioSource audio;

    void Awake()
    {
        audio = GetComponent<AudioSource>();
    }

    void Start()
    {
        Mute(EasySaveManager.Mute);
    }

    void OnEnable()
    {
        UIManager.OnMute += Mute;
    }

    void OnDisable()
    {
        UIManager.OnMute -= Mute;
    }

    void Mute(bool b)
    {
        audio.volume = b ? 0 : 1;
    }
}
