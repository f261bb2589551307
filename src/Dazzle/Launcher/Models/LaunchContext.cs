namespace Dazzle.Launcher.Models
{
    /// <summary>
    /// What a launch was asked for, as the launch events report it.
    /// </summary>
    public class LaunchContext
    {
        public string ObrotroId { get; set; }
        public string AppCommandLine { get; set; }
        public bool IsIcaFileTobeSaved { get; set; }
        public string StrJasonLaunchParam { get; set; }
        public string TransactionId { get; set; }
        public bool IsCallFromStorebrowse { get; set; }
        public bool TriggerFromPersistentICAHandler { get; set; }
    }
}
