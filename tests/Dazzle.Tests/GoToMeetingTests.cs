/*
 * Tests the meeting-client support: apps known by client type, keyword and prompt mode, their
 * local entries and uninstall, the package downloader's launch status, and a full subscribe,
 * launch and unsubscribe of the store's "Meeting" app. For each test the constructor copies
 * Client.exe into a folder of a fresh StoreFixture under the client's two program names, and
 * writes the per-user uninstall entry that points there. It then starts the store and refreshes
 * its one provider so that the apps exist. The tests read back what those copies wrote to their
 * ".log" files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Dazzle.AppMonitor;
using Dazzle.Install;
using Dazzle.Install.Env;
using Dazzle.Launcher;
using Dazzle.Model;
using Dazzle.ResourceProvider;
using Microsoft.Win32;
using Xunit;

namespace Dazzle.Tests
{
  /// <summary>
  /// GoToMeeting apps of the stand-in store ("Meeting"), with the meeting client installed as its
  /// registry entry tells: its uninstaller and g2mstart.exe are copies of the stand-in client.
  /// </summary>
  public class GoToMeetingTests : IDisposable
  {
    /// <summary>
    /// This key's UninstallString tells where the client is installed. Two tests delete it to act
    /// as if no client were present.
    /// </summary>
    const string ClientKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\GoToMeeting";

    readonly StoreFixture store = new StoreFixture();
    readonly GlobalState state;
    readonly string clientDir;

    public GoToMeetingTests()
    {
      clientDir = System.IO.Directory.CreateDirectory(Path.Combine(store.Dir, "GoToMeeting")).FullName;
      foreach (var client in new[] { "G2MUninstall.exe", "g2mstart.exe" })
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.exe"), Path.Combine(clientDir, client));
      // The " /uninstall" suffix is passed through: the uninstall test expects the client to get
      // it, with /silent added.
      using (var key = Registry.CurrentUser.CreateSubKey(ClientKey))
        key.SetValue("UninstallString", Path.Combine(clientDir, "G2MUninstall.exe") + " /uninstall");
      // The fixture's store is added as a provider. Refresh loads its apps, which App needs.
      state = store.Start(addStore: true);
      StoreFixture.Refresh(state, state.Providers.Single());
    }

    public void Dispose()
    {
      // false keeps Dispose from throwing when a test has already removed the key.
      Registry.CurrentUser.DeleteSubKeyTree(ClientKey, false);
      // Subscribing writes launcher entries under this key, so they are cleared here.
      Registry.CurrentUser.DeleteSubKeyTree(InstallUtils.LauncherKeyPath, false);
      store.Dispose();
    }

    ResourceBase App(string name)
    {
      // Single throws when no app, or more than one, has this name.
      return (ResourceBase)state.Resources.Single(r => r.FriendlyName == name);
    }

    string AddEntry(string rid, ObrotroOnlineProduct product)
    {
      var launcher = Path.Combine(store.Dir, rid + ".exe");
      // The launcher file must exist because the uninstall test checks that it gets deleted. Its
      // path is also the shortcut target that GetInstalledAppData reports.
      File.WriteAllText(launcher, "");
      return GoToMeetingInstallHelper.AddNewApplication(rid, product, launcher, "", rid, "", launcher + " /x", "False", "");
    }

    static string[] Recorded(string file)
    {
      // The client copy runs as its own process, so its log is polled every 100 ms, up to 100
      // times (about 10 s), until it exists and is not empty. If it never appears, ReadAllLines
      // throws.
      for (int i = 0; i < 100 && !(File.Exists(file) && new FileInfo(file).Length > 0); i++)
        Thread.Sleep(100);
      return File.ReadAllLines(file);
    }

    [Fact]
    public void GoToAppsAreKnownByClientTypeKeywordsAndPromptMode()
    {
      var installer = new GoToMeetingInstaller();
      // Keywords match without regard to case, and meeting wins when present: Training, Webinar
      // and Meeting give "g2m", while Training and Webinar alone give "g2w".
      Assert.Equal("g2m", installer.ImpliedClientTypeFromKeywords(new[] { "IsGoToTraining", "isgotowebinar", "IsGoToMeeting" }));
      Assert.Equal("g2w", installer.ImpliedClientTypeFromKeywords(new[] { "IsGoToTraining", "IsGoToWebinar" }));
      Assert.Null(installer.ImpliedClientTypeFromKeywords(new[] { "Office" }));
      Assert.Null(installer.ImpliedClientTypeFromKeywords(null));

      // A list that holds any of these client types ("g2t" here) can be installed. "ica30" alone
      // cannot.
      Assert.True(installer.CanInstall(null, new[] { "ica30", "g2t" }));
      Assert.False(installer.CanInstall(null, new[] { "ica30" }));
      // A setting of 1 for DisableStubCreation refuses even "g2m".
      store.Settings.Set("DisableStubCreation", 1);
      Assert.False(installer.CanInstall(null, new[] { "g2m" }));

      var meeting = App("Meeting");
      // Meeting comes from the store with Corporate mode. A null mode still asks for a prompt,
      // NoPrompt does not, and Word never does.
      Assert.Equal(ObrotroOnlinePromptMode.Corporate, meeting.ObrotroOnlinePromptMode);
      Assert.True(meeting.IsRequireObrotroOnlinePrompt());
      meeting.ObrotroOnlinePromptMode = null;
      Assert.True(meeting.IsRequireObrotroOnlinePrompt());
      meeting.ObrotroOnlinePromptMode = ObrotroOnlinePromptMode.NoPrompt;
      Assert.False(meeting.IsRequireObrotroOnlinePrompt());
      Assert.False(App("Word").IsRequireObrotroOnlinePrompt());
    }

    [Fact]
    public void InstalledGoToAppsAreReadFromTheirEntries()
    {
      AddEntry("TestStore.Webinar", ObrotroOnlineProduct.GoToWebinar);
      AddEntry("TestStore.Meeting", ObrotroOnlineProduct.GoToMeeting);
      // An entry under the same uninstall path but without a meeting product must not be listed.
      using (var other = Registry.CurrentUser.CreateSubKey(Installer.UninstallKeyPath + @"\Dazzle.TestStoreWord"))
        other.SetValue("ObrotroID", "TestStore.Word");

      var apps = new GoToMeetingInstaller().GetInstalledAppData();
      // The entries were added Webinar first, yet they come back ordered by id.
      Assert.Equal(new[] { "TestStore.Meeting", "TestStore.Webinar" }, apps.Select(a => a.ObrotroId));
      var webinar = apps[1];
      Assert.Equal(new[] { "g2w", Path.Combine(store.Dir, "TestStore.Webinar.exe") }, new[] { webinar.AppType, webinar.ShortcutTarget });
      // The launcher is the only file recorded for the entry.
      Assert.Equal(new[] { webinar.ShortcutTarget }, webinar.InstalledFiles);
    }

    [Fact]
    public void UninstallingTheLastGoToAppUninstallsTheClient()
    {
      AddEntry("TestStore.Meeting", ObrotroOnlineProduct.GoToMeeting);
      AddEntry("TestStore.Training", ObrotroOnlineProduct.GoToTraining);
      var installer = new GoToMeetingInstaller();
      var uninstallerLog = Path.Combine(clientDir, "G2MUninstall.exe.log");

      // An app with no meeting entry is refused.
      Assert.False(installer.Uninstall("TestStore.Word"));
      Assert.True(installer.Uninstall("TestStore.Meeting"));
      // Removing one of two apps deletes its launcher and entry but leaves the client alone, so
      // the uninstaller writes no log.
      Assert.False(File.Exists(Path.Combine(store.Dir, "TestStore.Meeting.exe")));
      Assert.Equal(new[] { "TestStore.Training" }, Installer.InstalledApps.Where(a => a.ObrotroId.StartsWith("TestStore")).Select(a => a.ObrotroId));
      Assert.False(File.Exists(uninstallerLog));

      Assert.True(installer.Uninstall("TestStore.Training"));
      // When the last meeting app is removed, the client's uninstaller runs with its own argument
      // followed by /silent.
      Assert.Equal(new[] { "[/uninstall] [/silent]" }, Recorded(uninstallerLog));
      Assert.Empty(Installer.InstalledApps.Where(a => a.ObrotroId.StartsWith("TestStore")));
    }

    /// <summary>
    /// An app of a delivery-services store, the kind of app that the GoToMeeting downloader knows.
    /// </summary>
    class DeliveryApp : DeliveryServicesClient.Resource
    {
      /// <summary>
      /// Only these members are given fixed values. Install always reports Error, and GetIcon
      /// returns null.
      /// </summary>
      public override string RID => "TestStore.Delivery";
      public override IProvider Provider => null;
      public override bool HaveSuitableClient => true;
      public override string ImageFile16 { get; protected set; }
      public override string ImageFile32 { get; protected set; }
      public override string ImageFile48 { get; protected set; }
      public override string ImageFile256 { get; protected set; }
      public override string ExtensionClientTypes => "";
      public override IEnumerable<string> FileExtensions => new string[0];
      public override InstallerJob.Status Install(bool isInitialSubscribe, bool allowCredUI) => InstallerJob.Status.Error;
      public override byte[] GetIcon(bool allowCredUi) => null;
    }

    [Fact]
    public void PackageStatusBeforeALaunch()
    {
      var downloader = GotoPackageDownloader.Instance;
      var app = new DeliveryApp();
      // The "g2m" client type is what the downloader checks. With the client installed, the result
      // is Available.
      app.ClientTypes.Add("g2m");
      Assert.Equal(PackageStatus.Available, downloader.GetPackageStatusForLaunch(app));
      Assert.Equal(PackageStatus.Nothing, downloader.GetPackageStatusForLaunch(App("Meeting")));

      // An empty aggregator comes first. Its answer does not hide the real downloader's Available,
      // and for Meeting the combined result is None rather than Nothing.
      var downloaders = new PackageDownloaderAggregator(new List<IPackageDownloader>
        { new PackageDownloaderAggregator(new List<IPackageDownloader>()), downloader });
      Assert.Equal(PackageStatus.Available, downloaders.GetPackageStatusForLaunch(app));
      Assert.Equal(PackageStatus.None, downloaders.GetPackageStatusForLaunch(App("Meeting")));

      // With no client entry the package is NotAvailable. A started progress turns that into
      // Downloading.
      Registry.CurrentUser.DeleteSubKeyTree(ClientKey);
      Assert.Equal(PackageStatus.NotAvailable, downloader.GetPackageStatusForLaunch(app));
      app.Progress = new GoToMeetingProgress(new InstallerJob(), null) { Started = true };
      Assert.Equal(PackageStatus.Downloading, downloader.GetPackageStatusForLaunch(app));
    }

    [Fact]
    public void SubscribingToAGoToAppMakesItsLauncherAndEntries()
    {
      var launchers = Path.Combine(store.Dir, "Local Store", "Launchers");
      // The setting names the parent of Launchers, and launcher programs are written into the
      // Launchers folder.
      store.Settings.Set("AnthemLocalStoreDirectory", Path.GetDirectoryName(launchers));
      var meeting = App("Meeting");
      // With NoPrompt, Install finishes at once with Success instead of waiting on a prompt.
      meeting.ObrotroOnlinePromptMode = ObrotroOnlinePromptMode.NoPrompt;
      Assert.Equal(InstallerJob.Status.Success, meeting.Install(true, false));
      Assert.True(meeting.State.IsLogicallySubscribed());
      Assert.Equal(new[] { "Meeting" }, meeting.Playlists);
      // A second Start reads the saved state back, so the playlist must survive outside memory.
      Assert.Equal(new[] { "Meeting" }, store.Start().GetResourceById(meeting.RID).Playlists);

      string launchString;
      using (var entry = Registry.CurrentUser.OpenSubKey(meeting.LocalRegistryKey))
      {
        Assert.Equal("g2m", entry.GetValue("AppType"));
        launchString = (string)entry.GetValue("LaunchString");
      }
      // The first token is the launcher program, which is named after the app.
      var command = Utils.Tokenize(launchString);
      Assert.Equal(Path.Combine(launchers, "Meeting.exe"), command[0]);
      Assert.True(File.Exists(command[0]));

      // The launcher runs Dazzle.exe -launch -g2m -cmdline, which starts the client with the rest.
      var start = InstallUtils.LauncherStartInfo(command[0], command.Skip(1));
      Assert.Equal(Config.AppPickerProg, start.FileName);
      var args = Utils.Tokenize(start.Arguments);
      Assert.Equal(new[] { "-launch", "-g2m", "-cmdline" }, args.Take(3));
      // Given the picker program itself rather than a launcher, LauncherStartInfo returns null.
      Assert.Null(InstallUtils.LauncherStartInfo(Config.AppPickerProg, command.Skip(1)));

      string appCommandLine, obrotroId, vpn;
      IList<Program.LaunchInfo> order;
      IProvider provider;
      // The first argument, "-launch", is dropped because the argument list passed in starts after
      // it. The full line is given separately.
      Assert.True(Program.ProcessCommandLine(state, args.Skip(1).ToList(), "Dazzle.exe " + start.Arguments, true,
        out appCommandLine, out order, out provider, out obrotroId, out vpn));
      Assert.Equal(LaunchResult.Success, order.Single().DoLaunch(provider, state, obrotroId, appCommandLine, null));
      // The meeting program received the launch arguments that the launcher supplied.
      Assert.Equal(new[] { "[/Action Host] [/Trigger Shortcut] [/Product G2M]" }, Recorded(Path.Combine(clientDir, "g2mstart.exe.log")));

      // Unsubscribing removes the launcher file, its launcher key and the app's entry.
      InstallAPI.Uninstall(meeting);
      Assert.False(File.Exists(command[0]));
      Assert.Null(Registry.CurrentUser.OpenSubKey(InstallUtils.LauncherKeyPath + @"\Meeting"));
      Assert.Null(Registry.CurrentUser.OpenSubKey(meeting.LocalRegistryKey));

      // Without the client, subscribing downloads it; a failed download leaves no installer file.
      Registry.CurrentUser.DeleteSubKeyTree(ClientKey);
      var proxy = WebRequest.DefaultWebProxy;
      WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");    // refuses, so the download fails offline
      // The temp folder's .exe files are snapshotted so the test can prove afterwards that the
      // failed download left none behind.
      var installers = System.IO.Directory.GetFiles(Path.GetTempPath(), "*.exe");
      try
      {
        Assert.Equal(InstallerJob.Status.Pending, meeting.Install(true, false));
        // The download runs in the background: poll every 100 ms, up to 100 times, for the Generic
        // error.
        for (int i = 0; i < 100 && meeting.Progress.ErrorType != ProgressErrorType.Generic; i++)
          Thread.Sleep(100);
        Assert.Equal(ProgressErrorType.Generic, meeting.Progress.ErrorType);
        Assert.Equal(installers, System.IO.Directory.GetFiles(Path.GetTempPath(), "*.exe"));
      }
      finally
      {
        // DefaultWebProxy is process-wide, so it is restored even if an assertion fails.
        WebRequest.DefaultWebProxy = proxy;
      }
    }
  }
}
