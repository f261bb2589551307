/*
 * Declares the replies that native code sends back into the web UI. Each _complete method answers
 * a request from IWebUICallbacks and takes the callback id that request received. For example,
 * getStoreDetails(callbackid) is answered by ctxs_getStoreDetails_complete. Every ctxs_async_
 * method except ctxs_async_requestLogoff takes no callback id, and neither does
 * ctxs_getStoreDetails_addSecondaryStore, so those calls are not tied to one pending request.
 */
namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// The name of all methods must be ctxs_{function call from webui}_{result}
    /// </summary>
    public interface IWSUICallbacks
    {
        void ctxs_getOnlineStatus_complete(string callbackId, string result);
        void ctxs_getLocalApps_complete(string callbackId, string localAppListString);
        void ctxs_launchLocalApp_complete(string callbackId, string status);
        void ctxs_getLocalAppWhitelist_complete(string callbackId, string localAppWhitelistString);
        /// <summary>
        /// This reply carries an extra flag beyond the usual id and payload, so the app list and
        /// onlyInstalledAppsAreSubscribed arrive together in one reply to getInstalledApps.
        /// </summary>
        void ctxs_getInstalledApps_complete(string callbackid, string applist, bool onlyInstalledAppsAreSubscribed);
        void ctxs_isWindowClosed_complete(string callbackId, string closedStatus);
        /// <summary>
        /// Status is a bool here and in ctxs_installApp_complete, while subscribe and unsubscribe
        /// report a string status.
        /// </summary>
        void ctxs_createShortcuts_complete(string callbackId, bool status);
        void ctxs_async_getAADAccessToken(string jsonObj);
        void ctxs_fetchActivityList_complete(string callbackId, string jsonObj);
        void ctxs_async_setAADData(string jsonObj);
        void ctxs_async_setUserName(string name, string reason);
        void ctxs_async_leaseSyncCompleted(string status);

        /// <summary>
        /// Answers ajax(...) with the same callback id, and returns a status string, the numeric
        /// HTTP status code, the body and the response headers as separate arguments.
        /// </summary>
        void ctxs_ajax_complete(string callbackid, string status, int statusCode, string data, string headers);
        
        void ctxs_async_noteLogoff();
        void ctxs_async_refresh();
        
        void ctxs_async_giveFocus();
        void ctxs_attemptLogoff_complete(string callbackId, string result);

        void ctxs_async_requestLogoff(string reason, string callbackId);
        void ctxs_launchApp2_complete(string callbackId, string status);
        void ctxs_launchResource_complete(string callbackId, string status);
        void ctxs_launchApp_complete(string callbackId, string state);
        void ctxs_launchObrotroWorkspaceBrowserApp_complete(string callbackid, string status);
        /// <summary>
        /// Takes no callback id, unlike ctxs_getStoreDetails_complete, which is the reply that ends
        /// the getStoreDetails request.
        /// </summary>
        void ctxs_getStoreDetails_addSecondaryStore(string id, string baseUrl, string type, bool offline);
        void ctxs_getStoreDetails_complete(string callbackid, string id, string baseUri, bool offlineReady);
        void ctxs_canLogoff_complete(string callbackId, string resultParam);
        void ctxs_subscribe_complete(string callbackid, string status);
        void ctxs_unsubscribe_complete(string callbackid, string status);
        void ctxs_installApp_complete(string callbackid, bool status);
        void ctxs_goOnline_complete(string callbackid, string status);
        /// <summary>
        /// The reply is keyed by the handle given to recolorImage rather than by a callback id, so
        /// the handle is what links this reply to its request.
        /// </summary>
        void ctxs_recolorImage_complete(string handle, string imageUrl);

        void ctxs_pnaRequest_complete(string callbackid, string status, string data);

        void ctxs_getShieldInformation_complete(string callbackId, string stateInfo);
        void ctxs_initLeaseSync_complete(string callbackId, string status);
        void ctxs_getLocalFile_complete(string callbackId, string fileContent);
    }
}
