/*
 * Holds a static, settable UnityAdsPackage reference; Awake does nothing.
 */
using UnityEngine;
using Wellezo.Ads.UnityAdsWrapper;

public class UnityAdsBootstrap : MonoBehaviour
{
    public static UnityAdsPackage UnityAdsPackage { get; set; }

    private void Awake()
    {
    }
}
