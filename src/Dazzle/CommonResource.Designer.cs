namespace Dazzle {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommonResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Dazzle.CommonResource", typeof(CommonResource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The app could not be started.
        /// </summary>
        public static string CouldNotStartApp {
            get {
                return ResourceManager.GetString("CouldNotStartApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} cannot be reached. Check your network connection and try again.
        /// </summary>
        public static string FarmUnReachable {
            get {
                return ResourceManager.GetString("FarmUnReachable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modified {0} at {1}.
        /// </summary>
        public static string FileFolderLastModified {
            get {
                return ResourceManager.GetString("FileFolderLastModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modified {0} at {1}.
        /// </summary>
        public static string FileFolderLastModifiedTooltip {
            get {
                return ResourceManager.GetString("FileFolderLastModifiedTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date modified unknown.
        /// </summary>
        public static string FileFolderLastModifiedUnknown {
            get {
                return ResourceManager.GetString("FileFolderLastModifiedUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0:0.0} MB.
        /// </summary>
        public static string FileFolderSizeMB {
            get {
                return ResourceManager.GetString("FileFolderSizeMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} {1}{2}Size: {3}.
        /// </summary>
        public static string FileFolderTooltip {
            get {
                return ResourceManager.GetString("FileFolderTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modified by: {0}.
        /// </summary>
        public static string FileLastModifiedByTooltip {
            get {
                return ResourceManager.GetString("FileLastModifiedByTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created by: {0}.
        /// </summary>
        public static string FolderCreatedByTooltip {
            get {
                return ResourceManager.GetString("FolderCreatedByTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting {0}.
        /// </summary>
        public static string LaunchBoxMoreInfo {
            get {
                return ResourceManager.GetString("LaunchBoxMoreInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrotro.
        /// </summary>
        public static string LauncherPublisher {
            get {
                return ResourceManager.GetString("LauncherPublisher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The app could not be started.
        /// </summary>
        public static string LaunchFailed {
            get {
                return ResourceManager.GetString("LaunchFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The app could not be started because the certificate of its store is not trusted.
        /// </summary>
        public static string LaunchFailedCertificate {
            get {
                return ResourceManager.GetString("LaunchFailedCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The app could not be started because its shortcut is not valid.
        /// </summary>
        public static string LaunchFailedInternalError {
            get {
                return ResourceManager.GetString("LaunchFailedInternalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The machine of {0} could not be restarted.
        /// </summary>
        public static string LaunchFailedMachineRestart {
            get {
                return ResourceManager.GetString("LaunchFailedMachineRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} could not be started because its machine is in maintenance. Try again later.
        /// </summary>
        public static string LaunchFailedMaintenanceMode {
            get {
                return ResourceManager.GetString("LaunchFailedMaintenanceMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No machine is available to start {0}.
        /// </summary>
        public static string LaunchFailedNoMachine {
            get {
                return ResourceManager.GetString("LaunchFailedNoMachine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The machine of {0} is being restarted. Try again in a few minutes.
        /// </summary>
        public static string LaunchFailedPowerOperationInProgress {
            get {
                return ResourceManager.GetString("LaunchFailedPowerOperationInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contacting the store.
        /// </summary>
        public static string LaunchProgressUI_Show_Contacting_store {
            get {
                return ResourceManager.GetString("LaunchProgressUI_Show_Contacting_store", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This app has been withdrawn and can no longer be started.
        /// </summary>
        public static string Launch_AppIsRevoked {
            get {
                return ResourceManager.GetString("Launch_AppIsRevoked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The app could not be started because no credentials were given.
        /// </summary>
        public static string NoCredentialsSupplied {
            get {
                return ResourceManager.GetString("NoCredentialsSupplied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No program on this computer can start this app. It needs one of: {0}.
        /// </summary>
        public static string NoSuitableClient {
            get {
                return ResourceManager.GetString("NoSuitableClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The app has not been downloaded yet. Try again when the download is over.
        /// </summary>
        public static string NotDownloaded {
            get {
                return ResourceManager.GetString("NotDownloaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The client could not be restarted to start the app.
        /// </summary>
        public static string RestartFailed {
            get {
                return ResourceManager.GetString("RestartFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shared by {0}.
        /// </summary>
        public static string SharedOwnerFormat {
            get {
                return ResourceManager.GetString("SharedOwnerFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The store of this app is not set up on this computer.
        /// </summary>
        public static string StoreNotFound {
            get {
                return ResourceManager.GetString("StoreNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Works offline.
        /// </summary>
        public static string ToolTipWorksOffline {
            get {
                return ResourceManager.GetString("ToolTipWorksOffline", resourceCulture);
            }
        }
    }
}
