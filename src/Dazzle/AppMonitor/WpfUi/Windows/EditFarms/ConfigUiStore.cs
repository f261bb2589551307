using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.Windows.EditFarms
{
    /// <summary>
    /// A store as the store settings show and edit it. The name, description and address start
    /// as the store's own; edits stay here until StoreConfig.UpdateStore writes them to the store.
    /// </summary>
    public class ConfigUiStore
    {
        public ConfigUiStore(IProvider sourceProvider, bool isPrimary)
        {
            SourceProvider = sourceProvider;
            StoreName = sourceProvider.FriendlyName;
            Description = sourceProvider.Description;
            ConfigUrl = sourceProvider.ConfigURL;
            IsPrimary = isPrimary;
        }

        public IProvider SourceProvider { get; }

        public string Id => SourceProvider.ID;

        public string StoreName { get; set; }

        public string Description { get; set; }

        public string ConfigUrl { get; set; }

        public string ServiceRecordID => SourceProvider.ServiceRecordId;

        public bool Enabled => SourceProvider.Enabled;

        /// <summary>
        /// The store that the receiver names as its primary one.
        /// </summary>
        public bool IsPrimary { get; }

        public bool IsCloudAccount { get; set; }

        public bool DisabledByGACS { get; set; }

        /// <summary>
        /// "True" when an administrator's policy fixes the store's name.
        /// </summary>
        public string NameEnforcedByAdmin { get; set; }
    }
}
