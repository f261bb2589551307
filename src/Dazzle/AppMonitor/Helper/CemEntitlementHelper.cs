/*
 * Decides entitlement from stored single sign-on data for a fixed key, which also yields the
 * primary store id, and reads that store's service host from per-store configuration.
 */
using Dazzle.AppMonitor.Control;

namespace Dazzle.AppMonitor.Helper
{
    public class CemEntitlementHelper : ICemEntitlementHelper
    {
        public bool IsCemEntitled(out string primaryStoreId)
        {
            return SSOController.CheckStatusforSSOData(out primaryStoreId, "CEM2SSP_OBROTRO_RECEIVER_GET_TOKEN");
        }

        public string GetCemSrvFqdn(string primaryStoreId)
        {
            return ConfigUtils.GetValueByStoreId(primaryStoreId, Config.xenMobileServiceHostRegKey);
        }
    }
}
