using System.Text;
using Dazzle.Logger;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// The receiver's account calls, over AppReceiverDLL.
    /// </summary>
    public static class Receiver
    {
        /// <summary>
        /// Turns the receiver's account of a store on or off; false when the receiver refuses.
        /// </summary>
        public static bool EnableAccount(string accountId, bool enable)
        {
            bool done = AppReceiverDLL.EnableAccount(accountId, enable);
            Tracer.Misc.Trace("EnableAccount {0} {1}: {2}", accountId, enable, done);
            return done;
        }

        /// <summary>
        /// The service record ID of the receiver's primary store; empty when it has none.
        /// </summary>
        public static string GetPrimaryStore()
        {
            var primaryStoreId = new StringBuilder(256);
            AppReceiverDLL.GetPrimaryStore(primaryStoreId, primaryStoreId.Capacity);
            return primaryStoreId.ToString();
        }
    }
}
