using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Dazzle.DB;
using Dazzle.Model;

namespace Dazzle
{
  /// <summary>
  /// Helpers for a resource's files: its icon copies and the Start-menu shortcuts of its
  /// playlists.
  /// </summary>
  public static class ResourceUtils
  {
    static readonly Regex numberedShortcutName = new Regex(@"^(.*) \(\d+\)$");

    /// <summary>
    /// Copies the image to a new file in the temporary directory and returns its path; null when
    /// there is no image or it cannot be copied.
    /// </summary>
    public static string CopyToTempImageFile(string imageFile)
    {
      if (string.IsNullOrEmpty(imageFile) || !File.Exists(imageFile))
        return null;
      try
      {
        var copy = Path.Combine(Config.TempDirectory, Guid.NewGuid().ToString("N") + Path.GetExtension(imageFile));
        File.Copy(imageFile, copy);
        return copy;
      }
      catch (Exception ex)
      {
        Tracer.Icon.UninterestingError(ex, "Cannot copy image {0}", imageFile);
        return null;
      }
    }

    /// <summary>
    /// A resource's ID across stores: the store's ID, a dot, and the resource's ID within the
    /// store, e.g. "MyStore.Word".
    /// </summary>
    public static string RIDFromParts(string providerId, string idWithinProvider)
    {
      return providerId + "." + idWithinProvider;
    }

    /// <summary>
    /// The resource's ID within its store, e.g. "Word" for "MyStore.Word".
    /// </summary>
    public static string IdWithinProviderFromRID(string rid)
    {
      return rid.Substring(rid.IndexOf('.') + 1);
    }

    /// <summary>
    /// Clears the resource's launching mark on the dispatcher's thread once the delay is over.
    /// </summary>
    public static void ClearLaunchAfterDelay(IResource resource, Dispatcher dispatcher, TimeSpan delay)
    {
      new DispatcherTimer(delay, DispatcherPriority.Normal, (sender, e) =>
      {
        ((DispatcherTimer)sender).Stop();
        resource.IsLaunching = false;
      }, dispatcher).Start();
    }

    /// <summary>
    /// The shortcut that stands for a playlist entry, e.g. "Work\Editor" is the shortcut
    /// Editor.lnk in the folder Work of the Programs menu.
    /// </summary>
    public static string PlaylistToShortcut(string playlist)
    {
      return Path.Combine(Config.ProgramsDirectory, playlist + ".lnk");
    }

    /// <summary>
    /// Drops the number that the shell adds to a second shortcut of the same name, so "Editor (2)"
    /// gives "Editor"; other names come back as they are.
    /// </summary>
    public static string RemoveNumberPartOfShortcutName(string name)
    {
      var match = numberedShortcutName.Match(name);
      return match.Success ? match.Groups[1].Value : name;
    }
  }
}
