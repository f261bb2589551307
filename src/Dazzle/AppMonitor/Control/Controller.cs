using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Dazzle.AppMonitor.Helper;
using Dazzle.AppMonitor.WpfUi.Windows.EditFarms;
using Dazzle.Logger;
using Dazzle.Model;

namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// The UI's hub: the writable state, the main window, and the store actions that the screens
    /// and the settings service call. Unless they say otherwise, its members run on the UI thread.
    /// </summary>
    public static class Controller
    {
        public static IWritableGlobalState State { get; set; }

        public static Window MainWindow => State?.MainWindow;

        /// <summary>
        /// Starts the add-store flow of the main window; true activates the window first.
        /// </summary>
        public static Action<bool> TriggerAddAccount { get; set; }

        /// <summary>
        /// Runs the action on the UI thread and returns when it is done, from any thread. An
        /// exception of the action is traced, not thrown.
        /// </summary>
        public static void SafeWpfDispatcherInvoke(Action action)
        {
            Action traced = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Tracer.Controller.Error(ex, "Error on the UI thread");
                }
            };
            var dispatcher = State?.Dispatcher;
            if (dispatcher == null)
                traced();
            else
                dispatcher.Invoke(traced);
        }

        /// <summary>
        /// The stores as the store settings show them, the receiver's primary store marked.
        /// </summary>
        public static IEnumerable<ConfigUiStore> getAllStores()
        {
            var primaryStoreId = Receiver.GetPrimaryStore();
            return State.Providers
                .Select(p => new ConfigUiStore(p, !string.IsNullOrEmpty(p.ServiceRecordId) && p.ServiceRecordId == primaryStoreId))
                .ToList();
        }

        /// <summary>
        /// Makes the store the current one; the main window shows its page.
        /// </summary>
        public static void ChangeProvider(IProvider provider)
        {
            Tracer.Controller.Trace("ChangeProvider {0}", provider);
            State.CurrentProvider = provider;
        }

        /// <summary>
        /// Keeps the current store while it is there and enabled, else makes the first enabled
        /// store the current one, and refreshes it when asked.
        /// </summary>
        public static void SetCurrentProvider(bool refresh)
        {
            var current = State.CurrentProvider;
            if (current == null || !current.Enabled || !State.Providers.Contains(current))
                current = State.Providers.FirstOrDefault(p => p.Enabled);
            ChangeProvider(current);
            if (refresh && current != null)
                Refresh(RefreshMode.CachedOrNetwork, CredUIMode.OnlyIfAppPickerIsOpen, null, UserIntent.None, current);
        }

        /// <summary>
        /// Deletes the store with its apps from the state and the registry, then runs the callback.
        /// </summary>
        public static void DeleteProvider(IProvider provider, Action onDeleted)
        {
            Tracer.Controller.Trace("DeleteProvider {0}", provider);
            if (State.CurrentProvider == provider)
                State.CurrentProvider = null;
            provider.Delete();
            onDeleted?.Invoke();
        }

        /// <summary>
        /// Refreshes the apps of the store, or of every enabled store when none is given, on a
        /// worker thread, then runs the callback on the UI thread.
        /// </summary>
        public static void Refresh(RefreshMode mode, CredUIMode credUi, Action onRefreshed, UserIntent intent, IProvider provider)
        {
            Tracer.Controller.Trace("Refresh {0} {1} for {2}", mode, intent, (object)provider ?? "all stores");
            bool allowCredUi = credUi == CredUIMode.Allow || credUi == CredUIMode.OnlyIfAppPickerIsOpen && State.IsAppPickerOpen;
            var stores = provider != null ? new List<IProvider> { provider } : State.Providers.Where(p => p.Enabled).ToList();
            var apps = stores.ToDictionary(p => p, p => State.Resources.Where(r => r.Provider == p).ToList());
            State.IsRefreshInProgress = mode == RefreshMode.LocalOnly ? RefreshInProgress.Local : RefreshInProgress.Network;
            Task.Run(() =>
            {
                foreach (var store in stores)
                {
                    try
                    {
                        store.RefreshResources(apps[store], mode, allowCredUi, null);
                    }
                    catch (Exception ex)
                    {
                        Tracer.Controller.Error(ex, "Refreshing {0} failed", store);
                    }
                }
                SafeWpfDispatcherInvoke(() =>
                {
                    State.IsRefreshInProgress = RefreshInProgress.None;
                    onRefreshed?.Invoke();
                });
            });
        }

        /// <summary>
        /// Launches an app as a start with "-launch" does, from the words of its launch string
        /// (Dazzle.exe, "-launch" and the launcher's arguments) or from the launcher's arguments
        /// alone; the transaction id is the one of the launch that this one carries on.
        /// </summary>
        public static void Launch(IList<string> args, IResource resource, bool silent, string rawCommandLine, Dazzle.Launcher.Program.ReconnectAction icaReconnectAction, string transactionId)
        {
            Tracer.Controller.Trace("Launch {0} for transaction {1}", resource, transactionId);
            var launcherArgs = args.Skip(args.IndexOf("-launch") + 1).ToList();
            Dazzle.Launcher.Program.Launch(State, launcherArgs, rawCommandLine, silent, resource, icaReconnectAction);
        }

        /// <summary>
        /// Hands the stores' configuration to the receiver: a service record per store, then a
        /// notice to the receiver's clients that it changed.
        /// </summary>
        public static void AMLSetStoreConfiguration()
        {
            foreach (var store in State.Providers)
            {
                var record = new XElement("ServiceRecord",
                    new XAttribute("id", store.ServiceRecordId ?? store.ID),
                    new XAttribute("name", store.FriendlyName ?? ""),
                    new XAttribute("description", store.Description ?? ""),
                    new XAttribute("url", store.ConfigURL ?? ""),
                    new XAttribute("enabled", store.Enabled));
                if (!AppReceiverDLL.ServiceRecordUpdate(record.ToString()))
                    Tracer.Controller.Error("The receiver refused the store {0}", store.ID);
            }
            AppReceiverDLL.SendNotificationToClients();
        }
    }
}
