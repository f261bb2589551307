using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace Dazzle.Model {
    /// <summary>
    /// Interface defining the operations supported by the UI dispatcher.
    /// </summary>
    public interface IDispatcher {
        /// <summary>
        /// The thread that owns the UI dispatcher; compare with Thread.CurrentThread to tell if a
        /// call is already on it.
        /// </summary>
        Thread Thread { get; }
        Dispatcher DispatcherObject { get; }

        /// <summary>
        /// Runs the delegate on the UI thread and returns its result, so a caller off that thread
        /// waits for it.
        /// </summary>
        object Invoke(System.Delegate method);
        object Invoke(System.Delegate method, object arg);
        /// <summary>
        /// True when the calling thread may touch UI objects directly without going through Invoke.
        /// </summary>
        bool CheckAccess();
    }

    /// <summary>
    /// Root of the model shared by UI and back end; property change events here drive UI bindings.
    /// </summary>
    public interface IGlobalState : INotifyPropertyChanged, System.IDisposable {
        IResource GetResourceById(string rid);
        IProvider GetProviderById(string pid);
        IList<IResource> GetResourcesSubscribedButRemovedFromProvider();
        IList<IResource> GetResourcesWithUpdatesAvailable();
        IEnumerable<IResource> GetSyncableResourcesExceptRevoked();
        IList<IResource> GetApprovedResources();
        IList<IResource> GetDeniedResources();
        IList<IResource> GetRevokedResources();

        /// <summary>
        /// These Informed lists hold resources whose changes the user has already been told about,
        /// so the same change is not announced twice.
        /// </summary>
        IList<IResource> InformedUpdates { get; }
        IList<IResource> InformedApprovals { get; }
        IList<IResource> InformedDenied { get; }
        IList<IResource> InformedDeletedOrRevoked { get; }

        ObservableCollection<IProvider> Providers { get; }
        ObservableCollection<IResource> Resources { get; }

        ObservableCollection<string> PlayListsDirectories { get; }
        string DefaultPlayListDirectory { get; }

        bool DownloadPaused { get; }

        bool HasDownloads { get; }

        /// <summary>
        /// Tells whether a refresh is running and whether it is local or over the network; None is
        /// zero, so a default value means no refresh.
        /// </summary>
        RefreshInProgress IsRefreshInProgress { get; }
        bool Busy { get; }
        bool Initializing { get; }

        bool SecondaryDialogOpen { get; set; }
        UIState CurrentUiState { get; }

        /// <summary>
        /// Allows the Model to schedule short tasks for execution on the UI thread. 
        /// </summary>
        IDispatcher Dispatcher { get; }


        /// <summary>
        /// Describes progress for composite activity like refreshes.
        /// May or may not agree with IsRefreshInProgress
        /// </summary>
        IProgressInfo GlobalProgress { get; set; }


        /// <summary>
        /// The global status message channel
        /// </summary>
        IStatusMessage StatusMessage { get; }

        /// <summary>
        /// Text to initialize the search box caption
        /// </summary>
        string InitialSearch { get; }
        /// <summary>
        /// Start-up options, set once and read by the UI when it opens.
        /// </summary>
        bool StartInStore { get; }
        bool AllowUIPrompts { get; }

    }



    /// <summary>
    /// Whole-number values; Required is a separate value from Recommended, not a flag on top of it.
    /// </summary>
    public enum RecommendedMode {
        None = 0x00,
        Recommended = 0x01,
        Required = 0x02
    }

    public enum RefreshInProgress {
        None = 0, Local, Network
    }

    /// <summary>
    /// Declared from least to most network use; code that compares these as numbers depends on this
    /// order.
    /// </summary>
    public enum RefreshMode {
        LocalOnly,
        CachedOnly,
        CacheOrOrphan,
        CachedOrNetwork,
        Network,
        NetworkIfNeverDone,
        GlobalRefreshOnRefreshButtonOnly,
    }

    /// <summary>
    /// Success is zero, so a default value reads as success and not as NotAttempted.
    /// </summary>
    public enum LastRefreshStatus {
        Success = 0,
        NoCredsFailure,
        GeneralFailure,
        Cancelled,
        NotAttempted,
    }

    public enum ReconnectStatus {
        Success = 0,
        SilentFailure,
        InteractiveError,
        Cancel,
    }

    /// <summary>
    /// Property names passed in PropertyChanged events for IProvider; they must match the property
    /// names exactly or bindings miss the change.
    /// </summary>
    public static class pIProvider {
        public const string Enabled = "Enabled";
        public const string FriendlyName = "FriendlyName";
        public const string ConfigURL = "ConfigURL";
        public const string LastRefreshStatus = "LastRefreshStatus";
        public const string Description = "Description";
        public const string ServiceRecordID = "ServiceRecordID";
    }

    /// <summary>
    /// A configured store that lists resources and handles sign-in, sessions and subscription for
    /// them.
    /// </summary>
    public interface IProvider : INotifyPropertyChanged, System.IDisposable, IDbDump {

        string ID { get; }
        IProviderFactory Factory { get; }

        string FriendlyName { get; set; }
        string Description { get; set; }
        string ConfigURL { get; set; }

        /// <summary>
        /// The store's address, which addresses relative to the store are resolved against.
        /// </summary>
        System.Uri GetStoreURL();

        string ServiceRecordId { get; set; }

        /// <summary>
        /// The effective setting, read only, and worked out from EnabledByAdmin and
        /// EnabledUserOverride; a null override means the administrator's setting applies.
        /// </summary>
        bool Enabled { get; }
        bool EnabledByAdmin { get; set; }
        bool? EnabledUserOverride { get; set; }
        /// <summary>
        /// Who configured the store: "False" for the user, "True" or "MS" for the Merchandising
        /// Server, "adm", "gpfx" or "cli" for an administrator's policy.
        /// </summary>
        string ConfiguredByAdministator { get; set; }
        StoreType StoreType { get; }
        ProviderSettings Settings { get; }
        LastRefreshStatus LastRefreshStatus { get; set; }

        void FlushCredentials(bool keepUsername);

        UserInfo GetUserInfo(bool allowCredUi);

        /// <summary>
        /// Sends a request of the store page (method, headers and body as given) through the store's
        /// connection and saves the body of the answer under the name saveAsFile, with the extension
        /// of the file that uri names, in the store page's folder. An answer other than OK fails the
        /// task.
        /// </summary>
        System.Threading.Tasks.Task SendAndReceiveAsync(bool allowCredUi, System.Uri uri, Dictionary<string, string> headers, string body, string method, string saveAsFile);

        /// <summary>
        /// Syncs the given local resources with this store. actionOnNetwork runs when the network
        /// is used, and allowCredUi false means no sign-in prompt.
        /// </summary>
        bool RefreshResources(IEnumerable<IResource> localResources, RefreshMode refreshMode, bool allowCredUi, System.Action actionOnNetwork);

        ObservableCollection<string> Categories { get; }

        /// <summary>
        /// Merges data from a newer copy of this store and returns the instance to keep.
        /// </summary>
        IProvider MergeChanges(IProvider newVersion);

        void Delete();

        bool MayChangeNameOrConfig { get; }

        bool SupportsSubscription { get; }

        void NoteAllResourcesAreInSync(IEnumerable<IResource> MyResources);

        void RememberToCopyServerStateAtNextSync();

        void CacheResourceList(bool overrideIfAlredyExists, IEnumerable<IResource> rlist);
        bool LastEnemerationWasPartial { get; }

        ReconnectStatus ReconnectUserSessions(bool allowCredUi);
        bool DisconnectUserSessions();
        bool LogoffUserSessions();

        /// <summary>
        /// discoveryDoc is passed by ref so a newer document can replace the caller's copy.
        /// </summary>
        bool CheckForUpdatedDiscoveryDocument(ref string discoveryDoc, bool allowCredUi);

        /// <summary>
        /// Asks the store to power off the machine of an app at its power-off address, and returns
        /// the store's answer, e.g. "success", "no-machine" or "in-maintenance-mode".
        /// </summary>
        string PerformMachinePowerOff(System.Uri powerOffUrl);

    }


    public enum ValidateURLStatus {
        Success = 0,
        FormatError,
        CertificateError,
        ComunicationError,
    }

    /// <summary>
    /// Builds stores from registry keys, and checks URLs the user types before a store is made.
    /// </summary>
    public interface IProviderFactory {
        IProvider Load(IGlobalState state, Microsoft.Win32.RegistryKey key);
        IProvider Create(IGlobalState state, Microsoft.Win32.RegistryKey parentKey, string name, string configURL, bool fromMerchandisingServer);
        /// <summary>
        /// actualURLValidated gives the URL that was really checked, which may differ from the one
        /// typed.
        /// </summary>
        ValidateURLStatus ValidateURLEnteredByUser(string configURL, out string actualURLValidated);
        bool ValidateURLFormat(string configURL);
    }



    /// <summary>
    /// Property names passed in PropertyChanged events for IProgressInfo.
    /// </summary>
    public static class pIProgressInfo {
        public const string Job = "Job";
        public const string Percentage = "Percentage";
        public const string ErrorType = "ErrorType";
        public const string HasError = "HasError";
        public const string InProgress = "InProgress";
    }

    /// <summary>
    /// Values go up in steps of ten, 0x0a being 10, so they can be sorted by kind of job.
    /// </summary>
    public enum JobType {
        None = 0x00,
        VersionCheck = 0x0a,
        Install = 0x14,
        Uninstall = 0x1e,
        Update = 0x28,
        Download = 0x32,
        DB = 0x3c,
        NativeAppGotoMeetingInstaller = 0x46,
    }

    public enum ProgressErrorType {
        None = 0x00,
        Temporary = 0x0a,
        Permanent = 0x14,
        DownloadFailed = 0x1e,
        Generic = 0x28,
        NoError = None,
    }

    /// <summary>
    /// Progress of one job on a resource, or of a composite job such as a refresh, with cancel and
    /// retry.
    /// </summary>
    public interface IProgressInfo : INotifyPropertyChanged, IDbDump {
        JobType Job { get; }
        double Percentage { get; }
        bool InProgress { get; }
        ProgressErrorType ErrorType { get; }

        // The cancel/retry operations
        void CancelAllErrors();
        void CancelAllErrorsStatusOnly();
        void Retry();
        void Cancel();
    }
}
