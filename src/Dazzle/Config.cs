using System;
using System.IO;
using System.Runtime.CompilerServices;
using Dazzle.DB;
using Microsoft.Win32;

namespace Dazzle
{
  /// <summary>
  /// How the ICA client is started: None when it may not be used.
  /// </summary>
  public enum ICALaunchMethod
  {
    None,
    ViaFile,
  }

  /// <summary>
  /// Whether the user may add and remove stores: not at all, as the administrators allow, or freely.
  /// </summary>
  public enum AllowAddStore
  {
    none,
    admins,
    enabled,
  }

  /// <summary>
  /// Whether the program is installed for the user alone or for all users of the machine.
  /// </summary>
  public enum InstallScope
  {
    PerUser,
    AllUsers,
  }

  /// <summary>
  /// The program's settings. Each is read, at every use, from the value of the same name under
  /// HKCU\Software\Obrotro\Dazzle, else it takes its default.
  /// </summary>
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
    /// How long a launch may wait for its launch file, retries included.
    /// </summary>
    public static TimeSpan LaunchTimeout => TimeSpan.FromSeconds(Number(60));

    public static bool LaunchRadeViaRadFile => Flag(true);

    public static bool RemoveRadFileOnLaunch => Flag(true);

    /// <summary>
    /// The program that opens links and content addresses, given the address as its argument;
    /// by default the Windows shell, which hands it to the default browser.
    /// </summary>
    public static string WebBrowser => Text("explorer.exe");

    /// <summary>
    /// Whether a file opened through an app is first checked for another handler of its type.
    /// </summary>
    public static bool EnableFTACheckOnFirstUse => Flag();

    /// <summary>
    /// Whether the program registers default handlers for the apps' file types.
    /// </summary>
    public static bool EnabledDefaultFTAs => Flag();

    /// <summary>
    /// After the file-type choice was offered, it is not offered again for this long.
    /// </summary>
    public static TimeSpan FTALoopPreventionTime => TimeSpan.FromSeconds(Number(30));

    static bool componentsChecked;

    /// <summary>
    /// Once a run, before the first launch: notes which client programs are missing.
    /// </summary>
    public static void CheckForInstalledComponentsWhenNeeded()
    {
      if (componentsChecked)
        return;
      componentsChecked = true;
      if (!File.Exists(ObrotroICAPath))
        Tracer.Launch.Trace("The ICA client is not installed at {0}", ObrotroICAPath);
      if (ObrotroRadeProg == null || !File.Exists(ObrotroRadeProg))
        Tracer.Launch.Trace("The streaming client is not installed");
    }

    /// <summary>
    /// Where the installed apps' icons are written.
    /// </summary>
    public static string IconDirectory => Text(Path.Combine(AnthemLocalStoreDirectory, "Icons"));

    /// <summary>
    /// Dazzle.exe, which the Start-menu entries of the apps start.
    /// </summary>
    public static string AppPickerProg => Text(typeof(Config).Assembly.Location);

    /// <summary>
    /// The file that holds the program's icon.
    /// </summary>
    public static string DazzleIconPath => Text(AppPickerProg);

    public static InstallScope InstallScope => (InstallScope)Enum.Parse(typeof(InstallScope), Text("PerUser"));

    /// <summary>
    /// The Programs-menu folder where older versions put the program's own entries.
    /// </summary>
    public static string StartMenuRootUnderPrograms => Text("Dazzle");

    /// <summary>
    /// Whether no launcher programs are made: the GoToMeeting installer then claims no app, so
    /// GoToMeeting apps are installed like any other (an entry that runs this program, no launcher).
    /// </summary>
    public static bool DisableStubCreation => Flag();

    public static bool DisableCacheOfResourceList => Flag();

    public static AllowAddStore AllowAddStore => Enum.TryParse(Text("enabled"), out AllowAddStore value) ? value : AllowAddStore.enabled;

    /// <summary>
    /// Whether the Merchandising Server configures the stores, so that the stores it added stay.
    /// </summary>
    public static bool ConfiguredByMerchandisingServer => Flag();

    /// <summary>
    /// Whether the settings program manages the stores; adding a store then waits for the flow to end.
    /// </summary>
    public static bool IsNewSettingsUIEnabled => Flag();

    /// <summary>
    /// Bit 1 keeps the user from editing the stores that an administrator's policy added.
    /// </summary>
    public static int SelfServiceFlags => Number(0);

    /// <summary>
    /// Whether the windows draw without the graphics card.
    /// </summary>
    public static bool UseSoftwareOnlyRendering => Flag();

    /// <summary>
    /// The shortest time between two sends of the app-protection telemetry, in seconds: a week.
    /// </summary>
    public static int LasTelemetryUploadIntervalSeconds => Number(7 * 24 * 60 * 60);

    public static bool DemoMode => Flag();

    public static string[] DemoResources => Value(nameof(DemoResources)) as string[] ?? new string[0];

    /// <summary>
    /// Which engine shows the store page: Chromium when on, else the IE engine.
    /// </summary>
    public enum PwaSupportCapability
    {
      off,
      on,
    }

    public static PwaSupportCapability PwaSupport => Enum.TryParse(Text("off"), out PwaSupportCapability value) ? value : PwaSupportCapability.off;

    /// <summary>
    /// The program's folder, with the browser's helper program and the web modules.
    /// </summary>
    public static string AnthemInstallDirectory => Text(Path.GetDirectoryName(typeof(Config).Assembly.Location));

    public static string SelfServiceAppDataFolder => Text(AnthemLocalStoreDirectory);

    /// <summary>
    /// The store page's own files, and the answers saved for it.
    /// </summary>
    public static string WebStoreDirectory => Text(Path.Combine(AnthemLocalStoreDirectory, "WebStore"));

    public static string CefSharpLogName => Text("cef.log");

    public static string PWACacheDirectoryName => Text("PWACache");

    public static string CefSharpBrowserProcessName => Text("CefSharp.BrowserSubprocess.exe");

    /// <summary>
    /// The port of the browser's remote debugging; none when empty.
    /// </summary>
    public static string RemoteDebuggingPort => Text(null);

    /// <summary>
    /// Whether the traces are verbose.
    /// </summary>
    public static bool AutoTrace => Flag();

    /// <summary>
    /// Whether the browser takes switches from the command line, for test automation.
    /// </summary>
    public static bool AutomationSupport => Flag();

    /// <summary>
    /// Whether the browser sends the program's own user agent, defaultUseragent.
    /// </summary>
    public static bool UserAgentController => Flag();

    /// <summary>
    /// The user agent, from the Chrome version, the program's version (with a leading space) and
    /// the Windows version.
    /// </summary>
    public static string defaultUseragent => Text("Mozilla/5.0 ({2}) AppleWebKit/537.36 (KHTML, like Gecko) {0} Safari/537.36{1}");

    /// <summary>
    /// Added to the user agent when set.
    /// </summary>
    public static string CustomUserAgent => Text(null);

    public static string Version => Text(typeof(Config).Assembly.GetName().Version.ToString());

    public static string detailedWinVersion => Text("Windows NT " + Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor);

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
