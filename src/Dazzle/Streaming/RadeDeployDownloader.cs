using System;
using System.IO;
using System.Text.RegularExpressions;
using Dazzle.Model;
using Microsoft.Win32;

namespace Dazzle.Streaming
{
  /// <summary>
  /// The packages of the streamed apps. An app whose package is on this machine has a key
  /// HKCU\Software\Obrotro\Dazzle\Streaming\(its offline ID) with PackageLocation (the local
  /// package), PackageRemoteLocation, InitialApp and Publisher, written when the package comes.
  /// </summary>
  public class RadeDeployDownloader
  {
    public static readonly RadeDeployDownloader Instance = new RadeDeployDownloader();

    static readonly Regex packageLocation = new Regex(@"^PackageLocation=([^\r\n]*)", RegexOptions.Multiline);

    /// <summary>
    /// GotLocalPackage when the app's package is on this machine, else NoLocalPackage.
    /// </summary>
    public PackageStatus GetPackageStatusForLaunch(string offlineId)
    {
      var package = RadeUtils.Value(offlineId, "PackageLocation");
      return package != null && (File.Exists(package) || Directory.Exists(package))
        ? PackageStatus.GotLocalPackage : PackageStatus.NoLocalPackage;
    }

    /// <summary>
    /// True when the .rad content names a package that can be had: a web address, or a local
    /// package that exists.
    /// </summary>
    public bool CheckPackageAvailableForOnlineLaunch(string radfile)
    {
      var match = packageLocation.Match(radfile);
      if (!match.Success || match.Groups[1].Value.Length == 0)
        return false;
      Uri uri;
      var location = match.Groups[1].Value;
      return Uri.TryCreate(location, UriKind.Absolute, out uri) && !uri.IsFile || File.Exists(location) || Directory.Exists(location);
    }
  }

  public static class RadeUtils
  {
    public const string StreamingKeyPath = Config.RegistryKeyPath + @"\Streaming";

    public static string GetRemotePackageLocation(string offlineId)
    {
      return Value(offlineId, "PackageRemoteLocation");
    }

    /// <summary>
    /// False when the app's package data is not all on this machine.
    /// </summary>
    public static bool GetOfflineAppData(string offlineId, out string packageLocation, out string initialApp, out string publisherName)
    {
      packageLocation = Value(offlineId, "PackageLocation");
      initialApp = Value(offlineId, "InitialApp");
      publisherName = Value(offlineId, "Publisher");
      return packageLocation != null && initialApp != null && publisherName != null;
    }

    internal static string Value(string offlineId, string name)
    {
      using (var key = Registry.CurrentUser.OpenSubKey(StreamingKeyPath + "\\" + offlineId))
      {
        return key == null ? null : key.GetValue(name) as string;
      }
    }
  }
}
