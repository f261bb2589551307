using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Installer = Dazzle.Install.Env.Installer;
using Dazzle.Model;
using Dazzle.ResourceProvider;
using Microsoft.Win32;
using Directory = System.IO.Directory;

namespace Dazzle.Tests
{
  /// <summary>
  /// A stand-in store server with the sample apps (stubs/StoreServer/apps.xml), and settings that
  /// point the program's folders at a temporary directory. Dispose stops the server and removes
  /// the stores, installed apps, settings and files that the test made.
  /// </summary>
  public sealed class StoreFixture : IDisposable
  {
    public readonly int Port = FreePort();
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "dazzle-test-" + Guid.NewGuid().ToString("N"));
    public readonly Settings Settings = new Settings();
    public Stubs.StoreServer Server;

    public StoreFixture()
    {
      Directory.CreateDirectory(Path.Combine(Dir, "ImageCache"));
      Settings.Set("AnthemLocalStoreDirectory", Dir)
        .Set("ImageCacheDir", Path.Combine(Dir, "ImageCache"))
        .Set("IconDirectory", Path.Combine(Dir, "Icons"))
        .Set("ProgramsDirectory", Path.Combine(Dir, "Programs"))
        .Set("TempDirectory", Dir);
      ImageFileCache.Flush();
      Server = new Stubs.StoreServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "apps.xml"), Port);
      Server.Start();
    }

    public string BaseUrl => "http://127.0.0.1:" + Port + "/";
    public string ConfigUrl => BaseUrl + "Obrotro/PNAgent/config.xml";

    /// <summary>
    /// The state as the program starts, with a store of the sample apps added first when asked.
    /// </summary>
    public GlobalState Start(bool addStore = false)
    {
      var state = Startup.CreateState(new GlobalState());
      if (addStore)
        state.AddProvider(PNAgent.PNAProviderFactory.Static, "Test Store", ConfigUrl, false);
      return state;
    }

    public static void Refresh(IGlobalState state, IProvider store, RefreshMode mode = RefreshMode.Network)
    {
      store.RefreshResources(state.Resources.Where(r => r.Provider == store).ToList(), mode, false, null);
    }

    public void Dispose()
    {
      Server.Stop();
      using (var stores = Registry.CurrentUser.CreateSubKey(GlobalState.StoresKeyPath))
        foreach (var name in stores.GetSubKeyNames().Where(Ours))
          stores.DeleteSubKeyTree(name);
      foreach (var app in Installer.InstalledApps.Where(a => Ours(a.ObrotroId)).ToList())
        Registry.CurrentUser.DeleteSubKeyTree(app.RegistryKey);
      ImageFileCache.Flush();
      Settings.Dispose();
      Directory.Delete(Dir, true);
    }

    /// <summary>
    /// The test's stores are all named "Test Store".
    /// </summary>
    static bool Ours(string id)
    {
      return id.StartsWith("TestStore", StringComparison.OrdinalIgnoreCase);
    }

    static int FreePort()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }
  }
}
