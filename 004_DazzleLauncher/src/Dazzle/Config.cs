using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Dazzle
{
  /// <summary>
  /// The program's settings. Each is read, at every use, from the value of the same name under
  /// HKCU\Software\Obrotro\Dazzle, else it takes its default.
  /// </summary>
  /// <summary>
  /// How the ICA client is started: None when it may not be used.
  /// </summary>
  public enum ICALaunchMethod
  {
    None,
    ViaFile,
  }

  public static class Config
  {
    public const string RegistryKeyPath = @"Software\Obrotro\Dazzle";

    public static string AnthemLocalStoreDirectory => Text(Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Obrotro\Dazzle"));

    public static string ImageCacheDir => Text(Path.Combine(AnthemLocalStoreDirectory, "ImageCache"));

    public static string TempDirectory => Text(Path.GetTempPath());

    /// <summary>
    /// The Start-menu Programs folder, where the playlists' shortcuts live.
    /// </summary>
    public static string ProgramsDirectory => Text(Environment.GetFolderPath(Environment.SpecialFolder.Programs));

    public static string ObrotroICAPath => Text(Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Obrotro\ICA Client\IcaClient.exe"));

    /// <summary>
    /// The streaming client; null when none is installed.
    /// </summary>
    public static string ObrotroRadeProg => Text(null);

    public static bool TreatOfflineAppsAsOnline => Flag();

    public static bool SupportPNAStores => Flag(true);

    public static TimeSpan ServerTimeoutShort => TimeSpan.FromSeconds(Number(15));

    public static ICALaunchMethod ICALaunchMethod => (ICALaunchMethod)Enum.Parse(typeof(ICALaunchMethod), Text("ViaFile"));

    /// <summary>
    /// Where the installed apps' icons are written.
    /// </summary>
    public static string IconDirectory => Text(Path.Combine(AnthemLocalStoreDirectory, "Icons"));

    /// <summary>
    /// Dazzle.exe, which the Start-menu entries of the apps start.
    /// </summary>
    public static string AppPickerProg => Text(typeof(Config).Assembly.Location);

    public static bool DisableCacheOfResourceList => Flag();

    public static bool DemoMode => Flag();

    public static string[] DemoResources => Value(nameof(DemoResources)) as string[] ?? new string[0];

    static object Value(string name)
    {
      using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
      {
        return key == null ? null : key.GetValue(name);
      }
    }

    static string Text(string defaultValue, [CallerMemberName] string name = null)
    {
      return Value(name) as string ?? defaultValue;
    }

    static int Number(int defaultValue, [CallerMemberName] string name = null)
    {
      var value = Value(name);
      return value is int ? (int)value : defaultValue;
    }

    static bool Flag(bool defaultValue = false, [CallerMemberName] string name = null)
    {
      var value = Value(name);
      if (value is int)
        return (int)value != 0;
      var text = value as string;
      return text == null ? defaultValue : text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
    }
  }
}
