/*
 * Holds the state that an app resource shares across providers: display text, server and local
 * subscription state, categories, playlists and ordering, with change notifications raised when
 * these are set. A resource is built from a saved XML element, written back with
 * SaveServerStateToXml, and kept current by MergeFromNewerVersion, which copies fields in from a
 * newer copy. State and ServerState are linked: setting either one runs OverrideStateForRevokeApp.
 * OnPropertyChanges re-announces the properties that derive from State, FriendlyName and
 * SupportsOfflineUse. Subclasses supply the identity, provider, images, client types, installation
 * and the server-side subscribe calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Dazzle.Model;
using Dazzle.DB;

namespace Dazzle.ResourceProvider
{
    /// <summary>
    /// The XML constructor goes through the protected one first, so the category and playlist
    /// collections exist before it fills them.
    /// </summary>
    public abstract class ResourceBase : ObservableBase, IResource, IResourceViewModel
    {
        private string friendlyName;
        private string description;
        private bool supportsFallbackFromOffline;
        /// <summary>
        /// Readonly, so the same instance lasts for the resource's lifetime; merges hand this
        /// instance to ListUtils.ReplaceContents rather than replacing it.
        /// </summary>
        private readonly OwnedObservableCollection<IResource, string> publishedCategories;
        private RecommendedMode recommendedMode;
        private SubscriptionState state;
        private ServerSubscriptionState serverState;
        /// <summary>
        /// Subclasses that assign this field directly raise no LocalRegistryKey change notice; only
        /// the property setter does.
        /// </summary>
        protected string localRegistryKey;
        private readonly OwnedObservableCollection<IResource, string> playlists;

        public abstract string RID { get; }
        public abstract IProvider Provider { get; }
        public abstract bool HaveSuitableClient { get; }

        public abstract string ImageFile16 { get; protected set; }
        public abstract string ImageFile32 { get; protected set; }
        public abstract string ImageFile48 { get; protected set; }
        public abstract string ImageFile256 { get; protected set; }
        public abstract string ExtensionClientTypes { get; }
        public abstract IEnumerable<string> FileExtensions { get; }
        public abstract InstallerJob.Status Install(bool isInitialSubscribe, bool allowCredUI);

        /// <summary>
        /// Only the store of an app that runs on a machine gives a power-off address.
        /// </summary>
        public virtual Uri PoweroffUrl => null;

        #region IResourceViewModel/Browser Settings

        public string LocalRegistryKey
        {
            get { return localRegistryKey; }
            set
            {
                if (localRegistryKey != value)
                {
                    localRegistryKey = value;
                    NotifyPropertyChanged("LocalRegistryKey");
                }
            }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            protected set
            {
                if (friendlyName != value)
                {
                    friendlyName = value;
                    NotifyPropertyChanged("FriendlyName");
                }
            }
        }

        /// <summary>
        /// Uses ShowAsOfflineInUI, which is false unless a subclass overrides it, while
        /// MyAppToolTip below uses SupportsOfflineUse; both are re-announced when FriendlyName
        /// changes.
        /// </summary>
        public string StoreToolTip
        {
            get
            {
                if (ShowAsOfflineInUI)
                {
                    return FriendlyName + " - " + CommonResource.ToolTipWorksOffline;
                }
                else
                {
                    return FriendlyName;
                }
            }
        }
        /// <summary>
        /// Re-announced when SupportsOfflineUse changes, so the text follows the offline override
        /// as well as the configuration default.
        /// </summary>
        public string MyAppToolTip
        {
            get
            {
                if (SupportsOfflineUse)
                {
                    return FriendlyName + " - " + CommonResource.ToolTipWorksOffline;
                }
                else
                {
                    return FriendlyName;
                }
            }
        }

        public string PendingPlaylist
        {
            get;
            set;
        }

        IComparable _DisplayOrder;
        IComparable _ServerSideDisplayOrder;

        /// <summary>
        /// Unlike most setters here, this raises DisplayOrder on every set, even when the value is
        /// the same.
        /// </summary>
        public IComparable DisplayOrder
        {
            get
            {
                return _DisplayOrder;
            }
            set
            {
                _DisplayOrder = value;
                NotifyPropertyChanged("DisplayOrder");
            }
        }

        /// <summary>
        /// Also notifies on every set; MergeFromServerVersion assigns it only when the newer copy
        /// has a non-null value.
        /// </summary>
        public IComparable ServerSideDisplayOrder
        {
            get { return _ServerSideDisplayOrder; }
            set
            {
                _ServerSideDisplayOrder = value;
                NotifyPropertyChanged("ServerSideDisplayOrder");
            }
        }


        public string Description
        {
            get { return description; }
            protected set
            {
                if (description != value)
                {
                    description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        // True iff this application always shows in the UI as offline.  Only a store's
        // offline apps do, unless Config.TreatOfflineAppsAsOnline is set.
        protected virtual bool ShowAsOfflineInUI { get { return false; } }

        // Defaults to true if the app is OKed and the Rade binary is available
        // Subclasses can override the value (sticky).
        // (SetOfflineUse forces supportsOfflineUseOverride to become non-null - sticky)
        protected bool? supportsOfflineUseOverride;
        /// <summary>
        /// With no override, the result is true only when offline apps are not treated as online
        /// and a Rade program is configured. The setter compares against this effective value, so
        /// setting the default stores nothing. With a default of true, assigning true leaves the
        /// override null, while assigning false stores false until OnPropertyChanges clears it once
        /// State leaves the logically subscribed set.
        /// </summary>
        public virtual bool SupportsOfflineUse
        {
            get
            {
                if (supportsOfflineUseOverride.HasValue)
                {
                    return supportsOfflineUseOverride.Value;
                }
                return !Config.TreatOfflineAppsAsOnline && !string.IsNullOrEmpty(Config.ObrotroRadeProg);
            }
            set
            {
                if (value != SupportsOfflineUse)
                {
                    supportsOfflineUseOverride = value;
                    NotifyPropertyChanged("SupportsOfflineUse");
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass may replace the stored flag; the base setter is protected and
        /// notifies only on a change.
        /// </summary>
        public virtual bool SupportsFallbackFromOffline
        {
            get { return supportsFallbackFromOffline; }
            protected set
            {
                if (supportsFallbackFromOffline != value)
                {
                    supportsFallbackFromOffline = value;
                    NotifyPropertyChanged("SupportsFallbackFromOffline");
                }
            }
        }

        public ObservableCollection<string> PublishedCategories
        {
            get { return publishedCategories; }
        }

        public RecommendedMode Recommended
        {
            get { return recommendedMode; }
            set
            {
                if (value != recommendedMode)
                {
                    recommendedMode = value;
                    NotifyPropertyChanged("Recommended");
                }
            }
        }

        public ObservableCollection<string> Playlists
        {
            get { return playlists; }
        }

        /// <summary>
        /// A plain list, not observable. The protected constructor starts it empty, and the XML
        /// constructor replaces it with the saved entries.
        /// </summary>
        public IList<string> ServerPlaylists
        {
            get;
            set;
        }

        public ServerSubscriptionState ServerState
        {
            get { return serverState; }
            set
            {
                // The same mapping is applied when State changes, so ServerState never holds
                // Revoked while the app is logically subscribed.
                ServerSubscriptionState newstate = OverrideStateForRevokeApp(value);
                // Compares the mapped value, so assigning Revoked while subscribed raises nothing
                // when Appdeleted is already held.
                if (newstate != serverState)
                {
                    serverState = newstate;
                    NotifyPropertyChanged("ServerState");
                }
            }
        }
        /// <summary>
        /// Maps Revoked to Appdeleted only while State is logically subscribed; every other input
        /// passes through unchanged. Example: subscribed with Revoked gives Appdeleted, while
        /// unsubscribed with Revoked stays Revoked. Appdeleted is never mapped back, so leaving the
        /// subscribed state does not turn a stored Appdeleted into Revoked again.
        /// </summary>
        private ServerSubscriptionState OverrideStateForRevokeApp(ServerSubscriptionState newServerState)
        {
            if (newServerState != ServerSubscriptionState.Revoked || !SubscriptionStateUtils.IsLogicallySubscribed(State))
            {
                return newServerState;
            }
            else
            {
                return ServerSubscriptionState.Appdeleted;
            }
        }

        string subscriptionResponseReason;
        public string SubscriptionResponseReason
        {
            get { return subscriptionResponseReason; }
            set
            {
                if (value != subscriptionResponseReason)
                {
                    subscriptionResponseReason = value;
                    NotifyPropertyChanged("SubscriptionResponseReason");
                }
            }
        }

        public SyncAction RequiredSync
        {
            get;
            set;
        }

        public bool CanSubscribe
        {
            get
            {
                return SubscriptionStateUtils.CanSubscribe(State);
            }
        }
        public bool CanUnSubscribe
        {
            get
            {
                // True when the local state allows unsubscribing, or when
                // ServerSubscriptionStateUtils.IsApprovedPendingDeniedOrRevoked accepts
                // ServerState, whatever the local state is.
                return SubscriptionStateUtils.CanUnsubscribe(State)
                    || ServerSubscriptionStateUtils.IsApprovedPendingDeniedOrRevoked(ServerState);
            }
        }

        #endregion

        #region IResource Members


        /// <summary>
        /// Starts as the shared NullProgressInfo instance rather than null, so readers can use it
        /// before any job is attached; the setter still accepts null.
        /// </summary>
        IProgressInfo progress = NullProgressInfo.Singleton;

        public virtual SubscriptionState State
        {
            get
            {
                return state;
            }
            set
            {
                if (value != state)
                {
                    state = value;
                    // The new state is stored before ServerState is re-mapped, so
                    // OverrideStateForRevokeApp sees it: a held Revoked becomes Appdeleted when
                    // the app becomes logically subscribed.
                    ServerState = OverrideStateForRevokeApp(ServerState);
                    // State is announced after ServerState; OnPropertyChanges then adds
                    // CanSubscribe, CanUnSubscribe and possibly SupportsOfflineUse.
                    NotifyPropertyChanged("State");
                }
            }
        }

        public IProgressInfo Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress != value)
                {
                    progress = value;
                    NotifyPropertyChanged("Progress");
                }
            }
        }

        bool _showBorder;

        public bool ShowBorder
        {
            get
            {
                return _showBorder;
            }
            set
            {
                if (value != _showBorder)
                {
                    _showBorder = value;
                    NotifyPropertyChanged("ShowBorder");
                }
            }
        }

        bool _IsLaunching;

        public bool IsLaunching
        {
            get
            {
                return _IsLaunching;
            }
            set
            {
                if (value != _IsLaunching)
                {
                    _IsLaunching = value;
                    NotifyPropertyChanged("IsLaunching");
                }
            }
        }

        IMarker _Marker;

        public IMarker Marker
        {
            get
            {
                return _Marker;
            }
            set
            {
                if (value != _Marker)
                {
                    _Marker = value;
                    NotifyPropertyChanged("Marker");
                }
            }
        }

        /// <summary>
        /// Base resources report no server-side subscription; Subscribe and the server setters
        /// below do nothing unless a subclass overrides them.
        /// </summary>
        public virtual bool SupportsServerSideSubscription
        {
            get { return false; }
        }

        /// <summary>
        /// Only other ResourceBase instances are merged; any other IResource is ignored. State is
        /// taken from the newer copy unless the current state is a transition state, so a subscribe
        /// or unsubscribe already under way is not overwritten.
        /// </summary>
        public virtual void MergeFromNewerVersion(IResource newVersion)
        {
            ResourceBase rb = newVersion as ResourceBase;
            if (rb != null)
            {
                if (!SubscriptionStateUtils.IsATranssitionState(State))
                {
                    this.State = rb.State;
                }
                // Runs after State is updated, so the ServerState copied inside is mapped against
                // the new State.
                MergeFromServerVersion(rb);
            }
        }

        protected void MergeFromServerVersion(IResource newVersion)
        {
            // On any exception, the error goes to debug output and is rethrown; fields assigned
            // before the failure keep their new values.
            try
            {
                // ServerState and State are also managed by the client directly
                FriendlyName = newVersion.FriendlyName;
                Description = newVersion.Description;

                // Do not change the server state of demo resources.
                if (Config.DemoMode)
                {
                    if (!Utils.IsDemoResource(RID))
                    {
                        ServerState = newVersion.ServerState;
                    }
                }
                else
                {
                    ServerState = newVersion.ServerState;
                }

                Recommended = newVersion.Recommended;
                SubscriptionResponseReason = newVersion.SubscriptionResponseReason;
                // A null display order in the newer copy keeps the current one, so a copy without
                // ordering does not clear it.
                if (newVersion.DisplayOrder != null)
                {
                    DisplayOrder = newVersion.DisplayOrder;
                }
                if (newVersion.ServerSideDisplayOrder != null)
                {
                    ServerSideDisplayOrder = newVersion.ServerSideDisplayOrder;
                }
                // Contents are replaced through the existing collections, so the observable
                // objects stay the same.
                ListUtils.ReplaceContents(PublishedCategories, newVersion.PublishedCategories);
                ListUtils.ReplaceContents(ServerPlaylists, newVersion.ServerPlaylists);
                // Local playlists are taken from the newer copy only while the app is logically
                // subscribed; otherwise the current list is kept.
                if (SubscriptionStateUtils.IsLogicallySubscribed(State))
                {
                    ListUtils.ReplaceContents(Playlists, newVersion.Playlists);
                }
                // The prompt mode and keywords are copied as they are, including null.
                ObrotroOnlinePromptMode = newVersion.ObrotroOnlinePromptMode;

                Keywords = newVersion.Keywords;


            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Looks first for a per-user Uninstall registry entry whose ObrotroID matches RID. The
        /// first match ends the search, even if it has no LaunchString. It then falls back to the
        /// first playlist shortcut that exists on disk, and returns null if neither is found.
        /// </summary>
        public string LaunchCommandLine
        {
            get
            {
                // A missing Uninstall key skips straight to the playlist search.
                using (RegistryKey subkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
                {
                    if (subkey != null)
                    {
                        foreach (string subsubkeyname in subkey.GetSubKeyNames())
                        {
                            using (RegistryKey subsubkey = subkey.OpenSubKey(subsubkeyname))
                            {
                                // Each subkey is disposed after it is read; a missing or
                                // non-string ObrotroID value reads as null.
                                string resourceRID = subsubkey.GetValue("ObrotroID") as string;
                                if (RID == resourceRID)
                                {
                                    string launchString = subsubkey.GetValue("LaunchString") as string;
                                    if (launchString != null)
                                    {
                                        return launchString;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                // Playlist entries are turned into shortcut paths and checked in list order; the
                // first file that exists wins.
                if (Playlists != null)
                {
                    foreach (string play in this.Playlists)
                    {
                        string shortcut = ResourceUtils.PlaylistToShortcut(play);
                        if (File.Exists(shortcut))
                        {
                            return shortcut;
                        }
                    }
                }
                return null;
            }
        }

        #region IResourceViewModel Members


        /// <summary>
        /// Null means not specified; the XML constructor and SaveServerStateToXml read and write it
        /// only when it is present.
        /// </summary>
        public ObrotroOnlinePromptMode? ObrotroOnlinePromptMode
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Chains to the protected constructor first so the collections exist. FriendlyName,
        /// Description, ServerState, SubscriptionResponseReason and RecommendedMode are read
        /// without a null check, while LocalRegistryKey, ObrotroOnlinePromptMode and Keywords are
        /// optional.
        /// </summary>
        public ResourceBase(XmlElement e) : this()
        {
            // if this constructor is modified,
            // modify the corresponding MergeFromNewerVersion

            friendlyName = Utils.GetChildByTagName(e, "FriendlyName").InnerText;
            // The name, description and server state are written to their backing fields directly,
            // so no change notices are raised for them during construction.
            description = Utils.GetChildByTagName(e, "Description").InnerText;

            XmlElement el = Utils.GetChildByTagName(e, "LocalRegistryKey");
            if (el != null)
            {
                localRegistryKey = el.InnerText;
            }
            else
            {
                localRegistryKey = null;
            }

            // Enum.Parse needs the saved name of a defined value and throws otherwise. Assigning
            // the field also skips OverrideStateForRevokeApp.
            serverState = (ServerSubscriptionState)Enum.Parse(
                typeof(ServerSubscriptionState),
                Utils.GetChildByTagName(e, "ServerState").InnerText);
            ServerPlaylists = Utils.GetChildListByTagName(e, "ServerPlaylists");
            // The flag is true whenever the element exists, whatever its text;
            // SaveServerStateToXml writes an empty element for true and nothing for false.
            supportsFallbackFromOffline = Utils.GetChildByTagName(e, "SupportsFallbackFromOffline") != null;
            SubscriptionResponseReason = Utils.GetChildByTagName(e, "SubscriptionResponseReason").InnerText;

            string mode = Utils.GetChildByTagName(e, "RecommendedMode").InnerText;
            recommendedMode = (RecommendedMode)Enum.Parse(typeof(RecommendedMode), mode);

            List<string> usercategories = Utils.GetChildListByTagName(e, "Category");
            foreach (string cat in usercategories)
            {
                publishedCategories.Add(cat);
            }

            el = Utils.GetChildByTagName(e, "ObrotroOnlinePromptMode");
            if (el != null)
            {
                // Parsed by name, matching the ToString form that SaveServerStateToXml writes.
                this.ObrotroOnlinePromptMode = (ObrotroOnlinePromptMode)Enum.Parse(typeof(ObrotroOnlinePromptMode), el.InnerText);
            }

            el = Utils.GetChildByTagName(e, "Keywords");
            if (el != null)
            {
                Keywords = el.InnerText;
            }
        }

        /// <summary>
        /// Writes the same element names that the XML constructor reads, so a saved resource can be
        /// rebuilt from the output. Each server playlist and each category becomes its own repeated
        /// element, and LocalRegistryKey, ObrotroOnlinePromptMode and Keywords are left out when
        /// null. State, local playlists and the display orders are not written.
        /// </summary>
        public virtual void SaveServerStateToXml(XmlElement e)
        {
            Utils.AppendChild(e, "FriendlyName").InnerText = friendlyName;
            Utils.AppendChild(e, "Description").InnerText = description;
            Utils.AppendChild(e, "ServerState").InnerText = serverState.ToString();
            if (localRegistryKey != null)
            {
                Utils.AppendChild(e, "LocalRegistryKey").InnerText = localRegistryKey;
            }
            if (ServerPlaylists != null)
            {
                foreach (string playlist in ServerPlaylists)
                {
                    Utils.AppendChild(e, "ServerPlaylists").InnerText = playlist;
                }
            }
            if (supportsFallbackFromOffline)
            {
                Utils.AppendChild(e, "SupportsFallbackFromOffline");
            }
            foreach (string category in publishedCategories)
            {
                Utils.AppendChild(e, "Category").InnerText = category;
            }
            Utils.AppendChild(e, "RecommendedMode").InnerText = recommendedMode.ToString();
            Utils.AppendChild(e, "SubscriptionResponseReason").InnerText = this.SubscriptionResponseReason;

            if (this.ObrotroOnlinePromptMode != null)
            {
                // ToString on the nullable yields the enum name, which Enum.Parse in the
                // constructor accepts.
                Utils.AppendChild(e, "ObrotroOnlinePromptMode").InnerText = ObrotroOnlinePromptMode.ToString();
            }
            if (this.Keywords != null)
            {
                Utils.AppendChild(e, "Keywords").InnerText = this.Keywords;
            }
        }

        /// <summary>
        /// Returns RID, so log and debug text shows the identifier rather than the name.
        /// </summary>
        public override string ToString()
        {
            return this.RID;
        }

        /// <summary>
        /// Adds derived notices for a changed property before the base handling. A State change
        /// re-announces CanSubscribe and CanUnSubscribe. When the app is no longer logically
        /// subscribed, it also drops any SupportsOfflineUse override, so the property returns to
        /// its configured default.
        /// </summary>
        protected override void OnPropertyChanges(ref PropertyChangeBlock block, string name)
        {
            if (Eq(name, "State"))
            {
                this.NotifyPropertyChanged(ref block, "CanSubscribe");
                this.NotifyPropertyChanged(ref block, "CanUnSubscribe");

                if (!SubscriptionStateUtils.IsLogicallySubscribed(State))
                {
                    if (supportsOfflineUseOverride.HasValue)
                    {
                        supportsOfflineUseOverride = null;
                        NotifyPropertyChanged(ref block, "SupportsOfflineUse");
                    }
                }
            }
            // Both tooltips start with FriendlyName, so both are re-announced.
            if (Eq(name, "FriendlyName"))
            {
                this.NotifyPropertyChanged(ref block, "StoreToolTip");
                this.NotifyPropertyChanged(ref block, "MyAppToolTip");
            }
            if (Eq(name, "SupportsOfflineUse"))
            {
                // MyAppToolTip reads SupportsOfflineUse, so it is re-announced here.
                NotifyPropertyChanged_NoCheck("MyAppToolTip");
            }
            base.OnPropertyChanges(ref block, name);
        }

        /// <summary>
        /// Creates both observable collections, owned by this resource, and an empty
        /// ServerPlaylists, so none of them is null after construction.
        /// </summary>
        protected ResourceBase()
        {
            publishedCategories = new OwnedObservableCollection<IResource, string>(this);
            playlists = new OwnedObservableCollection<IResource, string>(this);
            this.ServerPlaylists = new List<string>();
        }

        public override void DbDumpChild(XmlElement parent, string options)
        {
            // This is a base class so we will still want something to show up
            // even though in this case we otherwise have nothing to show.
            XmlElement child = Utils.AppendChild(parent, "ResourceBase");
            DbDumpSelf(child, options);
        }
        /// <summary>
        /// Dumps the backing state field rather than the property, and passes Progress the options
        /// with ",!presource" appended. On any exception an Exception element with the message is
        /// added, and the base dump is skipped.
        /// </summary>
        public override void DbDumpSelf(XmlElement e, string options)
        {
            try
            {
                Utils.AppendChild(e, "RID").InnerText = RID;
                Utils.AppendChild(e, "State").InnerText = Enum.GetName(typeof(SubscriptionState), state);
                Utils.AppendChild(e, "FriendlyName").InnerText = FriendlyName;
                Utils.AppendChild(e, "Description").InnerText = Description;
                foreach (string c in this.PublishedCategories)
                {
                    Utils.AppendChild(e, "Category").InnerText = c;
                }

                // The PlayLists wrapper is written only when there is at least one playlist.
                if (Playlists != null && Playlists.Count > 0)
                {
                    XmlElement pl = Utils.AppendChild(e, "PlayLists");
                    foreach(string s in Playlists)
                    {
                        Utils.AppendChild(pl, "PlayList").InnerText = s;
                    }
                }

                if (Progress != null)
                {
                    Progress.DbDumpChild(e, options + ",!presource");
                }

                Utils.AppendChild(e, "SubscriptionResponseReason").InnerText = SubscriptionResponseReason;

                base.DbDumpSelf(e, options);
            }
            catch (Exception ex)
            {
                Utils.AppendChild(e, "Exception").InnerText = ex.Message;
            }
        }

        #region IResource Members

        #region IResource Members


        string _Keywords;
        public string Keywords
        {
            get
            {
                return _Keywords;
            }
            set
            {
                if (_Keywords != value)
                {
                    _Keywords = value;
                    NotifyPropertyChanged("Keywords");
                }
            }
        }

        public bool ShowOnDesktop { get; set; }

        /// <summary>
        /// The same for as long as what the app's entries are made from (its name, description and
        /// client types) stays the same.
        /// </summary>
        public string GetThumbprint()
        {
            // The "|" separators keep, for example, name "ab" with description "c" apart from name
            // "a" with description "bc".
            return Utils.StrongIDFromName(FriendlyName + "|" + Description + "|" + ExtensionClientTypes, 20);
        }

        #endregion
        /// <summary>
        /// The default ignores the workflow data and returns a new SubscriptionData; Unsubscribe
        /// and the two server setters below do nothing unless they are overridden.
        /// </summary>
        public virtual ISubscriptionData Subscribe(ISubscriptionData workflowData, bool allowCredUi)
        {
            return new SubscriptionData();
        }

        public virtual void Unsubscribe(bool allowCredUi)
        {
        }

        public virtual void SetServerPlaylists(IEnumerable<string> playlists, bool allowCredUi)
        {
        }

        public virtual void SetServerDisplayOrder(bool allowCredUi)
        {
        }

        #endregion
    }
}
