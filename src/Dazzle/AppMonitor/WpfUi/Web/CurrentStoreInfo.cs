namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// The store that a launch from the store page is made in; nothing of it is read in this
    /// program.
    /// </summary>
    public class CurrentStoreInfo
    {
    }
}
