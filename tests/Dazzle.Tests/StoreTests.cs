/*
 * Integration tests of the store client against the local test server that StoreFixture runs. They
 * cover URL checks, adding and reloading stores, refreshing the app list with a fallback to the
 * on-disk cache, icons, subscribing, launch files, power-off and deleting a store. xUnit builds a
 * new class instance for each test, so each test gets its own fixture, which Dispose releases.
 * Calling Start again on the same fixture acts as a program restart that reads what the earlier
 * start saved. Stopping Server makes the store unreachable.
 */
using System;
using System.IO;
using System.Linq;
using Dazzle.Model;
using Dazzle.PNAgent;
using Dazzle.ResourceProvider;
using Microsoft.Win32;
using Xunit;

namespace Dazzle.Tests
{
  public class StoreTests : IDisposable
  {
    readonly StoreFixture store = new StoreFixture();

    public void Dispose()
    {
      store.Dispose();
    }

    /// <summary>
    /// Single throws if no app or several apps match, so a renamed or doubled app fails the test
    /// here.
    /// </summary>
    static PNAResource App(IGlobalState state, string name)
    {
      return (PNAResource)state.Resources.Single(r => r.FriendlyName == name);
    }

    [Fact]
    public void StoreUrlsAreChecked()
    {
      // Start without addStore has no store yet, but the factory is already registered.
      var factory = store.Start().ProviderFactories.Single();
      string actual;

      // Only the full config URL passes the bare format check; the base URL, an ftp URL and null
      // fail it.
      Assert.True(factory.ValidateURLFormat(store.ConfigUrl));
      Assert.False(factory.ValidateURLFormat(store.BaseUrl));
      Assert.False(factory.ValidateURLFormat("ftp://127.0.0.1/config.xml"));
      Assert.False(factory.ValidateURLFormat(null));

      // A URL entered by the user may be the base URL: it is expanded to the config URL and
      // returned through actual.
      Assert.Equal(ValidateURLStatus.Success, factory.ValidateURLEnteredByUser(store.BaseUrl, out actual));
      Assert.Equal(store.ConfigUrl, actual);
      Assert.Equal(ValidateURLStatus.Success, factory.ValidateURLEnteredByUser(store.ConfigUrl, out actual));
      Assert.Equal(ValidateURLStatus.FormatError, factory.ValidateURLEnteredByUser("", out actual));
      // A path that stops short of the config fails on format. A well-formed path the server
      // doesn't answer with a config fails on communication.
      Assert.Equal(ValidateURLStatus.FormatError, factory.ValidateURLEnteredByUser(store.BaseUrl + "Obrotro", out actual));
      Assert.Equal(ValidateURLStatus.ComunicationError, factory.ValidateURLEnteredByUser(store.BaseUrl + "Obrotro/PNAgent/apps.xml", out actual));
      store.Server.Stop();
      // Once the server is stopped even the base URL fails, so entered URLs are checked against
      // the live server.
      Assert.Equal(ValidateURLStatus.ComunicationError, factory.ValidateURLEnteredByUser(store.BaseUrl, out actual));
    }

    [Fact]
    public void StoresAreAddedAndLoadedAtStart()
    {
      var state = store.Start();
      // Two stores get the same name but different URLs.
      var first = state.AddProvider(PNAProviderFactory.Static, "Test Store", store.ConfigUrl, false);
      var second = state.AddProvider(PNAProviderFactory.Static, "Test Store", store.BaseUrl + "Obrotro/PNAgent/other.xml", true);
      // A malformed URL adds no store and returns null.
      Assert.Null(state.AddProvider(PNAProviderFactory.Static, "Test Store", "not a url", false));

      // The ID comes from the name without its space, and a repeat gets a numeric suffix: "Test
      // Store" gives teststore, then teststore1. Case is not compared.
      Assert.Equal("teststore", first.ID, StringComparer.OrdinalIgnoreCase);
      Assert.Equal("teststore1", second.ID, StringComparer.OrdinalIgnoreCase);
      // The last AddProvider argument shows up as the ConfiguredByAdministator text False or True.
      Assert.True(first.MayChangeNameOrConfig && first.ConfiguredByAdministator == "False" && second.ConfiguredByAdministator == "True");

      // A new start reads both stores back with their name, URL and enabled flag.
      var restarted = store.Start();
      Assert.Equal(new[] { first.ID, second.ID }, restarted.Providers.Select(p => p.ID).OrderBy(id => id));
      var loaded = restarted.GetProviderById(second.ID);
      Assert.Equal("Test Store", loaded.FriendlyName);
      Assert.Equal(store.BaseUrl + "Obrotro/PNAgent/other.xml", loaded.ConfigURL);
      Assert.True(loaded.Enabled);
    }

    [Fact]
    public void RefreshReadsTheAppsAndFallsBackToTheCache()
    {
      var state = store.Start(addStore: true);
      var provider = state.Providers.Single();
      StoreFixture.Refresh(state, provider);

      // One refresh yields all four apps the server lists.
      Assert.Equal(new[] { "Help", "Meeting", "Sheets", "Word" }, state.Resources.Select(r => r.FriendlyName).OrderBy(n => n));
      var word = App(state, "Word");
      // An app's RID is the store ID, a dot and the app name.
      Assert.Equal(provider.ID + ".Word", word.RID);
      Assert.Equal("Edits documents", word.Description);
      Assert.Equal("Office;", word.Keywords);
      Assert.Equal(ObrotroOnlinePromptMode.FreeTrial, word.ObrotroOnlinePromptMode);
      Assert.Equal(new[] { @"Office\Editors", "Favorites" }, word.PublishedCategories);
      Assert.Equal(new[] { "rade", "ica30" }, App(state, "Sheets").clientTypes);
      // Only an app that runs offline says so.
      Assert.StartsWith("Sheets - ", App(state, "Sheets").StoreToolTip);
      // The store's categories are collected from its apps and sorted.
      Assert.Equal(new[] { "Favorites", "Office", @"Office\Editors" }, provider.Categories);
      Assert.Equal(LastRefreshStatus.Success, provider.LastRefreshStatus);
      // A successful refresh writes the app list to ID + "_Cache.xml" in the fixture folder.
      Assert.True(File.Exists(Path.Combine(store.Dir, provider.ID + "_Cache.xml")));

      store.Server.Stop();
      var restarted = store.Start();
      var offline = restarted.Providers.Single();
      // Offline, Refresh throws and marks the status GeneralFailure, yet the apps and their fields
      // still load from the cached file.
      Assert.Throws<CommsError>(() => StoreFixture.Refresh(restarted, offline));
      Assert.Equal(LastRefreshStatus.GeneralFailure, offline.LastRefreshStatus);
      Assert.Equal(new[] { "Help", "Meeting", "Sheets", "Word" }, restarted.Resources.Select(r => r.FriendlyName).OrderBy(n => n));
      Assert.Equal(new[] { "rade", "ica30" }, App(restarted, "Sheets").clientTypes);
      Assert.Equal("Office;", App(restarted, "Word").Keywords);
      // The power-off address read from the cache matches the one read online.
      Assert.Equal(App(state, "Word").PoweroffUrl, App(restarted, "Word").PoweroffUrl);
    }

    [Fact]
    public void DetailsAndIconsAreFetchedAndCached()
    {
      var state = store.Start(addStore: true);
      StoreFixture.Refresh(state, state.Providers.Single());
      var word = App(state, "Word");

      // The 48-pixel icon is a real image whose pixel matches the colour the test server draws.
      using (var icon = new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(word.ImageFile48))))
      {
        Assert.Equal(48, icon.Width);
        Assert.Equal(System.Drawing.Color.FromArgb(unchecked((int)0xFF2060C0)), icon.GetPixel(10, 10));
      }
      // Icons are cached under ImageCache in the fixture folder.
      Assert.StartsWith(Path.Combine(store.Dir, "ImageCache"), word.ImageFile16);
      Assert.Equal(new[] { ".doc", ".docx", ".dot" }, word.FileExtensions);
      // Help has no icon, so its path is null instead of an empty file.
      Assert.Null(App(state, "Help").ImageFile32);

      // The icons survive the program: they are files of the cache's folder, which a new start
      // reads without the server.
      Assert.Contains(Path.GetFileName(word.ImageFile48), Directory.GetFiles(Path.Combine(store.Dir, "ImageCache")).Select(Path.GetFileName));
      // With the server down, a CachedOnly refresh finds the same icon path again.
      store.Server.Stop();
      var restarted = store.Start();
      StoreFixture.Refresh(restarted, restarted.Providers.Single(), RefreshMode.CachedOnly);
      Assert.Equal(word.ImageFile48, App(restarted, "Word").ImageFile48);
    }

    [Fact]
    public void SubscribingInstallsTheAppAndSurvivesARestart()
    {
      var state = store.Start(addStore: true);
      var provider = state.Providers.Single();
      StoreFixture.Refresh(state, provider);
      var word = App(state, "Word");
      word.PendingPlaylist = @"Office\Word";
      var exe = Path.Combine(store.Dir, "Dazzle App", "Dazzle.exe");
      // AppPickerProg sets the program the launch command line starts.
      store.Settings.Set("AppPickerProg", exe);

      // Installing subscribes the app and records the pending playlist.
      Assert.Equal(InstallerJob.Status.Installed_NoDownload, word.Install(true, false));
      Assert.Equal(TestSubscriptionState.Subscribed, word.State);
      Assert.Equal(new[] { @"Office\Word" }, word.Playlists);
      // For Word this gives: quoted exe, -launch -s with the store ID, -ica Word, then -ObrotroID
      // with the RID.
      var launch = "\"" + exe + "\" -launch -s " + provider.ID + " -ica Word -ObrotroID " + word.RID;
      Assert.Equal(launch, word.LaunchCommandLine);
      // Installing writes an installed-program entry whose DisplayName is the app name.
      using (var key = Registry.CurrentUser.OpenSubKey(word.LocalRegistryKey))
        Assert.Equal("Word", key.GetValue("DisplayName"));

      // In the ICO format the image count sits at offset 4 and each 16-byte directory entry starts
      // at offset 6 with its width byte. So 3 images at 6, 22 and 38 mean sizes 16, 32 and 48.
      var ico = File.ReadAllBytes(Path.Combine(store.Dir, "Icons", "Word.ico"));
      Assert.Equal(3, BitConverter.ToInt16(ico, 4));
      Assert.Equal(new byte[] { 16, 32, 48 }, new[] { ico[6], ico[22], ico[38] });

      var restarted = store.Start();
      // Before any refresh, a restart rebuilds the subscribed app from its registry entry as a
      // LocalResource with the same launch command.
      var local = restarted.GetResourceById(word.RID);
      Assert.IsType<LocalResource>(local);
      Assert.Equal(launch, local.LaunchCommandLine);
      // Refreshing merges the store's app into the local one: it stays subscribed and keeps its
      // playlist and registry key, while Sheets stays unsubscribed.
      StoreFixture.Refresh(restarted, restarted.Providers.Single());
      var merged = App(restarted, "Word");
      Assert.True(merged.State.IsLogicallySubscribed());
      Assert.Equal(new[] { @"Office\Word" }, merged.Playlists);
      Assert.Equal(word.LocalRegistryKey, merged.LocalRegistryKey, StringComparer.OrdinalIgnoreCase);
      Assert.False(App(restarted, "Sheets").State.IsLogicallySubscribed());
    }

    [Fact]
    public void LaunchFilesComeFromTheStore()
    {
      var state = store.Start(addStore: true);
      var provider = (PNAgentClient)state.Providers.Single();
      string url;

      // The first request without a key makes the store ask for a retry after one second and hand
      // out a key.
      var retry = Assert.Throws<RetryException>(() => provider.GetICAFile("Word", null, true, out url));
      Assert.Equal(TimeSpan.FromSeconds(1), retry.retrySpan);
      // Sending that key back returns the launch file, and the URL carries the key as
      // retryKey=Word-1.
      var ica = provider.GetICAFile("Word", retry.retryKey, true, out url);
      Assert.Contains("InitialProgram=#Word\r\n", ica);
      Assert.Equal(store.BaseUrl + "Obrotro/PNAgent/launch.xml?id=Word&retryKey=Word-1", url);
      Assert.StartsWith("[RADE]\r\nBrowserName=Sheets", provider.GetRadFile("Sheets", true));

      // The store's error codes come through as ErrorId on the thrown CommsError.
      Assert.Equal("ResourceUnavailable", Assert.Throws<CommsError>(() => provider.GetICAFile("Help", null, true, out url)).ErrorId);
      Assert.Equal("UnknownResource", Assert.Throws<CommsError>(() => provider.GetICAFile("Nothing", null, true, out url)).ErrorId);
      store.Server.Stop();
      // With the server down the error is marked to be shown as a failure to contact the store.
      Assert.True(Assert.Throws<CommsError>(() => provider.GetICAFile("Word", retry.retryKey, true, out url)).ShowAsCouldNotContactStore);
    }

    /// <summary>
    /// The store gives each app its power-off address and answers from the app's machine.
    /// </summary>
    [Fact]
    public void MachinesArePoweredOffThroughTheStore()
    {
      var state = store.Start(addStore: true);
      var provider = state.Providers.Single();
      StoreFixture.Refresh(state, provider);

      // The app's own power-off address answers "success"; an unknown id throws CommsError.
      Assert.Equal("success", provider.PerformMachinePowerOff(App(state, "Word").PoweroffUrl));
      Assert.Throws<CommsError>(() => provider.PerformMachinePowerOff(new Uri(store.BaseUrl + "Obrotro/PNAgent/poweroff.txt?id=Nothing")));
    }

    [Fact]
    public void DeletedStoreLeavesTheStateAndTheRegistry()
    {
      var state = store.Start(addStore: true);
      var provider = state.Providers.Single();
      StoreFixture.Refresh(state, provider);

      // Delete drops the store and its apps from the state. Because a new start finds no store,
      // the removal was also saved.
      provider.Delete();

      Assert.Empty(state.Providers);
      Assert.Empty(state.Resources);
      Assert.Empty(store.Start().Providers);
    }
  }
}
