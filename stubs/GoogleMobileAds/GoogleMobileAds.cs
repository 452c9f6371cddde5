// Stand-in for Google Mobile Ads: the ad types and events the ad manager names. This build
// shows no ads, so nothing raises them.
using System;

namespace GoogleMobileAds.Api
{
    public class AdValue { }

    public class AdError { }

    public class BannerView { }

    public class InterstitialAd
    {
        public event Action<AdValue> OnAdPaid;
        public event Action OnAdImpressionRecorded;
        public event Action OnAdClicked;
        public event Action OnAdFullScreenContentOpened;
        public event Action OnAdFullScreenContentClosed;
        public event Action<AdError> OnAdFullScreenContentFailed;
    }
}

namespace GoogleMobileAds.Common
{
    /// <summary>Present so that the ad manager's using directive resolves.</summary>
    public static class MobileAdsEventExecutor { }
}
