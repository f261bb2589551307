/*
 * Supplies local app discovery settings: an on/off toggle, a whitelist string, a user-manage flag,
 * and file name patterns to include and to exclude.
 */
namespace Dazzle.AppMonitor.WpfUi.Web
{
    public interface IScriptHostRegistryConfig
    {
        bool IsLocalAppDiscoveryToggleOn();

        string GetLocalAppWhitelist();

        bool IsEnableUserManageLocalApps();

        string[] GetLocalAppDiscoveryIncludedFileNamePatterns();

        string[] GetLocalAppDiscoveryExcludedFileNamePatterns();
    }

}
