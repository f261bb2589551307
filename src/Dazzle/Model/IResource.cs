/*
 * Declares the app interface that the model and UI share: identity and owning store, display text
 * and images, ordering, the local subscription State and the ServerState, playlists, progress, and
 * the operations to subscribe, unsubscribe, install and merge in a newer copy. IResourceViewModel
 * holds the view-only border and marker that IResource inherits, and pIResource lists property
 * names as strings.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Dazzle.Model {
    public interface IResourceViewModel {
        bool ShowBorder { get; set; }
        IMarker Marker { get; set; }
    }

    public interface IResource : INotifyPropertyChanged, IResourceViewModel, IDbDump {
        /// <summary>
        /// GlobalState.GetResourceById matches on this with ==, so the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        string RID { get; }
        IProvider Provider { get; }

        string FriendlyName { get; }
        string Description { get; }

        bool SupportsOfflineUse { get; set; }
        bool SupportsFallbackFromOffline { get; }
        bool HaveSuitableClient { get; }
        string ExtensionClientTypes { get; }            //  Gets an opaque string about the client requirements to support launching this resource

        string ImageFile16 { get; }
        string ImageFile32 { get; }
        string ImageFile48 { get; }
        string ImageFile256 { get; }

        string LocalRegistryKey { get; set; }

        /// <summary>
        /// Typed as IComparable so any comparable key can order apps; keys that meet in one
        /// comparison must be of types that can compare with each other.
        /// </summary>
        IComparable DisplayOrder { get; set; }

        string LaunchCommandLine { get; }

        /// <summary>
        /// The address that powers off the machine that the app runs on; null when the store
        /// gives none.
        /// </summary>
        Uri PoweroffUrl { get; }

        ObservableCollection<string> PublishedCategories { get; }
        RecommendedMode Recommended { get; }
        /// <summary>
        /// GlobalState reads this through IsLogicallySubscribedAndRemovedFromProvider and
        /// UpdateAvailable to pick apps removed from their store or with updates waiting.
        /// </summary>
        SubscriptionState State { get; set; }
        /// <summary>
        /// GlobalState picks approved, denied and revoked apps by comparing this to a single value,
        /// and leaves revoked ones out of the syncable list.
        /// </summary>
        ServerSubscriptionState ServerState { get; set; }
        string SubscriptionResponseReason { get; }
        bool CanSubscribe { get; }
        bool CanUnSubscribe { get; }
        ObservableCollection<string> Playlists { get; }
        IList<string> ServerPlaylists { get; set; }
        IComparable ServerSideDisplayOrder { get; set; }
        
        /// <summary>
        /// GlobalState.HasDownloads reads Job and InProgress from this for every app.
        /// </summary>
        IProgressInfo Progress { get; set; }

        
        /// <summary>
        /// Together with ServerState, decides whether GlobalState.GetSyncableResourcesExceptRevoked
        /// includes the app.
        /// </summary>
        bool SupportsServerSideSubscription { get; }

        IEnumerable<string> FileExtensions { get; }


        /// <summary>
        /// Called on an existing (probably current) instance where we are merging in data 
        /// From a newer (most likely from the server) version of the resource
        /// </summary>
        void MergeFromNewerVersion(IResource newVersion);


        ISubscriptionData Subscribe(ISubscriptionData subscriptionData, bool allowCredUi);
        void Unsubscribe(bool allowCredUi);

        void SetServerPlaylists(IEnumerable<string> playlists, bool allowCredUi);
        void SetServerDisplayOrder(bool allowCredUi);
        InstallerJob.Status Install(bool isInitialSubscribe, bool allowCredUI);

        ObrotroOnlinePromptMode? ObrotroOnlinePromptMode { get; }

        bool IsLaunching { get; set; }

        string Keywords { get; }

        /// <summary>
        /// Whether the app's entry goes on the desktop too.
        /// </summary>
        bool ShowOnDesktop { get; }

        /// <summary>
        /// Identifies what the app's installed entries are made from, so that a change shows.
        /// </summary>
        string GetThumbprint();

        string StoreToolTip { get; }
        string MyAppToolTip { get; }
    }

    /// <summary>
    /// String names of properties, each equal to its constant's name; most match an IResource
    /// member.
    /// </summary>
    public static class pIResource {
        public const string IdWithinFarm = "IdWithinFarm";
        public const string RID = "RID";
        public const string Provider = "Provider";
        public const string FriendlyName = "FriendlyName";
        public const string Description = "Description";
        public const string DisplayOrder = "DisplayOrder";
        public const string ServerSideDisplayOrder = "ServerSideDisplayOrder";
        public const string SupportsOfflineUse = "SupportsOfflineUse";
        public const string SupportsFallbackFromOffline = "SupportsFallbackFromOffline";
        public const string ImageFile16 = "ImageFile16";
        public const string ImageFile32 = "ImageFile32";
        public const string ImageFile48 = "ImageFile48";
        public const string ImageFile256 = "ImageFile256";
        public const string Progress = "Progress";
        public const string PublishedCategories = "PublishedCategories";
        public const string Playlists = "Playlists";
        public const string Recommended = "Recommended";                // actually recommended/required.
        public const string State = "State";
        public const string ServerState = "ServerState";
        public const string SubscriptionWorkflowURL = "SubscriptionWorkflowURL";
        public const string CanSubscribe = "CanSubscribe";
        public const string CanUnSubscribe = "CanUnSubscribe";
        public const string ShowBorder = "ShowBorder";
        public const string IsLaunching = "IsLaunching";
        public const string Marker = "Marker";
        public const string SubscriptionResponseReason = "SubscriptionResponseReason";
        public const string LocalRegistryKey = "LocalRegistryKey";

        public const string StoreToolTip = "StoreToolTip";
        public const string MyAppToolTip = "MyAppToolTip";
}
}
