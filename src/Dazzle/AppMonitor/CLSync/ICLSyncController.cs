/*
 * Sync controller contract: set up with a browser environment, then started and stopped, asked per
 * store whether a sync is running, and told to delete leases for providers.
 */
using System.Collections.Generic;
using Browsers;
using Dazzle.DeliveryServicesClient;

namespace Dazzle.AppMonitor.CLSync
{
    public interface ICLSyncController
    {

        void SetClSyncCallStatus(string status);
        
        void Initialize(IBrowserEnvironment browserEnvironment);

        /// <summary>
        /// Both parameters are optional; a bare call passes a null provider and false.
        /// </summary>
        void StartSync(Dazzle.Model.IProvider provider = null, bool callHomeVerified = false);

        void StopSync(bool disposeWebView);

        bool IsSyncInProgress(string storeGuid);
        void DeleteLeasesOnLogoff(IEnumerable<Provider> providers);
        void CLSyncReady();
        void DumpMetadata();
    }
}
