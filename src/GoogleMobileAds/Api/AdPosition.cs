namespace GoogleMobileAds.Api
{
    /// <summary> Enumeration used to set the position of a BannerView on screen. </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Top is the first member, so it is the default value.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
