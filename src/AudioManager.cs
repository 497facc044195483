/*
 * Keeps one audio object alive across scene loads; a later copy destroys itself in Awake, and Play
 * passes a sound id to AudioController.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager _Instance;

    void Awake()
    {
        if (_Instance != null && _Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            _Instance = this;

            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }
    }
    public void Play(string id)
    {
        AudioController.Play(id);
    }
}
