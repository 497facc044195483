/*
 * Asks Android's package manager, through the current Unity activity, for the given package's
 * launch intent. A package that has one counts as installed; a thrown exception is logged and
 * counts as not installed.
 */
using UnityEngine;

public class CheckAppInstalled
{
    public static bool IsAppInstalled(string bundleID)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (System.Exception e)
        {
            Debug.Log("exception" + e.Message);
        }

        if (launchIntent == null) return false;
        return true;
    }

}
