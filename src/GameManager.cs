/*
 * A static event hub: callers invoke the Start and End methods and every listener subscribed to
 * the matching event is notified, with no state kept between calls apart from the terminal field.
 * Tilang, empty fuel and toll payment each wrap the generic transaction events, raising
 * OnTransactionStart before their own start event and OnTransactionEnd before their own end event,
 * so a listener on the transaction pair hears all three. Traffic events carry a text argument.
 */
using UnityEngine;
public class GameManager : MonoBehaviour
{
    #region Event Handler
    public delegate void OnTransactionEventHandler();
    public delegate void OnTripEventHandler();
    public delegate void OnTilangEventHandler();
    public delegate void OnFuelEventHandler();
    public delegate void OnTrafficEventHandler(string text);
    #endregion

    #region Event At Start
    public static event OnTransactionEventHandler OnTransactionStart;
    public static event OnTransactionEventHandler OnTollPaymentStart;

    public static event OnTripEventHandler OnTripStart;

    public static event OnTilangEventHandler OnTilangStart;

    public static event OnFuelEventHandler OnEmptyFuelStart;
    #endregion

    #region Event At End
    public static event OnTransactionEventHandler OnTransactionEnd;
    public static event OnTransactionEventHandler OnTollPaymentEnd;

    public static event OnTripEventHandler OnTripEnd;

    public static event OnTilangEventHandler OnTilangEnd;

    public static event OnFuelEventHandler OnEmptyFuelEnd;

    public static event OnTrafficEventHandler OnTrafficStuck;
    public static event OnTrafficEventHandler OnTrafficEnd;
    #endregion

    void OnEnable()
    {
        // Hides AdMob ads whenever this component is enabled.
        VeltaRo.AdMobController.HideAds();
    }

    public static void StartTransaction()
    {
        // The null test skips the call when nothing is subscribed; invoking a null event would
        // throw NullReferenceException.
        if (OnTransactionStart != null)
            OnTransactionStart();
    }

    public static void EndTransaction()
    {
        if (OnTransactionEnd != null)
            OnTransactionEnd();
    }

    public static void EndTrip()
    {
        if (OnTripEnd != null)
            OnTripEnd();
    }

    public static void StartTrip()
    {
        if (OnTripStart != null)
            OnTripStart();
    }

    public static void StartTilang()
    {
        // Listeners see the generic transaction start before the tilang start.
        StartTransaction();
        if (OnTilangStart != null)
            OnTilangStart();
    }

    public static void EndTilang()
    {
        EndTransaction();
        if (OnTilangEnd != null)
            OnTilangEnd();
    }

    public static void StartEmptyFuel()
    {
        StartTransaction();
        if (OnEmptyFuelStart != null)
            OnEmptyFuelStart();
    }

    public static void EndEmptyFuel()
    {
        EndTransaction();
        if (OnEmptyFuelEnd != null)
            OnEmptyFuelEnd();
    }

    /// <summary>
    /// text is the empty string when the caller omits it.
    /// </summary>
    public static void StartTrafficStuck(string text = "")
    {
        if (OnTrafficStuck != null)
            OnTrafficStuck(text);
    }

    public static void EndTrafficStuck(string text = "")
    {
        if (OnTrafficEnd != null)
            OnTrafficEnd(text);
    }

    public static void StartTollPayment()
    {
        StartTransaction();
        if (OnTollPaymentStart != null)
            OnTollPaymentStart();
    }

    /// <summary>
    /// Closes the payment begun by StartTollPayment; nothing here checks that one was started.
    /// </summary>
    public static void PaidTollPayment()
    {
        EndTransaction();
        if (OnTollPaymentEnd != null)
            OnTollPaymentEnd();
    }

    /// <summary>
    /// Static, so every reader shares one value, which outlives scene loads until it is reassigned.
    /// </summary>
    public static PassengerWaypoint terminal;
}
