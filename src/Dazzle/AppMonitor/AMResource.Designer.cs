namespace Dazzle.AppMonitor {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AMResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AMResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Dazzle.AppMonitor.AMResource", typeof(AMResource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add store.
        /// </summary>
        public static string AddStore {
            get {
                return ResourceManager.GetString("AddStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your stores and apps now come with Workspace for Windows, the new app of your stores.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Got it.
        /// </summary>
        public static string got_it {
            get {
                return ResourceManager.GetString("got_it", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upgrade to Workspace for Windows.
        /// </summary>
        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Learn more.
        /// </summary>
        public static string learn_more {
            get {
                return ResourceManager.GetString("learn_more", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Workspace Actions.
        /// </summary>
        public static string ObrotroWorkspaceActions {
            get {
                return ResourceManager.GetString("ObrotroWorkspaceActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select more apps.
        /// </summary>
        public static string SelectMoreApps {
            get {
                return ResourceManager.GetString("SelectMoreApps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose more apps from your stores.
        /// </summary>
        public static string SelectMoreAppsToolTip {
            get {
                return ResourceManager.GetString("SelectMoreAppsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select more apps.
        /// </summary>
        public static string StartMenuShortcutName {
            get {
                return ResourceManager.GetString("StartMenuShortcutName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Store address:.
        /// </summary>
        public static string StoreAddress {
            get {
                return ResourceManager.GetString("StoreAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The store at this address cannot be added: {0}.
        /// </summary>
        public static string StoreCannotBeAdded {
            get {
                return ResourceManager.GetString("StoreCannotBeAdded", resourceCulture);
            }
        }
    }
}
