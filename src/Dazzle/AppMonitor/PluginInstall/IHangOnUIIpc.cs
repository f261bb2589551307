/*
 * Declares one call that waits for an updater to connect over IPC.
 */
namespace Dazzle.AppMonitor.PluginInstall
{
    public interface IHangOnUIIpc
    {
        void WaitForUpdaterToConnect();
    }
}
