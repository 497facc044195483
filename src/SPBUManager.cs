using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fuel station's panel: the engine button PomBehaviour listens on, the warning shown while
/// the bus waits at the pump, and the fill-up with its price.
/// </summary>
public class SPBUManager : MonoBehaviour
{
    public static SPBUManager _Instance;

    public Button engineButton;
    public GameObject warningGO;
    public GameObject amountGO;
    public TextMeshProUGUI amountLabel;
    public TextMeshProUGUI priceLabel;

    public float pricePerLitre = 20;

    public static Button EngineButton
    {
        get
        {
            return _Instance.engineButton;
        }
    }

    private void Awake()
    {
        _Instance = this;
    }

    public static void ShowWarning(bool b)
    {
        _Instance.warningGO.SetActive(b);
    }

    /// <summary>
    /// Shows the litres the tank lacks and what they cost.
    /// </summary>
    public static void ShowAmount()
    {
        float lack = BusElementAssistant.MaxFuel - BusElementAssistant.Fuel;
        _Instance.amountLabel.text = lack.ToString("N2");
        _Instance.priceLabel.text = ((int)GetPrice(lack)).ToString("N0");
        _Instance.amountGO.SetActive(true);
    }

    public static float GetPrice(float litres)
    {
        return litres * _Instance.pricePerLitre;
    }

    /// <summary>
    /// The fill-up button: pays the price of the missing litres and fills the tank. When the money
    /// is short nothing changes and the panel stays.
    /// </summary>
    public void FillUp()
    {
        float lack = BusElementAssistant.MaxFuel - BusElementAssistant.Fuel;
        if (MoneyManager.UseMoney((int)GetPrice(lack)))
        {
            BusElementAssistant.Fuel = BusElementAssistant.MaxFuel;
            amountGO.SetActive(false);
        }
    }
}
