/*
 * Ties the banner and a stuck-in-traffic video offer to a trigger zone. Entering the zone enables
 * the offer and shows the banner, and leaving it disables both. OfferVideoAd and HideVideoAd pass
 * the localized message to GameManager.
 */
using UnityEngine;

public class AdOffer : TriggerCheckSpeed
{
    /// <summary>
    /// Holds one message per localization index, and LocalizationManager.Localization picks the
    /// entry, so there must be an element for every index it can take.
    /// </summary>
    public string[] text;

    public bool canOffer = true;

    public bool showBanner = true;

    #region Collision
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        canOffer = true;
        if (showBanner)
        {
            VeltaRo.AdMobController.ShowAds();
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        canOffer = false;
        if (showBanner)
        {
            VeltaRo.AdMobController.HideAds();
        }
    }
    #endregion

    #region Command/Request
    protected override void SpeedBelowThreshold()
    {
        base.SpeedBelowThreshold();
        Invoke("CheckBusSpeed", checkIteration);
    }

    public void OfferVideoAd()
    {
        if (canOffer)
        {
            GameManager.StartTrafficStuck(text[LocalizationManager.Localization]);
        }
    }

    public void HideVideoAd()
    {
        GameManager.EndTrafficStuck(text[LocalizationManager.Localization]);
    }
    #endregion
}
