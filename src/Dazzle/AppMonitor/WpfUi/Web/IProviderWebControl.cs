/*
 * Ties one IProvider to its IWebControl and page URI, and drives that page through loading,
 * unloading, going online, error handling and offline fallback. The same cachedResourcesAvailable
 * flag is passed through reloading, comms-error handling and the offline-continue check.
 */
using Dazzle.Model;
using System;
using System.Collections.Generic;
using System.Timers;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    public interface IProviderWebControl
    {
        IProvider Provider { get; set; }
        IWebControl web { get; set; }
        Uri PageUri { get; set; }

        void ReloadWebPage(bool cachedResourcesAvailable);

        void OnUnloadWebPage();

        string GoOnline();

        void pageReady();

        string HandleCommsError(CommsError err, bool cachedResourcesAvailable = false);

        string HandleGeneralException(Exception e);

        void VerifyRefreshStateAndUpdateCacheFile(
            IList<IProvider> providersRefreshed,
            RefreshMode mode,
            bool webWindowReady,
            bool webUIOutOfSync,
            bool explicitRefresh);

        void EnsureResourcesLoadOnOffline();

        /// <summary>
        /// Its signature matches System.Timers.ElapsedEventHandler, so it can be attached directly
        /// to a timer's Elapsed event.
        /// </summary>
        void WatchDogloadScreenTimerHandler(object sender, ElapsedEventArgs e);
        bool TryOfflineLoad();
        void HandleAuthCancel();
        /// <summary>
        /// A call that gives only cachedResourcesAvailable uses reason OfflineBannerReason.UNKNOWN
        /// and updateGoOnline true.
        /// </summary>
        bool CanOfflineLoadContinue(bool cachedResourcesAvailable, Dazzle.BaseClassLibrary.Analytics.GAEvents.OfflineBannerReason reason = Dazzle.BaseClassLibrary.Analytics.GAEvents.OfflineBannerReason.UNKNOWN, bool updateGoOnline = true);
    }
}
