namespace Shared.Settings
{
    /// <summary>
    /// A store as the settings program shows and edits it.
    /// </summary>
    public class StoreInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public bool IsPrimary { get; set; }
        public bool ShowInMenu { get; set; }
        public bool IsDeletable { get; set; }
        public bool IsNameReadOnly { get; set; }
        public bool IsDescriptionReadOnly { get; set; }
        public bool IsDisabledByGACS { get; set; }
    }

    /// <summary>
    /// A subscribed app of a store: its name and its icon as a data URI.
    /// </summary>
    public class ResourceInfo
    {
        public string Name { get; set; }
        public string IconUri { get; set; }
    }

    public enum StoreUpdateResult
    {
        Success,
        InvalidInput,
        StoreNotFound,
        InvalidName,
        DuplicateName,
        PersistenceFailed,
    }
}
