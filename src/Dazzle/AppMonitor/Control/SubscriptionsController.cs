using System;
using System.Threading.Tasks;
using Dazzle.Install;
using Dazzle.Logger;
using Dazzle.Model;

namespace Dazzle.AppMonitor.Control
{
    public static class SubscriptionsController
    {
        /// <summary>
        /// Unsubscribes from the app on this machine only, without telling its store: on a worker
        /// thread its Start-menu entries and installed-program entry are removed, then the app is
        /// marked not subscribed on the UI thread. An app of a store being disabled (flagged
        /// LocallyUnsubscribed while the store is still enabled) keeps its subscription and
        /// installed-program entry, from which enabling the store makes its Start-menu entries
        /// again; the apps of a store being removed (disabled first) go.
        /// </summary>
        public static void UnsubscribeLocallyInBackground(IResource resource)
        {
            if (resource.State.HasAnyFlag(SubscriptionState.LocallyUnsubscribed) && resource.Provider.Enabled)
                return;
            resource.MarkRequestedUnsubscription();
            Task.Run(() =>
            {
                try
                {
                    InstallAPI.Uninstall(resource);
                }
                catch (Exception ex)
                {
                    Tracer.Install.Error(ex, "Uninstalling {0} failed", resource.RID);
                }
                Controller.SafeWpfDispatcherInvoke(() =>
                {
                    resource.MarkNotSubscribed();
                    resource.LocalRegistryKey = null;
                });
            });
        }
    }
}
