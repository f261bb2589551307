/*
 * Declares the calls that the web UI page makes into native code. Methods prefixed sync_, and also
 * getAccounts, return a string straight to the caller. Most other methods take a callback id and
 * receive their answer later through the matching ctxs_..._complete method of IWSUICallbacks, for
 * example subscribe is answered by ctxs_subscribe_complete. The window methods address windows by
 * a UUID string.
 */
namespace Dazzle.AppMonitor.WpfUi.Web
{
    // Any methods in the IWebUICallbacks interface are directly available to be called by the Gathering JS code on the Web UI window HTML
    public interface IWebUICallbacks
    {
        /// <summary>
        /// Answered by IWSUICallbacks.ctxs_ajax_complete with the same callbackId. The request
        /// headers travel packed into one string.
        /// </summary>
        void ajax(string method, string url, string packedHeaders, string data, string saveAsFile, string callbackId);

        void do_tryagain();
        string getAccounts();
        void getInstalledApps(string storeid, string callbackid);
        void getStoreDetails(string callbackid);
        void goOnline(string store, string callbackid);
        void installApp(string rid, string callbackid);
        void launchApp(string rid, string callbackid);
        void launchApp2(string rid, string strJasonParam, string callbackid);
        /// <summary>
        /// \brief React to widgetold webui event
        /// </summary>
        void loading();
        void logOff();
        /// <summary>
        /// Reports the counts of successful and failed refreshes, and pairs with noteRefreshStart.
        /// </summary>
        void noteRefreshDone(int numsuccess, int numfailed);
        void noteRefreshStart();

        /// <summary>
        /// allowauthui is passed through as a bool, and the reply comes back through
        /// ctxs_pnaRequest_complete with a status and data.
        /// </summary>
        void pnarequest(string store, string requestType, string requestBody, bool allowauthui, string callbackid);
        /// <summary>
        /// \brief React to webui ready event
        /// </summary>
        void ready();
        /// <summary>
        /// The colour channels arrive as strings. The reply goes to ctxs_recolorImage_complete
        /// keyed by handle, not by a callback id.
        /// </summary>
        void recolorImage(string url, string red, string green, string blue, bool blend, string handle);
        void sendAction(string action);
        void settingsMenu(int x1, int y1, int x2, int y2);
        /// <summary>
        /// Takes double coordinates plus a width and height, where settingsMenu takes four integer
        /// coordinates.
        /// </summary>
        void settingsMenu2(double x1, double y1, double x2, double y2, double w, double h);
        void showAccounts();

        void fetchActivityList(string callbackId);
        void subscribe(string rid, string callbackid);
        string sync_getCapabilities(string jsonCapabilties);
        string sync_getItem(string key);

        string sync_getFileUri(string id);

        string sync_getPNASubscriptionStatus(string rid);

        string sync_getUserDisplayName();
        void sync_setItem(string key, string value);

        string sync_setPNASubscriptionStatus(string rid, string requestedStatus);
        void unsubscribe(string rid, string callbackid);
        /// <summary>
        /// Takes a timestamp, now, and two long deltas alongside the text.
        /// </summary>
        void writeTraceMessage(string message, double now, long delta1, long delta2);
        void ErrorSettingMenu();
        void openWindow(string url, string JSParams, string callbackId);

        void focusWindow(string windowUuid);

        void closeWindow(string windowUuid);

        /// <summary>
        /// Answered through ctxs_isWindowClosed_complete with the same callbackId.
        /// </summary>
        void isWindowClosed(string windowUuid, string callbackId);

        void dispatchEventToNative(string event_from_webUI);

        void dispatchEventToNative2(string event_from_webUI);
        void getOnlineStatus(string store, string callbackid);
        void launchResource(string launchParams, string callbackid);
        void setUserPreferences(string content);
        void launchObrotroWorkspaceBrowserApp(string Params, string callbackid);
    }
}
