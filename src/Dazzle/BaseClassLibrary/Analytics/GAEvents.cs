namespace Dazzle.BaseClassLibrary.Analytics
{
    /// <summary>
    /// The values that the analytics events carry.
    /// </summary>
    public static class GAEvents
    {
        /// <summary>
        /// Why the store page shows its offline banner.
        /// </summary>
        public enum OfflineBannerReason
        {
            UNKNOWN,
        }
    }
}
