using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dazzle.AppMonitor.Helper;
using Dazzle.AppMonitor.Helper.StoresUi;
using Dazzle.AppMonitor.WpfUi.Windows.EditFarms;
using Dazzle.BrowserLauncher;
using Dazzle.Install;
using Dazzle.Logger;
using Dazzle.Model;
using Shared;

namespace Dazzle.AppMonitor.Control
{
    /// <summary>
    /// WPF UI implementation of IStoreOperations, delegating to Controller and supporting classes.
    /// All Controller access is marshalled to the main UI thread.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class StoreOperations : Shared.Settings.IStoreOperations
    {
        private IConfigUtilsStub _configUtilsStub = new ConfigUtilsStub();

        private readonly TimeSpan _addStoreTimeout;

        // Placeholder icon as a base64 data URI, shared by all subscribed resources without their
        // own image (embedded Win48.png). Built once on first use.
        private static readonly Lazy<string> _placeholderIconUri = new Lazy<string>(LoadPlaceholderIconUri);

        internal static string PlaceholderIconUri => _placeholderIconUri.Value;

        public StoreOperations(IConfigUtilsStub configUtilsStub)
            : this(configUtilsStub, TimeSpan.FromMinutes(5))
        {
        }

        internal StoreOperations(IConfigUtilsStub configUtilsStub, TimeSpan addStoreTimeout)
        {
            _configUtilsStub = configUtilsStub;
            _addStoreTimeout = addStoreTimeout;
        }

        /// <summary>
        /// Retrieves all stores from the WPF UI Controller.
        /// Can be called from any thread, Controller accessed on Dispatcher automatically.
        /// The store list is read in a single dispatched call; after the dispatch, subscribed-resource
        /// icons are prefetched on a background threadpool thread.
        /// </summary>
        public IReadOnlyList<Shared.Settings.StoreInfo> GetStores()
        {
            List<ConfigUiStore> stores = null;

            InvokeOnDispatcherAndRethrow(() => {
                stores = GetStoresList().ToList();
            });

            PrefetchSubscribedResourceIcons(stores);

            // Mapping runs on the calling thread after the dispatch, so the policy checks in
            // MapToStoreInfo read each store outside the UI thread. The prefetch is
            // fire-and-forget and does not delay the return.
            return stores.Select(s => MapToStoreInfo(s)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Adds a new store by triggering the UI Controller's add account flow.
        /// With the new settings UI, waits until the flow finishes, login fails or the timeout elapses.
        /// </summary>
        public void AddStore()
        {
            if (Controller.TriggerAddAccount == null)
            {
                Tracer.Misc.Error("AddStore: TriggerAddAccount is not initialized, cannot start add-account flow.");
                return;
            }

            ManualResetEventSlim addAccountComplete = null;
            EventHandler eventHandler = null;
            if (Config.IsNewSettingsUIEnabled)
            {
                // Handlers are registered before the flow is triggered so that a finish or
                // login-failure event raised quickly is not missed.
                addAccountComplete = new ManualResetEventSlim(false);
                eventHandler = (_, __) => addAccountComplete.Set();
                Shared.EventManager.Register("AddAccountFlowFinished", eventHandler);
                Shared.EventManager.Register("LoginFailed", eventHandler);
            }

            // The flag is copied into a local before dispatching so the lambda uses the value read
            // when this call began.
            bool activateWindow = Config.IsNewSettingsUIEnabled;
            Controller.SafeWpfDispatcherInvoke(() => {
                Controller.TriggerAddAccount?.Invoke(activateWindow);
            });

            if (addAccountComplete != null)
            {
                try
                {
                    // This blocks the calling thread for up to the timeout, five minutes by
                    // default. Calling it from the UI thread would stall the dispatcher that runs
                    // the add-account flow.
                    if (!addAccountComplete.Wait(_addStoreTimeout))
                    {
                        Tracer.Misc.Error("AddStore: Timed out waiting for add account to complete.");
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Misc.Error(ex, "AddStore: Exception while waiting for add account to complete.");
                }
                finally
                {
                    // Both events share one handler, so they are unregistered together even on
                    // timeout or exception. The wait handle itself is not disposed here.
                    Shared.EventManager.Unregister(new List<string> { "AddAccountFlowFinished", "LoginFailed" }, eventHandler);
                }
            }
        }

        public static IEnumerable<ConfigUiStore> GetStoresList()
        {
            List<ConfigUiStore> storesList = Controller.getAllStores().ToList();
            // Primary stores sort first, and all other stores sort by ordinal name. For example,
            // "b" primary, "C" and "a" order as "b", "C", "a", because ordinal puts uppercase
            // before lowercase. Two primaries compare as -1 both ways, so their relative order is
            // not stable.
            storesList.Sort((a, b) => !ReferenceEquals(a, b)
                ? (!a.IsPrimary
                    ? (!b.IsPrimary
                        ? string.Compare(a.StoreName, b.StoreName, StringComparison.Ordinal)
                        : 1)
                    : -1)
                : 0);
            return storesList;
        }

        /// <summary>
        /// Removes store from configuration.
        /// Unsubscribes its resources, cleans its shared configuration storage and deletes the provider.
        /// </summary>
        public void RemoveStore(string storeId)
        {
            // Validate input before switching to UI thread
            if (string.IsNullOrWhiteSpace(storeId))
            {
                Tracer.Misc.Error("RemoveStore: Store ID cannot be null or empty.");
                return;
            }

            ConfigUiStore storeToRemove = null;

            // Resources are unsubscribed on the UI thread in the same dispatch that finds the
            // store, so the store seen here is the one uninstalled.
            InvokeOnDispatcherAndRethrow(() => {
                // First, find the store in Controller's current view model
                storeToRemove = FindConfigUiStore(storeId);

                if (storeToRemove != null)
                {
                    UninstallResourcesFromRemovedStore(storeToRemove);
                }
            });

            if (storeToRemove == null)
            {
                Tracer.Misc.Error("RemoveStore: Store with ID '" + storeId + "' not found.");
                return;
            }

            if (storeToRemove.IsPrimary)
            {
                Tracer.Misc.Trace("RemoveStore: AccountChangeNotification called from Remove_Click button.");
            }

            // Close the browser if the store being removed is the current provider.
            if (Controller.State.CurrentProvider != null &&
                Controller.State.CurrentProvider.ID == storeToRemove.Id)
            {
                // The browser is exited before storage cleanup and provider deletion, so it is not
                // still using the provider being removed.
                CtxBrowserHelper.ExitBrowser();
            }

            // Cleanup failures are logged inside and never stop the provider deletion below.
            CleanStorageFromSharedConfig(storeToRemove);

            if (storeToRemove.SourceProvider != null)
            {
                // New settings UI: reclassify mirror admin stores after a primary store is deleted.
                Action postProviderDeletion = null;
                if (Config.IsNewSettingsUIEnabled)
                {
                    // The callback runs after DeleteProvider finishes. It reclassifies against the
                    // store list at that point, which no longer includes the deleted store.
                    // RefreshActiveUi is called outside the dispatch.
                    postProviderDeletion = () =>
                    {
                        Controller.SafeWpfDispatcherInvoke(() => {
                            ReclassifyAdminStoresAfterPrimaryDeletion(storeToRemove, GetStoresList());
                            // Switch to another provider
                            Controller.SetCurrentProvider(false);
                        });

                        ConfigureStoresUi.Instance.RefreshActiveUi();
                    };
                }

                Controller.SafeWpfDispatcherInvoke(() => {
                    Controller.DeleteProvider(storeToRemove.SourceProvider, postProviderDeletion);
                });
            }
        }

        /// <summary>
        /// Updates store properties. Persists the change to storage and notifies AMLSetStoreConfiguration.
        /// </summary>
        public Shared.Settings.StoreUpdateResult UpdateStore(Shared.Settings.StoreInfo editedStoreInfo)
        {
            if (editedStoreInfo == null || string.IsNullOrWhiteSpace(editedStoreInfo.Id))
            {
                Tracer.Misc.Error("UpdateStore: StoreInfo or Id is null/empty.");
                return Shared.Settings.StoreUpdateResult.InvalidInput;
            }

            // Validate on the main UI thread (required for Controller access)
            List<ConfigUiStore> allStores = null;
            // Only the snapshot is taken on the UI thread. The lookup, validation and field edits
            // below run on the caller's thread against these same objects.
            InvokeOnDispatcherAndRethrow(() => {
                allStores = Controller.getAllStores().ToList();
            });

            var storeToEdit = FindConfigUiStore(editedStoreInfo.Id, allStores);

            if (storeToEdit == null)
            {
                Tracer.Misc.Error("UpdateStore: Store with ID '" + editedStoreInfo.Id + "' not found.");
                return Shared.Settings.StoreUpdateResult.StoreNotFound;
            }

            // Trim the name before validation so the same trimmed value is persisted below.
            editedStoreInfo.Name = editedStoreInfo.Name?.Trim();

            // Validate store name non-empty and length limit
            if (!ValidateStoreNameLength(editedStoreInfo.Name))
            {
                return Shared.Settings.StoreUpdateResult.InvalidName;
            }

            // Validate store name uniqueness
            if (IsStoreNameDuplicate(editedStoreInfo.Id, editedStoreInfo.Name, allStores))
            {
                return Shared.Settings.StoreUpdateResult.DuplicateName;
            }

            // Persistence runs only when name, description or URL actually changed. An unchanged
            // edit still reports Success.
            if (editedStoreInfo.Name != storeToEdit.StoreName ||
                editedStoreInfo.Description != storeToEdit.Description ||
                editedStoreInfo.Url != storeToEdit.ConfigUrl)
            {
                // The live store object is changed before persisting. If persistence fails, the
                // in-memory values stay edited even though PersistenceFailed is returned.
                storeToEdit.StoreName = editedStoreInfo.Name;
                storeToEdit.Description = editedStoreInfo.Description;
                storeToEdit.ConfigUrl = editedStoreInfo.Url;

                try
                {
                    UpdateStore(storeToEdit);
                }
                catch (Exception ex)
                {
                    Tracer.Misc.Error(ex, "UpdateStore: persistence failed for store '{0}'.", editedStoreInfo.Id);
                    return Shared.Settings.StoreUpdateResult.PersistenceFailed;
                }
            }

            return Shared.Settings.StoreUpdateResult.Success;
        }

        /// <summary>
        /// Retrieves subscribed resources for a specific store.
        /// Returned data is encapsulated in ResourceInfo object.
        /// </summary>
        public IReadOnlyList<Shared.Settings.ResourceInfo> GetSubscribedResources(string storeId)
        {
            // Validate input outside to avoid unnecessary dispatcher operations
            if (string.IsNullOrWhiteSpace(storeId))
            {
                Tracer.Misc.Error("GetSubscribedResources: Store ID cannot be null or empty.");
                return Array.Empty<Shared.Settings.ResourceInfo>();
            }

            List<IResource> subscribedResources = null;
            InvokeOnDispatcherAndRethrow(() => {
                // Find the store by ID
                ConfigUiStore store = FindConfigUiStore(storeId);
                if (store == null)
                {
                    Tracer.Misc.Error("GetSubscribedResources: Store with ID '" + storeId + "' not found.");
                    return;
                }

                subscribedResources = GetSubscribedResources(store).ToList();
            });

            if (subscribedResources == null)
            {
                return Array.Empty<Shared.Settings.ResourceInfo>();
            }

            // ImageFile32 may block; this runs off the UI thread.
            return subscribedResources.Select(r => new Shared.Settings.ResourceInfo()
            {
                Name = r.FriendlyName,
                IconUri = ResolveIconUri(r)
            }).ToList().AsReadOnly();
        }

        /// <summary>
        /// Enables or disables a store. Must manage both on/off state and subscriptions.
        /// When enabling: re-enables the account and its subscribed resources and installs FTA.
        /// When disabling: unsubscribes from resources and uninstalls FTA.
        /// </summary>
        public void SetStoreEnabled(string storeId, bool enabled)
        {
            // Validate input outside to avoid unnecessary dispatcher operations
            if (string.IsNullOrWhiteSpace(storeId))
            {
                Tracer.Misc.Error("SetStoreEnabled: Store ID cannot be null or empty.");
                return;
            }

            ConfigUiStore store = null;
            InvokeOnDispatcherAndRethrow(() => {
                store = FindConfigUiStore(storeId);
            });

            if (store == null)
            {
                Tracer.Misc.Error("SetStoreEnabled: Store with ID '" + storeId + "' not found.");
                return;
            }

            // Equal state is a no-op and skips the provider switch. A store disabled by GACS can
            // still be disabled, but it can never be enabled.
            if (store.Enabled == enabled)
            {
                return;
            }
            else if (enabled)
            {
                if (store.DisabledByGACS)
                {
                    Tracer.Misc.Trace("SetStoreEnabled: Store '{0}' is disabled by GACS, cannot enable.", storeId);
                    return;
                }

                EnableStore(store);
            }
            else
            {
                DisableStore(store);
            }

            // After any change, the current provider may be missing or disabled, so another
            // enabled store's provider is selected.
            Controller.SafeWpfDispatcherInvoke(() => {
                SwitchToEnabledProvider(GetStoresList());
            });
        }

        public bool CanAddStore()
        {
            switch (Config.AllowAddStore)
            {
                case AllowAddStore.none:
                    return false;
                case AllowAddStore.admins:
                case AllowAddStore.enabled:
                    return true;
                default:
                    // An unknown policy value falls back to allowing add, matching the admins and
                    // enabled cases.
                    Tracer.Misc.Error("CanAddStore: unrecognised AllowAddStore value '{0}'; defaulting to enabled.", Config.AllowAddStore);
                    return true;
            }
        }

        /// <summary>
        /// After the primary store is deleted, other remaining stores that are admin-configured
        /// via Merchandising ("True" or "MS") have their flag reset to "False".
        /// Nothing changes when the stores are configured by the Merchandising Server.
        /// </summary>
        internal static void ReclassifyAdminStoresAfterPrimaryDeletion(ConfigUiStore deletedStore, IEnumerable<ConfigUiStore> remainingStores)
        {
            // Only deleting the primary store triggers reclassification, and never while the
            // Merchandising Server configures the stores.
            if (deletedStore == null || !deletedStore.IsPrimary || Config.ConfiguredByMerchandisingServer)
            {
                return;
            }

            foreach (var store in remainingStores)
            {
                if (store?.SourceProvider != null)
                {
                    var administrator = store.SourceProvider.ConfiguredByAdministator;
                    // "True" and "MS" are matched case-insensitively. Every other value, including
                    // null, is left unchanged.
                    if (string.Compare(administrator, "True", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(administrator, "MS", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        store.SourceProvider.ConfiguredByAdministator = "False";
                    }
                }
            }
        }

        internal static bool IsStoreNameEmpty(string storeName)
        {
            bool isEmpty = string.IsNullOrWhiteSpace(storeName);
            if (isEmpty)
            {
                Tracer.Misc.Trace("Invalid storename:{0}", storeName);
            }
            return isEmpty;
        }

        internal static bool ValidateStoreNameLength(string storeName)
        {
            // The name has already been trimmed by UpdateStore, so the limit of 255 is applied to
            // the stored value. Null or whitespace fails before Trim can be called on null.
            bool ok = !IsStoreNameEmpty(storeName) && storeName.Trim().Length <= 255;
            if (!ok)
            {
                Tracer.Misc.Trace("Invalid storename length:{0}", storeName);
            }
            return ok;
        }

        internal static bool IsStoreNameDuplicate(string storeId, string storeName, IEnumerable<ConfigUiStore> stores)
        {
            // The match ignores case, so "Store" and "store" collide. The store's own Id is
            // excluded, so keeping its current name passes. A store with a null StoreName would
            // throw here.
            bool isDuplicate = stores.Any(store =>
                store.Id != storeId && store.StoreName.Equals(storeName, StringComparison.OrdinalIgnoreCase));
            if (isDuplicate)
            {
                Tracer.Misc.Trace("Duplicate storename:{0}", storeName);
            }
            return isDuplicate;
        }

        internal static void UpdateStore(ConfigUiStore store)
        {
            InvokeOnDispatcherAndRethrow(() => {
                StoreConfig.UpdateStore(store, null);
                Controller.AMLSetStoreConfiguration();
            });
        }

        internal static ConfigUiStore FindConfigUiStore(string storeId, IEnumerable<ConfigUiStore> stores = null)
        {
            // The Id match ignores case. Without a list, this reads Controller state and so must
            // run on the UI thread.
            return (stores ?? Controller.getAllStores())
                .FirstOrDefault(s => string.Equals(s.Id, storeId, StringComparison.OrdinalIgnoreCase));
        }

        internal static IEnumerable<IResource> GetSubscribedResources(ConfigUiStore store)
        {
            IProvider provider = store.SourceProvider;
            if (provider == null)
            {
                return new List<IResource>();
            }

            // The result is lazy and reads Controller.State when enumerated, so callers call
            // ToList inside a dispatch.
            return Controller.State.Resources
                .Where(resource =>
                    SubscriptionStateUtils.IsLogicallySubscribed(resource.State) &&
                    resource.Provider != null &&
                    resource.Provider.ID == provider.ID);
        }

        internal void CleanStorageFromSharedConfig(ConfigUiStore store)
        {
            try
            {
                Tracer.Misc.Trace("Clean storage from SharedConfig.");

                var handle = AccountConfig.GACS.GacsHandleRegistry.GetGacsHandle(store.ConfigUrl);

                if (store.IsCloudAccount)
                {
                    // Use scheme, host and port only (no path, no trailing slash)
                    var uri = new Uri(store.ConfigUrl);
                    var urlToDelete = $"{uri.Scheme}://{uri.Host}:{uri.Port}";
                    Tracer.Misc.Trace("Cloud store URL {0}, normalized to: {1}", store.ConfigUrl, urlToDelete);
                    _configUtilsStub.DeleteStoreFromStorage(urlToDelete, handle);
                }
                else
                {
                    // Prefer ftuUrl, fall back to logon point
                    string url = _configUtilsStub.GetFtuUrlBySrIdFromRegistry(store.ServiceRecordID);
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        Tracer.Misc.Trace("Cleaning ftuUrl {0}", url);
                        _configUtilsStub.DeleteStoreFromStorage(url, handle);
                    }
                    else
                    {
                        string logonPoint = _configUtilsStub.GetDefaultLogonPointBySrIdFromRegistry(store.ServiceRecordID);
                        if (!string.IsNullOrWhiteSpace(logonPoint))
                        {
                            Tracer.Misc.Trace("Cleaning logon point {0}", logonPoint);
                            _configUtilsStub.DeleteStoreFromStorage(logonPoint, handle);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Misc.Error(ex, "Error cleaning storage from store: {0}", store.Description);
            }
        }

        internal static void EnableStore(ConfigUiStore store)
        {
            InvokeOnDispatcherAndRethrow(() => {
                List<IResource> subscribedResources = GetSubscribedResources(store).ToList();

                // Without a service record ID on the store, the account is enabled after a refresh
                // through the callback, using the provider's own ID.
                if (string.IsNullOrWhiteSpace(store.ServiceRecordID))
                {
                    Action enableAccount = () => { Receiver.EnableAccount(store.SourceProvider.ServiceRecordId ?? store.Id, true); };

                    Controller.Refresh(RefreshMode.GlobalRefreshOnRefreshButtonOnly, CredUIMode.None, enableAccount, UserIntent.AddAccount, store.SourceProvider);
                }
                else
                {
                    Receiver.EnableAccount(store.ServiceRecordID, true);
                }

                // EnabledUserOverride is set inside the dispatch, but Refresh may run
                // enableAccount later.
                store.SourceProvider.EnabledUserOverride = true;

                // Re-enable the already subscribed resources.
                foreach (IResource r in subscribedResources)
                {
                    // Clear the "locally unsubscribed" flag
                    ResourceSubscriptionStateUtils.ClearFlag(r, SubscriptionState.LocallyUnsubscribed);

                    // Calling FTA APIs to create shortcuts and associate files
                    InstallAPI.EnableFTA(r);
                }
            });
        }

        internal static void DisableStore(ConfigUiStore store, List<IResource> subscribedResources = null)
        {
            // Like RemoveStore, the browser is exited before the provider stops being usable.
            if (Controller.State.CurrentProvider != null && Controller.State.CurrentProvider.ID == store.Id)
            {
                CtxBrowserHelper.ExitBrowser();
            }

            InvokeOnDispatcherAndRethrow(() => {
                if( subscribedResources == null)
                {
                    subscribedResources = GetSubscribedResources(store).ToList();
                }
                foreach (IResource r in subscribedResources)
                {
                    // Mark the resource as locally unsubscribed
                    ResourceSubscriptionStateUtils.SetFlag(r, SubscriptionState.LocallyUnsubscribed);

                    InstallAPI.DisableFTA(r);
                    SubscriptionsController.UnsubscribeLocallyInBackground(r);
                }

                // Disabling needs no refresh, unlike EnableStore; a store without a service record
                // was registered under its own ID.
                Receiver.EnableAccount(store.ServiceRecordID ?? store.Id, false);
                store.SourceProvider.EnabledUserOverride = false;

            });
        }

        internal static void SwitchToEnabledProvider(IEnumerable<ConfigUiStore> allStores)
        {
            if (Controller.State.CurrentProvider == null)
            {
                int count = 0;
                ConfigUiStore enabledStore = null;
                foreach (var store in allStores)
                {
                    if (store.Enabled)
                    {
                        count += 1;
                        enabledStore = store;
                    }
                }
                // Direct selection happens only when exactly one store is enabled and it is
                // PNAgent or brokers. Other cases fall through to the loop below.
                if (count == 1)
                {
                    if (enabledStore != null && enabledStore.SourceProvider.StoreType == StoreType.PNAgent ||
                        enabledStore != null && enabledStore.SourceProvider.StoreType == StoreType.brokers)
                    {
                        Controller.ChangeProvider(enabledStore.SourceProvider);
                    }
                }
            }

            // Change to an enabled store's provider
            if (Controller.State.CurrentProvider == null ||
                Controller.State.CurrentProvider != null && !Controller.State.CurrentProvider.Enabled)
            {
                // The first enabled store that matches becomes the current one; the stores after
                // it are then skipped.
                foreach (var store in allStores)
                {
                    if (store.Enabled && (Controller.State.CurrentProvider == null || !Controller.State.CurrentProvider.Enabled))
                    {
                        if (Controller.State.Providers != null && Controller.State.Providers.Count > 0)
                        {
                            foreach (IProvider providerInState in Controller.State.Providers)
                            {
                                // Check if the store is the controller's provider state.
                                if (String.Equals(store.SourceProvider.ID, providerInState.ID, StringComparison.OrdinalIgnoreCase))
                                {
                                    Controller.ChangeProvider(providerInState);
                                }
                            }
                        }
                        else
                        {
                            IProvider provider = store.SourceProvider;
                            // Without providers in state, the store's provider is used directly
                            // and its Mandatory setting is cleared first.
                            provider.Settings.IsMandatory = false;
                            Controller.ChangeProvider(provider);
                        }
                    }
                }
            }
        }

        private void UninstallResourcesFromRemovedStore(ConfigUiStore store)
        {
            using (Tracer.Misc.Block(nameof(UninstallResourcesFromRemovedStore)))
            {
                foreach (IResource r in GetSubscribedResources(store).ToList())
                {
                    // The override is cleared on each resource's provider, which is the removed
                    // store's provider, since GetSubscribedResources filters by its ID.
                    r.Provider.EnabledUserOverride = false;
                    SubscriptionsController.UnsubscribeLocallyInBackground(r);
                }
            }
        }

        /// <summary>
        /// Base64 data URI of a raw PNG icon path, or empty if the file is missing/unreadable.
        /// </summary>
        private static string GetPngDataUri(string iconPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(iconPath) && File.Exists(iconPath))
                {
                    byte[] rawData = File.ReadAllBytes(iconPath);
                    return $"data:image/png;base64,{Convert.ToBase64String(rawData)}";
                }
            }
            catch (Exception exc)
            {
                Tracer.Misc.Error(exc, "GetSubscribedResources: Failed to get data URI for: {0}", iconPath);
            }
            // An empty result signals that the placeholder should be used. A missing file and a
            // read error look the same to the caller.
            return string.Empty;
        }

        /// <summary>
        /// Data URI for a resource's icon:
        ///   1. the resource's image file (<see cref="IResource.ImageFile32"/>); reading it may
        ///      block, so never call this from the UI thread;
        ///   2. otherwise the embedded Win48.png placeholder.
        /// </summary>
        private static string ResolveIconUri(IResource resource)
        {
            string dataUri = GetPngDataUri(resource.ImageFile32);
            if (!string.IsNullOrEmpty(dataUri))
            {
                return dataUri;
            }
            // This may itself be empty if the embedded image failed to load. Lazy caches that
            // empty value for the life of the process.
            return _placeholderIconUri.Value;
        }

        /// <summary>
        /// Base64 data URI of the embedded Win48.png placeholder.
        /// </summary>
        private static string LoadPlaceholderIconUri()
        {
            try
            {
                var resourceInfo = Application.GetResourceStream(
                    new Uri("pack://application:,,,/Dazzle;component/WpfUi/Images/Win48.png"));
                if (resourceInfo?.Stream == null)
                {
                    return string.Empty;
                }

                using (var stream = resourceInfo.Stream)
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return $"data:image/png;base64,{Convert.ToBase64String(memoryStream.ToArray())}";
                }
            }
            catch (Exception ex)
            {
                Tracer.Misc.Error(ex, "GetSubscribedResources: failed to load Win48 placeholder icon; icons without a real image will be empty.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves every subscribed resource's icon off the UI thread, ahead of rendering.
        /// The resources are collected on the UI thread; reading <see cref="IResource.ImageFile32"/>
        /// may block, so it runs on a threadpool thread.
        /// </summary>
        private static void PrefetchSubscribedResourceIcons(IEnumerable<ConfigUiStore> stores)
        {
            var storeList = stores.ToList();
            Task.Run(() =>
            {
                try
                {
                    List<IResource> resources = new List<IResource>();
                    Controller.SafeWpfDispatcherInvoke(() =>
                    {
                        // The resource list is built on the UI thread because
                        // GetSubscribedResources reads Controller state. Only the ImageFile32
                        // reads run on the pool thread.
                        resources = storeList.SelectMany(GetSubscribedResources).ToList();
                    });

                    foreach (IResource resource in resources)
                    {
                        // Touching the property is enough to warm it. The value is discarded.
                        _ = resource.ImageFile32;
                    }
                }
                catch (Exception exc)
                {
                    Tracer.Misc.Error(exc, "GetStores: subscribed-resource icon prefetch failed; icons will load lazily.");
                }
            });
        }

        private static Shared.Settings.StoreInfo MapToStoreInfo(ConfigUiStore store)
        {
            return new Shared.Settings.StoreInfo
            {
                Id = store.Id,
                Name = store.StoreName,
                Description = store.Description,
                Url = store.ConfigUrl,
                IsPrimary = store.IsPrimary,
                ShowInMenu = store.Enabled,
                IsDeletable = StorePolicyRules.IsDeletable(store),
                IsNameReadOnly = StorePolicyRules.IsNameReadOnly(store),
                IsDescriptionReadOnly = StorePolicyRules.IsDescriptionReadOnly(store),
                IsDisabledByGACS = store.DisabledByGACS,
            };
        }

        private static void InvokeOnDispatcherAndRethrow(Action action)
        {
            ExceptionDispatchInfo caught = null;
            Controller.SafeWpfDispatcherInvoke(() =>
            {
                try { action(); }
                catch (Exception ex) { caught = ExceptionDispatchInfo.Capture(ex); }
            });
            // Exceptions thrown inside the dispatched action are captured and rethrown here on the
            // caller's thread with their original stack trace, so callers see failures from the UI
            // thread as if thrown locally.
            caught?.Throw();
        }
    }
}
