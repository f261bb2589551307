/*
 * Keeps the model's state: the stores and apps in observable collections, the flags the UI binds
 * to, a dispatcher for the UI thread and the status line. Stores come from subkeys of the stores'
 * registry key under the current user, and LoadProviders hands each one to the factories in
 * ProviderFactories, so they must be registered first. The query methods filter Resources by each
 * app's local State or its ServerState and return snapshot lists. DispatcherWrapper runs delegates
 * on the UI thread, and StatusMessageChannel holds the latest posted message and its kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Dazzle.DB;
using Microsoft.Win32;

namespace Dazzle.Model {
    /// <summary>
    /// Which screen of the program is up; AllowUIPrompts is false only for Idle.
    /// </summary>
    public enum UIState {
        Idle,
        Picker_PreSplash,
        Picker_PostSplash,
        Bubble,
        Dialogs
    }

    public static class pGlobalState {
        public const string Providers = "Providers";
        public const string Resources = "Resources";
        public const string PlayLists = "PlayLists";
        public const string DownloadPaused = "DownloadPaused";
    }

}

namespace Dazzle.Model {
    /// <summary>
    /// The state of the model: the stores and their apps, and the lists and flags the UI reads
    /// from them. The stores are kept under HKCU\Software\Obrotro\Dazzle\Stores, a key each, and
    /// are loaded and created through the registered store factories.
    /// </summary>
    public class GlobalState : Dazzle.ObservableBase, IGlobalState {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; CreateSubKey opens the key or makes it when missing, so a
        /// first run finds no subkeys instead of failing.
        /// </summary>
        public const string StoresKeyPath = @"Software\Obrotro\Dazzle\Stores";

        /// <summary>
        /// Tried in list order by LoadProviders; with the list empty, every saved store is traced
        /// as unloadable and skipped.
        /// </summary>
        public readonly IList<IProviderFactory> ProviderFactories = new List<IProviderFactory>();

        bool downloadPaused;

        /// <summary>
        /// The thread that makes the state is the UI thread.
        /// </summary>
        public GlobalState() {
            Dispatcher = new DispatcherWrapper(System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Adds the saved stores, each loaded by the first factory that knows its kind.
        /// </summary>
        public void LoadProviders() {
            using (var stores = Registry.CurrentUser.CreateSubKey(StoresKeyPath)) {
                foreach (var name in stores.GetSubKeyNames()) {
                    // The key is disposed when this block ends, so Load must read what it needs
                    // from it before returning.
                    using (var key = stores.OpenSubKey(name)) {
                        // Select is lazy, so FirstOrDefault stops at the first factory whose Load
                        // returns non-null; with factories A and B where A returns a store, B.Load
                        // is never called.
                        var provider = ProviderFactories.Select(f => f.Load(this, key)).FirstOrDefault(p => p != null);
                        // A subkey that no factory loads stays in the registry and is only traced,
                        // so it is tried again on the next load.
                        if (provider != null)
                            Providers.Add(provider);
                        else
                            Tracer.Misc.Error("No store factory loads {0}", key.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Makes a new store under the stores' key and adds it; null when the factory refuses.
        /// </summary>
        public IProvider AddProvider(IProviderFactory factory, string name, string configURL, bool fromMerchandisingServer) {
            using (var stores = Registry.CurrentUser.CreateSubKey(StoresKeyPath)) {
                // The factory gets the open stores' key as parent; that key is closed once Create
                // returns, so the factory must not keep it.
                var provider = factory.Create(this, stores, name, configURL, fromMerchandisingServer);
                if (provider != null)
                    Providers.Add(provider);
                return provider;
            }
        }

        public ObservableCollection<IProvider> Providers { get; } = new ObservableCollection<IProvider>();
        public ObservableCollection<IResource> Resources { get; } = new ObservableCollection<IResource>();

        /// <summary>
        /// Linear search; returns the first app whose RID matches, or null when none does.
        /// </summary>
        public IResource GetResourceById(string rid) {
            return Resources.FirstOrDefault(r => r.RID == rid);
        }

        public IProvider GetProviderById(string pid) {
            return Providers.FirstOrDefault(p => p.ID == pid);
        }

        /// <summary>
        /// Each query copies its matches with ToList, so callers may change Resources while walking
        /// the result, and the result does not follow later changes.
        /// </summary>
        public IList<IResource> GetResourcesSubscribedButRemovedFromProvider() {
            return Resources.Where(r => r.State.IsLogicallySubscribedAndRemovedFromProvider()).ToList();
        }

        public IList<IResource> GetResourcesWithUpdatesAvailable() {
            return Resources.Where(r => r.State.UpdateAvailable()).ToList();
        }

        /// <summary>
        /// Typed as IEnumerable but still a copied list; an app counts when it supports server-side
        /// subscription and its ServerState is anything but Revoked, Approved and Denied included.
        /// </summary>
        public IEnumerable<IResource> GetSyncableResourcesExceptRevoked() {
            return Resources.Where(r => r.SupportsServerSideSubscription && r.ServerState != ServerSubscriptionState.Revoked).ToList();
        }

        public IList<IResource> GetApprovedResources() {
            return Resources.Where(r => r.ServerState == ServerSubscriptionState.Approved).ToList();
        }

        public IList<IResource> GetDeniedResources() {
            return Resources.Where(r => r.ServerState == ServerSubscriptionState.Denied).ToList();
        }

        public IList<IResource> GetRevokedResources() {
            return Resources.Where(r => r.ServerState == ServerSubscriptionState.Revoked).ToList();
        }

        /// <summary>
        /// Plain lists with no change notices; nothing in this class adds to or reads them.
        /// </summary>
        public IList<IResource> InformedUpdates { get; } = new List<IResource>();
        public IList<IResource> InformedApprovals { get; } = new List<IResource>();
        public IList<IResource> InformedDenied { get; } = new List<IResource>();
        public IList<IResource> InformedDeletedOrRevoked { get; } = new List<IResource>();

        public ObservableCollection<string> PlayListsDirectories { get; } = new ObservableCollection<string>();

        /// <summary>
        /// New apps go straight into the Programs menu.
        /// </summary>
        public string DefaultPlayListDirectory => "";

        /// <summary>
        /// The setter raises the notice on every assignment, even when the value is unchanged, as
        /// do the other notifying setters here.
        /// </summary>
        public bool DownloadPaused {
            get { return downloadPaused; }
            set {
                downloadPaused = value;
                NotifyPropertyChanged(pGlobalState.DownloadPaused);
            }
        }

        /// <summary>
        /// Computed on each read: true when any app's Progress has Job Download and InProgress set;
        /// no change notice is raised for it.
        /// </summary>
        public bool HasDownloads => Resources.Any(r => r.Progress.Job == JobType.Download && r.Progress.InProgress);

        RefreshInProgress isRefreshInProgress;
        bool busy, initializing, startInStore;
        UIState currentUiState;
        string initialSearch;

        public RefreshInProgress IsRefreshInProgress {
            get { return isRefreshInProgress; }
            set { isRefreshInProgress = value; NotifyPropertyChanged(); }
        }

        public bool Busy {
            get { return busy; }
            set { busy = value; NotifyPropertyChanged(); }
        }

        public bool Initializing {
            get { return initializing; }
            set { initializing = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Plain auto-property; setting it raises no change notice, unlike the flags around it.
        /// </summary>
        public bool SecondaryDialogOpen { get; set; }

        public UIState CurrentUiState {
            get { return currentUiState; }
            set { currentUiState = value; NotifyPropertyChanged(); }
        }

        public IDispatcher Dispatcher { get; set; }
        /// <summary>
        /// Starts as the shared NullProgressInfo instance, so it is not null before anything
        /// assigns it.
        /// </summary>
        public IProgressInfo GlobalProgress { get; set; } = NullProgressInfo.Singleton;
        public IStatusMessage StatusMessage { get; } = new StatusMessageChannel();

        public string InitialSearch {
            get { return initialSearch; }
            set { initialSearch = value; NotifyPropertyChanged(); }
        }

        public bool StartInStore {
            get { return startInStore; }
            set { startInStore = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The model may prompt the user only while some screen of the program is showing.
        /// </summary>
        public virtual bool AllowUIPrompts => CurrentUiState != UIState.Idle;

        /// <summary>
        /// Disposes each store but leaves Providers and Resources holding them.
        /// </summary>
        public void Dispose() {
            foreach (var provider in Providers)
                provider.Dispose();
        }
    }

    /// <summary>
    /// The IDispatcher of a WPF dispatcher; a call made on its own thread runs at once.
    /// </summary>
    public class DispatcherWrapper : IDispatcher {
        public DispatcherWrapper(Dispatcher dispatcher) {
            DispatcherObject = dispatcher;
        }

        public Dispatcher DispatcherObject { get; }

        public Thread Thread => DispatcherObject.Thread;

        public bool CheckAccess() {
            return DispatcherObject.CheckAccess();
        }

        /// <summary>
        /// On the dispatcher's own thread the delegate runs at once through DynamicInvoke, which
        /// wraps any exception it throws in TargetInvocationException; from another thread
        /// Dispatcher.Invoke blocks until the UI thread has run it.
        /// </summary>
        public object Invoke(Delegate method) {
            return CheckAccess() ? method.DynamicInvoke() : DispatcherObject.Invoke(method);
        }

        /// <summary>
        /// arg is passed as the delegate's only argument, so the delegate must take exactly one
        /// parameter.
        /// </summary>
        public object Invoke(Delegate method, object arg) {
            return CheckAccess() ? method.DynamicInvoke(arg) : DispatcherObject.Invoke(method, arg);
        }
    }

    /// <summary>
    /// The status line: the latest message posted, shown as text or as progress.
    /// </summary>
    public class StatusMessageChannel : Dazzle.ObservableBase, IStatusMessage {
        public string StatusMessage { get; private set; }
        public StatusType StatusType { get; private set; }

        public event Action<Action> FadeOut;
        public event Action<Action, TimeSpan> FadeInAndPause;

        /// <summary>
        /// Resets to no message and the Text kind; only the StatusMessage notice is raised.
        /// </summary>
        public void Clear() {
            StatusMessage = null;
            StatusType = StatusType.Text;
            NotifyPropertyChanged("StatusMessage");
        }

        public void NoteRegistered() {
        }

        public void PostMessage(StatusMessageType type, IResource resource) {
            // For DoneDownload and an app named Editor the text is "DoneDownload: Editor"; with no
            // app it is just "DoneDownload".
            StatusMessage = resource == null ? type.ToString() : type + ": " + resource.FriendlyName;
            // StartDownload maps to DownloadProgress, StartRefresh to RefreshProgress, and every
            // other type to Text; ContextMessage is never set here.
            StatusType = type == StatusMessageType.StartDownload ? StatusType.DownloadProgress
                : type == StatusMessageType.StartRefresh ? StatusType.RefreshProgress : StatusType.Text;
            // StatusType is announced before StatusMessage, so a listener on the message already
            // sees the new kind.
            NotifyPropertyChanged("StatusType");
            NotifyPropertyChanged("StatusMessage");
        }
    }
}
