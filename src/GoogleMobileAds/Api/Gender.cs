namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender enum used with ad requests.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown comes first, so it is the default value.
        /// </summary>
        Unknown, Male, Female
    }
}
