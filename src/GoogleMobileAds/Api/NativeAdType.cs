namespace GoogleMobileAds.Api
{
    /// <summary> Enumeration used to set the type of ad to load in an AdLoader. </summary>
    public enum NativeAdType
    {
        /// A native ad type with custom assets.
        CustomTemplate
    }
}
