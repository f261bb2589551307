using System.Collections.Generic;

namespace Shared.Settings
{
    /// <summary>
    /// The store actions that the settings program asks for over the settings pipe.
    /// </summary>
    public interface IStoreOperations
    {
        IReadOnlyList<StoreInfo> GetStores();

        void AddStore();

        void RemoveStore(string storeId);

        StoreUpdateResult UpdateStore(StoreInfo editedStoreInfo);

        IReadOnlyList<ResourceInfo> GetSubscribedResources(string storeId);

        void SetStoreEnabled(string storeId, bool enabled);

        bool CanAddStore();
    }
}
