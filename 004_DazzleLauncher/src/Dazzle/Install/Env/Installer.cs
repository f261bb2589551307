using System.Collections.Generic;
using Microsoft.Win32;

namespace Dazzle.Install.Env
{
  /// <summary>
  /// An app that InstallAPI installed, as its entry among the installed programs tells.
  /// </summary>
  public class InstalledApp
  {
    public string ObrotroId;
    public string DisplayName;
    public string DisplayIcon;
    public string Playlist;
    public string DisplayOrder;

    /// <summary>
    /// The entry's key, under HKEY_CURRENT_USER.
    /// </summary>
    public string RegistryKey;
  }

  public static class Installer
  {
    public const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

    /// <summary>
    /// The installed programs of the user that carry an ObrotroID, i.e. the installed apps.
    /// </summary>
    public static IEnumerable<InstalledApp> InstalledApps
    {
      get
      {
        using (var uninstall = Registry.CurrentUser.OpenSubKey(UninstallKeyPath))
        {
          if (uninstall == null)
            yield break;
          foreach (var name in uninstall.GetSubKeyNames())
          {
            using (var key = uninstall.OpenSubKey(name))
            {
              var id = key.GetValue("ObrotroID") as string;
              if (id == null)
                continue;
              yield return new InstalledApp
              {
                ObrotroId = id,
                DisplayName = key.GetValue("DisplayName") as string,
                DisplayIcon = key.GetValue("DisplayIcon") as string,
                Playlist = key.GetValue("Playlist") as string,
                DisplayOrder = key.GetValue("DisplayOrder") as string,
                RegistryKey = UninstallKeyPath + "\\" + name,
              };
            }
          }
        }
      }
    }
  }
}
