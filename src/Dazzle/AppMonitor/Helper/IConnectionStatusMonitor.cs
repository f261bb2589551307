/*
 * Contract to refresh a provider's connection status and derive a logged-on user name.
 */
using Dazzle.Model;

namespace Dazzle.AppMonitor.Helper
{
    public interface IConnectionStatusMonitor
    {
        void RefreshConnectionStatus(IProvider providerToRefresh);
        string GetLoggedOnUserName(IProvider provider, UserInfo userInfo, int loggedOnCount, bool isPrimaryLoggedOn, string loggedOnUserName);
    }
}
