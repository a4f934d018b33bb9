#if UNITY_ANDROID || UNITY_IOS
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        // Occurs when an ad loader has failed to load a requested ad.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Occurs when an ad loader has successfully loaded a requested native ad.
        event EventHandler<CustomNativeEventArgs>
            OnCustomNativeTemplateAdLoaded;

        // Makes an ad request.
        void LoadAd(AdRequest request);
    }
}
#endif  // UNITY_ANDROID || UNITY_IOS
