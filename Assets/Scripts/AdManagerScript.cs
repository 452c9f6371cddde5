using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using UnityEngine;

/// <summary>
/// A plain class, not a MonoBehaviour. Instance always returns null, so any call made through
/// Instance?. does nothing.
/// </summary>
public class AdManagerScript
{
    private static readonly object _lock = new object();
    private static AdManagerScript _instance;
    private bool Initialized;
    public bool disableAds;
    private BannerView _bannerView;
    private InterstitialAd _interstitialAd;

    public delegate void OnAdsRemoved();
    public static event OnAdsRemoved onAdsRemoved;

    public static AdManagerScript Instance
    {
        get
        {
            return null;
        }
    }

    public void Initialize()
    {
        // Whatever its starting value, disableAds is true once this returns.
        if (!disableAds)
        {
            disableAds = true;
        }
    }
    private void RequestBanner()
    {
    }
    public void ShowBanner()
    {
    }
    public void HideBanner()
    {
    }
    private void RequestInterstitial()
    {
    }
    public void ShowInterstitial()
    {
    }
    /// <summary>
    /// An interstitial that closes or fails to open triggers a request for the next one.
    /// </summary>
    private void RegisterEventHandlers(InterstitialAd interstitialAd)
    {
        // Raised when the ad is estimated to have earned money.
        interstitialAd.OnAdPaid += (AdValue adValue) =>
        {
        };
        // Raised when an impression is recorded for an ad.
        interstitialAd.OnAdImpressionRecorded += () =>
        {
        };
        // Raised when a click is recorded for an ad.
        interstitialAd.OnAdClicked += () =>
        {
        };
        // Raised when an ad opened full screen content.
        interstitialAd.OnAdFullScreenContentOpened += () =>
        {
        };
        // Raised when the ad closed full screen content.
        interstitialAd.OnAdFullScreenContentClosed += () =>
        {
            RequestInterstitial();
        };
        // Raised when the ad failed to open full screen content.
        interstitialAd.OnAdFullScreenContentFailed += (GoogleMobileAds.Api.AdError error) =>
        {
            RequestInterstitial();
        };
    }
    /// <summary>
    /// Requests the banner first, then the interstitial.
    /// </summary>
    public void ReloadAds()
    {
        RequestBanner();
        RequestInterstitial();
    }
    /// <summary>
    /// Returns true, so the quit goes ahead after the ads are destroyed.
    /// </summary>
    static bool OnApplicationWantsToQuit()
    {
        Instance?.DestroyAds();
        return true;
    }
    public void RemoveAds()
    {
    }
    public void DestroyAds()
    {
    }
}
