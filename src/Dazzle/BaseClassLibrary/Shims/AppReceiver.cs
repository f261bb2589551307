using Dazzle.AppMonitor.Helper;

namespace Dazzle.BaseClassLibrary.Shims
{
    /// <summary>
    /// A store's network location as the receiver reports it; every other value is the receiver's
    /// own code, as the launcher's NetworkLocation names them.
    /// </summary>
    public enum NetworkLocation
    {
        Unknown = 0
    }

    /// <summary>
    /// The receiver's calls of the launch remedies and the network location, over AppReceiverDLL.
    /// </summary>
    public static class AppReceiver
    {
        /// <summary>
        /// False when the receiver does not know the store's location yet.
        /// </summary>
        public static bool GetNetworkLocationForStore(string storeUrl, ref uint location)
        {
            return AppReceiverDLL.GetNetworkLocationForStore(storeUrl, ref location);
        }

        /// <summary>
        /// Asks the receiver to restart the client and then launch the app; false when it refuses.
        /// </summary>
        public static bool RestartCwaAndLaunchResource(string resourceName, string transactionId)
        {
            return AppReceiverDLL.RestartCwaAndLaunchResource(resourceName, transactionId);
        }
    }
}
