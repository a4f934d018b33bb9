namespace GoogleMobileAds.Api
{
    /// <summary> Value passed by AdRequest.Birthday that indicates the gender of the user. </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is the first member, so it is the default value.
        /// </summary>
        Unknown,
        Male,
        Female,
    }  // Enum Gender
}
