/*
 * Holds the two materials and three text fields that AdMobController fills from a loaded native
 * app-install ad.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AdMobNativeAdsContainer : MonoBehaviour
{
    public Material iconMat;
    public Material adChoiceMat;
    public TextMeshPro headlineText;
    public TextMeshPro bodyText;
    public TextMeshPro storeText;
}
