/*
 * Shows the string for the current language on the attached text component, updating while
 * enabled. localizedText needs one entry per language index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizedText : MonoBehaviour
{
    TextMeshProUGUI label;
    TextMeshPro labelB;
    Text labelC;
    public string[] localizedText;

    void Awake()
    {
        label = GetComponent<TextMeshProUGUI>();
        labelB = GetComponent<TextMeshPro>();
        labelC = GetComponent<Text>();
    }

    /// <summary>
    /// Applies the current language first, because changes made while disabled were never received.
    /// </summary>
    void OnEnable()
    {
        SetText(LocalizationManager.Localization);
        LocalizationManager.onLocalizationChanged += SetText;
    }

    void OnDisable()
    {
        LocalizationManager.onLocalizationChanged -= SetText;
    }

    public void SetText(int index)
    {
        // When several text components are present, only the first found in this order is updated.
        if (label)
            label.text = localizedText[index];
        else if (labelB)
            labelB.text = localizedText[index];
        else if (labelC)
            labelC.text = localizedText[index];
    }
}
