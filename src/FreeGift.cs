/*
 * Runs a three-hour cooldown for a free gift button. The time of the last redeem is saved as a
 * string under the key "FreeGift" and reloaded in Start. While the object is enabled,
 * CalculateTime ticks once per second, updating the countdown label until the cooldown ends and
 * the button becomes interactable. When no time was saved, lastGift keeps its default value, so
 * the remaining time is negative and the first tick enables the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FreeGift : MonoBehaviour {

    public static FreeGift Instance;

    private DateTime lastGift;
    private TimeSpan giftTimer = new TimeSpan(3, 0, 0);

    public Text countDown;
    public Button giftBtn;

    public int giftAmount;

    private string key = "FreeGift";

    public static long TimeLeft
    {
        get
        {
            // Seconds left in the cooldown, read from the saved time; negative once it has passed.
            DateTime t = DateTime.Parse(ES2.Load<string>(Instance.key));
            TimeSpan s = DateTime.Now - t;

            return (long)(Instance.giftTimer - s).TotalSeconds;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        if (ES2.Exists(key))
        {
            lastGift = DateTime.Parse(ES2.Load<string>(key));
        }
        else
        {
            ToggleFreeGift(true);
        }
    }

    private void OnEnable()
    {
        ToggleFreeGift(false);
        // The button starts disabled and only the timer turns it back on.
        InvokeRepeating("CalculateTime", 0, 1);
    }

    private void OnDisable()
    {
        CancelInvoke("CalculateTime");
    }

    protected virtual void ToggleFreeGift(bool b)
    {
        giftBtn.interactable = b;
    }

    public virtual void RedeemGift()
    {
        lastGift = DateTime.Now;
        // Saving before restarting the timer keeps the cooldown across restarts.
        ES2.Save(lastGift.ToString(), key);
        ToggleFreeGift(false);
        InvokeRepeating("CalculateTime", 0, 1);
    }

    void CalculateTime()
    {
        DateTime now = DateTime.Now;
        TimeSpan t = now - lastGift;
        TimeSpan s = giftTimer - t;

        if (s.TotalSeconds <= 0)
        {
            ToggleFreeGift(true);
            CancelInvoke("CalculateTime");
        }
        else
        {
            // Example: 1:20:05 elapsed leaves 1:39:55, shown as "01:39:55".
            countDown.text = string.Format("{0:00}:{1:00}:{2:00}", Mathf.Clamp(s.Hours, 0, 23), Mathf.Clamp(s.Minutes, 0, 59), Mathf.Clamp(s.Seconds, 0, 59));
        }
    }
}
