using System.Collections.Generic;

namespace Dazzle.Install
{
  /// <summary>
  /// An installed app, as its entry among the installed programs tells.
  /// </summary>
  public class InstalledAppData
  {
    public string ObrotroId;
    public string DisplayName;
    public string DisplayIcon;
    public string Playlist;
    public string DisplayOrder;

    /// <summary>
    /// The kind of app that an app installer made the entry for (e.g. "g2m"); null for an app that
    /// InstallAPI installed itself.
    /// </summary>
    public string AppType;

    /// <summary>
    /// The program that the app's shortcuts run, when an app installer made one for it.
    /// </summary>
    public string ShortcutTarget;

    /// <summary>
    /// The files made for the app, which go with it: the program that its shortcuts run.
    /// </summary>
    public IList<string> InstalledFiles;

    /// <summary>
    /// The entry's key, under HKEY_CURRENT_USER.
    /// </summary>
    public string RegistryKey;
  }
}
