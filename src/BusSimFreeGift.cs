/*
 * Shows the free gift's redeem feedback. While a gift is available the icon animates and the timer
 * is hidden; otherwise the timer shows. Redeeming credits giftAmount to MoneyManager and shows a
 * "+amount" label for 0.667 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusSimFreeGift : FreeGift
{
    public GameObject timerGO;

    public RectTransform freeGiftIcon;
    public Animator anim;
    public Text value;

    #region Monobehavior
    #endregion

    #region Helper
    protected override void ToggleFreeGift(bool b)
    {
        base.ToggleFreeGift(b);

        if (b)
        {
            anim.enabled = true;
            timerGO.SetActive(false);
        }
        else
        {
            anim.enabled = false;
            timerGO.SetActive(true);
            // Clears any rotation left on the icon once its animator stops.
            freeGiftIcon.localRotation = Quaternion.identity;
        }
    }

    public override void RedeemGift()
    {
        base.RedeemGift();
        value.text = "+" + giftAmount;
        value.gameObject.SetActive(true);
        MoneyManager.GetMoney(giftAmount);
        
        Invoke("DisableText", 0.667f);

    }

    void DisableText()
    {
        value.gameObject.SetActive(false);
    }
    #endregion

    #region Coroutine
    #endregion
}
