using System.Windows;
using Dazzle;
using Dazzle.CustomMessageBox;

namespace PluginManager
{
  /// <summary>
  /// The client programs (extensions) that apps need.
  /// </summary>
  public static class Extensions
  {
    /// <summary>
    /// Tells the user that no client program for the app is installed. extensionClientTypes is
    /// the app's opaque list of the clients it can use; this program has no client downloads to
    /// offer, so offerDownload changes nothing.
    /// </summary>
    public static void WarnNoClient(bool offerDownload, string extensionClientTypes)
    {
      MessageBoxProvider.ShowTopMost(CommonResource.CouldNotStartApp,
        string.Format(CommonResource.NoSuitableClient, extensionClientTypes), MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }
  }
}
