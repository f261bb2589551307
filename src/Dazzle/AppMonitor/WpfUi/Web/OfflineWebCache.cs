namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// The copy of the store page that the host of the page keeps for offline use; nothing of it
    /// is read or written in this program.
    /// </summary>
    public class OfflineWebCache
    {
    }
}
