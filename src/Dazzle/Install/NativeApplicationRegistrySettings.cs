using System.Collections.Generic;
using System.Linq;
using Dazzle.Install.Env;
using Microsoft.Win32;

namespace Dazzle.Install
{
    /// <summary>
    /// The installed-program entries of the apps that an app installer made a launcher for: the
    /// values of the entry that InstallAPI makes (ObrotroID, DisplayName, DisplayIcon, DisplayOrder
    /// and LaunchString), with the kind of app (AppType), the launcher (Target), ShowOnDesktop and
    /// Thumbprint.
    /// </summary>
    public static class NativeApplicationRegistrySettings
    {
        /// <summary>
        /// Writes the app's entry and returns its key, under HKEY_CURRENT_USER.
        /// </summary>
        public static string AddNewApplication(string resourceId, string appType, string target, string customIconFile,
            string displayName, string displayOrder, string cmdline, string showOnDesktop, string thumbprint)
        {
            var keyPath = Installer.UninstallKeyPath + @"\Dazzle." + Utils.StrongIDFromName(resourceId, 20);
            using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue("ObrotroID", resourceId);
                key.SetValue("AppType", appType);
                key.SetValue("Target", target);
                key.SetValue("DisplayIcon", customIconFile ?? "");
                key.SetValue("DisplayName", displayName);
                key.SetValue("DisplayOrder", displayOrder ?? "");
                key.SetValue("LaunchString", cmdline);
                key.SetValue("ShowOnDesktop", showOnDesktop);
                key.SetValue("Thumbprint", thumbprint);
            }
            return keyPath;
        }

        public static IEnumerable<InstalledAppData> GetInstalledAppEntries(string appType)
        {
            return Installer.InstalledApps.Where(app => app.AppType == appType).ToList();
        }

        public static void RemoveResourceEntry(string resourceId)
        {
            foreach (var app in Installer.InstalledApps.Where(app => app.ObrotroId == resourceId).ToList())
                Registry.CurrentUser.DeleteSubKeyTree(app.RegistryKey, false);
        }
    }
}
