/*
 * Drives Program's launch path against the test store. Command-line arguments become an ordered
 * list of launch types, each is tried in turn, and the tests read back what the started client
 * programs and the ReceiverShim library wrote to their log files. The constructor copies
 * Client.exe under three client names and points the settings at them. It sends ReceiverShim's log
 * into the fixture folder, starts and refreshes the store, and installs Word and Sheets so they
 * can be launched. Dispose clears the registry keys that some tests create, then disposes the
 * fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dazzle.Launcher;
using Dazzle.Model;
using Dazzle.PNAgent;
using Microsoft.Win32;
using Xunit;

namespace Dazzle.Tests
{
  /// <summary>
  /// Launches against the stand-in store, with the stand-in client programs (copies of
  /// stubs/Client) and the stand-in ReceiverShim library, whose records are read back.
  /// </summary>
  public class LauncherTests : IDisposable
  {
    /// <summary>
    /// Only GoToMeetingStartsItsActiveVersion writes these two keys. The settings key holds
    /// ActiveVersion.
    /// </summary>
    const string GoToMeetingUninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\GoToMeeting";
    const string GoToMeetingSettings = @"Software\Obrotro\GotoMeeting";

    readonly StoreFixture store = new StoreFixture();
    readonly GlobalState state;
    /// <summary>
    /// The provider's id, used after -s and as the first part of every app id.
    /// </summary>
    readonly string id;

    public LauncherTests()
    {
      foreach (var client in new[] { "IcaClient.exe", "RadeClient.exe", "Browser.exe" })
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.exe"), Path.Combine(store.Dir, client));
      // Set calls chain, so each client setting points at its own copy of Client.exe.
      store.Settings.Set("ObrotroICAPath", Path.Combine(store.Dir, "IcaClient.exe"))
        .Set("ObrotroRadeProg", Path.Combine(store.Dir, "RadeClient.exe"))
        .Set("WebBrowser", Path.Combine(store.Dir, "Browser.exe"));
      // This environment variable applies to the whole process, so ReceiverShim calls made by
      // every test land in this fixture's folder.
      Environment.SetEnvironmentVariable("RECEIVER_SHIM_LOG", Path.Combine(store.Dir, "ReceiverShim.log"));

      state = store.Start(addStore: true);
      id = state.Providers.Single().ID;
      StoreFixture.Refresh(state, state.Providers.Single());
      foreach (var app in state.Resources.Where(r => r.FriendlyName == "Word" || r.FriendlyName == "Sheets").ToList())
        app.Install(true, false);
    }

    public void Dispose()
    {
      Registry.CurrentUser.DeleteSubKeyTree(GoToMeetingUninstall, false);
      Registry.CurrentUser.DeleteSubKeyTree(GoToMeetingSettings, false);
      Registry.CurrentUser.DeleteSubKeyTree(Streaming.RadeUtils.StreamingKeyPath, false);
      store.Dispose();
    }

    string Rid(string app)
    {
      // For example, with an id of "S" this gives "S.Word".
      return id + "." + app;
    }

    /// <summary>
    /// Launches as Program.Launch does, silently: the arguments read, then each launch type tried
    /// until one starts the app or is cancelled.
    /// </summary>
    LaunchResult[] Launch(string commandLine)
    {
      string appCommandLine, obrotroId, vpn;
      IList<Program.LaunchInfo> order;
      IProvider provider;
      // The argument list leaves out "-launch", but the full line given alongside includes it, in
      // the form Program receives.
      Assert.True(Program.ProcessCommandLine(state, Utils.Tokenize(commandLine), "Dazzle.exe -launch " + commandLine, true,
        out appCommandLine, out order, out provider, out obrotroId, out vpn));
      var results = new List<LaunchResult>();
      foreach (var attempt in order)
      {
        results.Add(attempt.DoLaunch(provider, state, obrotroId, appCommandLine, null));
        // Other results, such as NotDownloaded or MissingSoftware, fall through to the next launch
        // type. The returned array therefore shows every attempt made, in order.
        if (results.Last() == LaunchResult.Success || results.Last() == LaunchResult.Cancelled)
          break;
      }
      return results.ToArray();
    }

    /// <summary>
    /// What a stand-in recorded, once it has: its lines, or the ones that match.
    /// </summary>
    static string[] Recorded(string file, Func<string, bool> match = null, int count = 1)
    {
      // Polls every 100 ms, up to 100 times, until at least count lines match, then throws. This
      // keeps a test from reading a log that is only partly written.
      for (int i = 0; i < 100; i++)
      {
        // A missing file counts as no lines. With no match given, every line counts.
        var lines = File.Exists(file) ? File.ReadAllLines(file).Where(match ?? (line => true)).ToArray() : new string[0];
        if (lines.Length >= count)
          return lines;
        Thread.Sleep(100);
      }
      throw new TimeoutException("Nothing recorded in " + file);
    }

    string[] Client(string name)
    {
      return Recorded(Path.Combine(store.Dir, name + ".exe.log"));
    }

    /// <summary>
    /// The ReceiverShim calls of one kind (show, close), once there are count of them, as
    /// (notice number, rest of the line).
    /// </summary>
    Tuple<uint, string>[] Shim(string kind, int count = 1)
    {
      // Each line is split into at most three parts: kind, number and the rest. A line "show 7
      // Starting" gives (7, "Starting"), and a line with no text after the number gives an empty
      // string.
      return Recorded(Path.Combine(store.Dir, "ReceiverShim.log"), line => line.StartsWith(kind + " "), count)
        .Select(line => line.Split(new[] { ' ' }, 3))
        .Select(words => Tuple.Create(uint.Parse(words[1]), words.Length > 2 ? words[2] : "")).ToArray();
    }

    [Fact]
    public void IcaLaunchStartsTheClientWithTheStoresLaunchFile()
    {
      // The quoted file path reaches the client as one argument even though it contains a space.
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-s " + id + " -ica Word -ObrotroID " + Rid("Word") + " -file \"C:\\My Docs\\a.doc\""));
      var log = Client("IcaClient");
      // The client's first recorded line is the path of the launch file it was given. The lines
      // after it are that file's contents.
      Assert.Matches(@"^\[.*\.ica\]$", log[0]);
      Assert.Contains("InitialProgram=#Word", log);
      Assert.Contains("LongCommandLine=C:\\My Docs\\a.doc", log);

      // The old log is deleted so that Client waits for the next launch's record rather than
      // returning the last one.
      File.Delete(Path.Combine(store.Dir, "IcaClient.exe.log"));
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-s " + id + " -ica Sheets -ObrotroID " + Rid("Sheets") + " -cmdline /p \"report 1.xls\""));
      // Quotes inside the -cmdline text are kept as they were written.
      Assert.Contains("LongCommandLine=/p \"report 1.xls\"", Client("IcaClient"));
    }

    [Fact]
    public void StreamedAppsStartOnlineOrFromTheirPackage()
    {
      var sheets = Rid("Sheets");
      // An online streamed launch hands the client a .rad file that asks to be removed after use.
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-s " + id + " -onlinerade Sheets -ObrotroID " + sheets));
      var online = Client("RadeClient");
      Assert.Matches(@"^\[.*\.rad\]$", online[0]);
      Assert.Contains("RemoveRadFile=yes", online);
      Assert.Contains("BrowserName=Sheets", online);

      // Not downloaded yet: refused, and the online type is tried next.
      File.Delete(Path.Combine(store.Dir, "RadeClient.exe.log"));
      Assert.Equal(new[] { LaunchResult.NotDownloaded, LaunchResult.Success },
        Launch("-s " + id + " -offlinerade " + sheets + " -onlinerade Sheets -ObrotroID " + sheets));
      Assert.Contains("BrowserName=Sheets", Client("RadeClient"));

      // Registering the package under the streaming key is what makes the offline launch possible.
      // The store address is taken from the fixture.
      var package = Directory.CreateDirectory(Path.Combine(store.Dir, "Packages", "Sheets")).FullName;
      using (var key = Registry.CurrentUser.CreateSubKey(Streaming.RadeUtils.StreamingKeyPath + "\\" + sheets))
      {
        key.SetValue("PackageLocation", package);
        key.SetValue("PackageRemoteLocation", store.BaseUrl + "Obrotro/PNAgent/packages/Sheets.profile");
        key.SetValue("InitialApp", "Sheets");
        key.SetValue("Publisher", "Obrotro");
      }
      File.Delete(Path.Combine(store.Dir, "RadeClient.exe.log"));
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-s " + id + " -offlinerade " + sheets + " -ObrotroID " + sheets + " -file a.xls"));
      var offline = Client("RadeClient");
      Assert.Contains("PackageLocation=" + package, offline);
      Assert.Contains("CommandLine=a.xls", offline);
      Assert.Contains("LicenseType=Offline", offline);

      File.Delete(Path.Combine(store.Dir, "RadeClient.exe.log"));
      // With LaunchRadeViaRadFile at 0, no launch file is made: the client gets /Offline and
      // /cmdline arguments directly. No -s is needed.
      store.Settings.Set("LaunchRadeViaRadFile", 0);
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-offlinerade " + sheets + " -ObrotroID " + sheets + " -file \"a b.xls\""));
      Assert.Equal(new[] { "[/Offline:" + sheets + "] [/cmdline:a b.xls]" }, Client("RadeClient"));
    }

    [Fact]
    public void ContentAddressesAreOpened()
    {
      // Without -s the browser gets the address unchanged.
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-content http://127.0.0.1:1/help.html"));
      Assert.Equal(new[] { "[http://127.0.0.1:1/help.html]" }, Client("Browser"));

      File.Delete(Path.Combine(store.Dir, "Browser.exe.log"));
      Assert.Equal(new[] { LaunchResult.Success },
        Launch("-s " + id + " -content http://127.0.0.1:1/help.html?page=2 -ssoUrl " + store.BaseUrl + "Obrotro/PNAgent/sso.txt"));
      // With a store and -ssoUrl, the browser gets the address that StoreProtocol.SignedIn builds
      // from it.
      Assert.Equal(new[] { "[" + Stubs.StoreProtocol.SignedIn("http://127.0.0.1:1/help.html?page=2") + "]" }, Client("Browser"));

      // With the store stopped, the sign-in cannot be fetched and no browser is started.
      store.Server.Stop();
      Assert.Equal(new[] { LaunchResult.CouldNotContactStore },
        Launch("-s " + id + " -content http://127.0.0.1:1/help.html -ssoUrl " + store.BaseUrl + "Obrotro/PNAgent/sso.txt"));
    }

    [Fact]
    public void GoToMeetingStartsItsActiveVersion()
    {
      var install = Path.Combine(store.Dir, "GoToMeeting Client");
      Directory.CreateDirectory(Path.Combine(install, "540"));
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.exe"), Path.Combine(install, "540", "g2mstart.exe"));
      // With neither registry key set, nothing is installed, there is no uninstaller, and the
      // active version is 0.
      Assert.False(GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled());
      Assert.Null(GoToMeetingRegistrySettings.GetUninstallProgram());
      Assert.Equal(0, GoToMeetingRegistrySettings.GetActiveVersion());

      using (var key = Registry.CurrentUser.CreateSubKey(GoToMeetingUninstall))
        key.SetValue("UninstallString", "\"" + Path.Combine(install, "512", "G2MUninstall.exe") + "\" /uninstall");
      using (var key = Registry.CurrentUser.CreateSubKey(GoToMeetingSettings))
        key.SetValue("ActiveVersion", 540);

      Assert.True(GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled());
      var uninstall = GoToMeetingRegistrySettings.GetUninstallProgram();
      Assert.Equal(Path.Combine(install, "512", "G2MUninstall.exe"), uninstall.Filename);
      // The quotes are stripped from the path, and /silent is added after /uninstall.
      Assert.Equal("/uninstall /silent", uninstall.GetArgumentString());
      Assert.Equal(540, GoToMeetingRegistrySettings.GetActiveVersion());

      // The quoted "/Action Host" stays one argument after -cmdline.
      Assert.Equal(new[] { LaunchResult.Success }, Launch("-g2m -cmdline \"/Action Host\" /Trigger"));
      Assert.Equal(new[] { "[/Action Host] [/Trigger]" }, Recorded(Path.Combine(install, "540", "g2mstart.exe.log")));

      // Without ActiveVersion the version is 0, no program is found, and the launch gives Error.
      Registry.CurrentUser.DeleteSubKeyTree(GoToMeetingSettings);
      Assert.Equal(new[] { LaunchResult.Error }, Launch("-g2m"));
    }

    [Fact]
    public void ProgressNoticeShowsClosesAndCancels()
    {
      var word = Rid("Word");
      // A zero Delay shows the notice at once. Dispose closes it.
      using (var notice = new LaunchProgressUI(word) { Delay = TimeSpan.Zero })
        notice.Show();
      var shown = Shim("show").Single();
      Assert.Equal("Contacting the store | Starting Word...", shown.Item2);
      // Show and close record the same notice number, so a close can be matched to its show.
      Assert.Equal(shown.Item1, Shim("close").Single().Item1);
      Assert.Throws<Exception>(() => new LaunchProgressUI(Rid("Help")));

      // Word's store asks for a retry a second later; the launch is cancelled while it waits.
      var launch = Task.Run(() => Launch("-s " + id + " -ica Word -ObrotroID " + word));
      // The second show is this launch's notice; the first came from the notice tested above.
      var waiting = Shim("show", 2)[1].Item1;
      Program.CancelLaunch(waiting);
      Assert.Equal(new[] { LaunchResult.Cancelled }, launch.Result);
      Assert.Equal(waiting, Shim("close", 2)[1].Item1);
      // The cancel came before the client was started, so the client wrote no log.
      Assert.False(File.Exists(Path.Combine(store.Dir, "IcaClient.exe.log")));
    }

    [Fact]
    public void ArgumentsBecomeLaunchTypesInOrder()
    {
      string appCommandLine, obrotroId, vpn;
      IList<Program.LaunchInfo> order;
      IProvider provider;
      var args = new[] { "-s", id, "-offlinerade", Rid("Sheets"), "-ica", "Sheets", "-content", "http://c/", "-ssoUrl", "http://s/",
        "-g2m", "-onlinerade", "Sheets", "-vpn", "http://vpn/", "-ObrotroID", Rid("Sheets"), "-file", "a.xls" };
      Assert.True(Program.ProcessCommandLine(state, args, "", true, out appCommandLine, out order, out provider, out obrotroId, out vpn));
      // Launch types follow the order their flags appear in. -vpn, -ObrotroID and -file fill out
      // values instead.
      Assert.Equal(new[] { typeof(Program.RadeOfflineLaunchInfo), typeof(Program.IcaLaunchInfo), typeof(Program.ContentLaunchInfo),
        typeof(Program.GotoMeetingLaunchInfo), typeof(Program.RadeOnlineLaunchInfo) }, order.Select(o => o.GetType()));
      Assert.Equal("Sheets", ((Program.IcaLaunchInfo)order[1]).Id);
      Assert.Equal("http://s/", ((Program.ContentLaunchInfo)order[2]).SSOUrl);
      Assert.Same(state.Providers.Single(), provider);
      // -file becomes the app command line.
      Assert.Equal(new[] { Rid("Sheets"), "a.xls", "http://vpn/" }, new[] { obrotroId, appCommandLine, vpn });

      // -ssoUrl counts only right after -content; -cmdline takes the rest of the command line.
      Assert.True(Program.ProcessCommandLine(state, new[] { "-ssoUrl", "http://s/", "-content", "http://c/", "-cmdline", "x", "-y" },
        "Dazzle.exe -launch -ssoUrl http://s/ -content http://c/ \"-cmdline\" x -y", true, out appCommandLine, out order, out provider, out obrotroId, out vpn));
      Assert.Null(((Program.ContentLaunchInfo)order.Single()).SSOUrl);
      Assert.Equal("x -y", appCommandLine);
      // Without -s no provider is chosen.
      Assert.Null(provider);

      // An unknown flag fails, and so does a line with no launch type.
      Assert.False(Program.ProcessCommandLine(state, new[] { "-ica", "Word", "-bogus" }, "", true, out appCommandLine, out order, out provider, out obrotroId, out vpn));
      Assert.False(Program.ProcessCommandLine(state, new[] { "-s", id, "-ObrotroID", Rid("Word") }, "", true, out appCommandLine, out order, out provider, out obrotroId, out vpn));
    }

    [Fact]
    public void LaunchFailuresAreReported()
    {
      // No store has this id.
      Assert.Equal(new[] { LaunchResult.CouldNotFindStore }, Launch("-s nostore -ica Word -ObrotroID " + Rid("Word")));

      // A one-second timeout runs out while Word's store asks for a retry, so the launch is
      // cancelled.
      store.Settings.Set("LaunchTimeout", 1);
      Assert.Equal(new[] { LaunchResult.Cancelled }, Launch("-s " + id + " -ica Word -ObrotroID " + Rid("Word")));

      store.Server.Stop();
      Assert.Equal(new[] { LaunchResult.CouldNotContactStore }, Launch("-s " + id + " -ica Sheets -ObrotroID " + Rid("Sheets")));
      // Its progress notice closes after the launch.
      var notice = Shim("show", 2)[1];
      Assert.Equal("Contacting the store | Starting Sheets...", notice.Item2);
      Assert.Equal(notice.Item1, Shim("close", 2)[1].Item1);

      // Both client paths now point at a missing file, so each launch type gives MissingSoftware,
      // both are tried, and no client runs.
      store.Settings.Set("ObrotroICAPath", Path.Combine(store.Dir, "missing.exe")).Set("ObrotroRadeProg", Path.Combine(store.Dir, "missing.exe"));
      Assert.Equal(new[] { LaunchResult.MissingSoftware, LaunchResult.MissingSoftware },
        Launch("-s " + id + " -onlinerade Sheets -ica Sheets -ObrotroID " + Rid("Sheets")));
      Assert.False(File.Exists(Path.Combine(store.Dir, "IcaClient.exe.log")));
    }
  }
}
