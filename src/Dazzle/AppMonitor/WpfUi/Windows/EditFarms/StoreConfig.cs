using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.Windows.EditFarms
{
    public static class StoreConfig
    {
        /// <summary>
        /// Writes the edited name, description and address to the store (by default the one that
        /// the edited store stands for), which keeps them in its registry key for the next start.
        /// </summary>
        public static void UpdateStore(ConfigUiStore store, IProvider provider)
        {
            provider = provider ?? store.SourceProvider;
            provider.FriendlyName = store.StoreName;
            provider.Description = store.Description;
            provider.ConfigURL = store.ConfigUrl;
        }
    }
}
