namespace Shared.Settings
{
    public enum SettingsCommand
    {
        GetStores,
        AddStore,
        UpdateStore,
        RemoveStore,
        GetSubscribedResources,
        EnableStore,
        CanAddStore,
    }

    /// <summary>
    /// One request of the settings program; Payload is the command's argument, a store ID or a
    /// JSON document of its own.
    /// </summary>
    public class SettingsRequest
    {
        public SettingsCommand Command { get; set; }
        public string Payload { get; set; }
    }

    /// <summary>
    /// The answer to a request: Data holds the result as JSON, ErrorMessage tells why it failed.
    /// </summary>
    public class SettingsResponse
    {
        public bool Success { get; set; }
        public string Data { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The payload of EnableStore.
    /// </summary>
    public class EnableStorePayload
    {
        public string StoreId { get; set; }
        public bool Enabled { get; set; }
    }
}
