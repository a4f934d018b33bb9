#if UNITY_ANDROID || UNITY_IOS
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        // Returns the custom native template ID.
        string GetTemplateId();

        // Asks for an associated image based on the given key name.
        byte[] GetImageByteArray(string key);

        // Fetches all available asset names.
        List<string> GetAvailableAssetNames();

        // Asks for an association text based on the given key name.
        string GetText(string key);

        // Performs a click based on the given key name.
        void PerformClick(string assetName);

        // Records an impression.
        void RecordImpression();
    }
}
#endif  // UNITY_ANDROID || UNITY_IOS
