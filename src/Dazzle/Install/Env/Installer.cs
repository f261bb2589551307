/*
 * Lists the current user's installed apps by scanning the per-user Uninstall registry key and
 * turning each subkey that has a string ObrotroID value into an InstalledAppData.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Dazzle.Install.Env
{
  public static class Installer
  {
    public const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

    /// <summary>
    /// The installed programs of the user that carry an ObrotroID, i.e. the installed apps.
    /// </summary>
    public static IEnumerable<InstalledAppData> InstalledApps
    {
      get
      {
        // The enumeration is lazy: every new enumeration reads the registry again, and the
        // Uninstall key stays open until the caller finishes or disposes the enumerator. A missing
        // key gives an empty sequence.
        using (var uninstall = Registry.CurrentUser.OpenSubKey(UninstallKeyPath))
        {
          if (uninstall == null)
            yield break;
          foreach (var name in uninstall.GetSubKeyNames())
          {
            using (var key = uninstall.OpenSubKey(name))
            {
              var id = key.GetValue("ObrotroID") as string;
              // Subkeys without a string ObrotroID are skipped. Any other value that is missing or
              // not a string becomes null.
              if (id == null)
                continue;
              var target = key.GetValue("Target") as string;
              // InstalledFiles holds the Target path alone, or is empty when there is no Target.
              // RegistryKey is the subkey path relative to HKEY_CURRENT_USER, not an open key.
              yield return new InstalledAppData
              {
                ObrotroId = id,
                DisplayName = key.GetValue("DisplayName") as string,
                DisplayIcon = key.GetValue("DisplayIcon") as string,
                Playlist = key.GetValue("Playlist") as string,
                DisplayOrder = key.GetValue("DisplayOrder") as string,
                AppType = key.GetValue("AppType") as string,
                ShortcutTarget = target,
                InstalledFiles = target == null ? new string[0] : new[] { target },
                RegistryKey = UninstallKeyPath + "\\" + name,
              };
            }
          }
        }
      }
    }
  }
}
