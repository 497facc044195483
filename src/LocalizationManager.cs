/*
 * Stores the chosen language index in PlayerPrefs, where 0 is English and 1 Bahasa, and notifies
 * listeners after saving so they can read the new value.
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public delegate void ChangeLocalizationEventListener(int index);
    public static event ChangeLocalizationEventListener onLocalizationChanged;

    public static int Localization
    {
        get { return PlayerPrefs.GetInt("Localization", 0); }
        set { PlayerPrefs.SetInt("Localization", value); }
    }

    /// <summary>
    /// Built for toggle callbacks: only a toggle turning on selects English.
    /// </summary>
    public void SetEnglish(bool b)
    {
        if (b)
            SetLocalization(0);
    }

    public void SetBahasa(bool b)
    {
        if (b)
            SetLocalization(1);
    }

    public void SetLocalization(int index)
    {
        Localization = index;
        AudioController.Play("Button_OK");

        if (onLocalizationChanged != null)
            onLocalizationChanged(index);
    }

    public void ToggleLocalization()
    {
        int temp = Localization;
        // With two languages this flips the index: 0 becomes 1 and 1 becomes 0.
        temp = (temp + 1) % 2;
        SetLocalization(temp);
    }
}
