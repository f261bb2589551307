using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Dazzle.AppMonitor;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.Helper;
using Dazzle.AppMonitor.Helper.StoresUi;
using Dazzle.AppMonitor.WpfUi;
using Dazzle.AppMonitor.WpfUi.WebCef;
using Dazzle.AppMonitor.WpfUi.WpfUtils;
using Dazzle.Install.Env;
using Dazzle.Model;
using Dazzle.Model.Authentication;
using Dazzle.PNAgent;
using Dazzle.ResourceProvider;

namespace Dazzle
{
    /// <summary>
    /// The start of Dazzle.exe: it builds the state, with the saved stores and the installed apps;
    /// then "-launch" followed by the launcher's arguments launches an app, and any other start
    /// opens the UI. A launcher that InstallUtils.CreateLauncherExe made (a copy of Dazzle.exe)
    /// starts its recorded target instead.
    /// </summary>
    public static class Startup
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var launcher = InstallUtils.LauncherStartInfo(typeof(Startup).Assembly.Location, args);
            if (launcher != null)
                Process.Start(launcher);
            else if (args.Length > 0 && args[0] == "-launch")
                Launcher.Program.Launch(CreateState(new GlobalState()), args.Skip(1).ToList(), Environment.CommandLine, false, null, null);
            else
                RunUI();
        }

        /// <summary>
        /// The state as the program starts with it: the store factories registered with the sign-in
        /// connection, the saved stores loaded, and each installed app of a store standing in its
        /// list until the store's own list is read.
        /// </summary>
        internal static T CreateState<T>(T state) where T : GlobalState
        {
            PNAProviderFactory.InitStaticReference(AuthManager.CreateConnection());
            state.ProviderFactories.Add(PNAProviderFactory.Static);
            state.LoadProviders();
            foreach (var app in Installer.InstalledApps)
            {
                var provider = state.Providers.FirstOrDefault(p => app.ObrotroId.StartsWith(p.ID + "."));
                if (provider != null)
                    state.Resources.Add(new LocalResource(provider, app.ObrotroId, app.DisplayName, null, app.DisplayIcon,
                        app.DisplayOrder, app.Playlist == null ? new string[0] : new[] { app.Playlist }, app.RegistryKey));
            }
            return state;
        }

        /// <summary>
        /// The UI: the state, made as for a launch, with the UI's members, in the hands of
        /// Controller; the main window, which shows the current store's page (in Chromium when
        /// PwaSupport is on, set up first) and adds stores when Controller is asked to; and the
        /// service that the settings program talks to, while the window is open.
        /// </summary>
        static void RunUI()
        {
            var app = new Application();
            if (Config.PwaSupport == Config.PwaSupportCapability.on)
                CefSharpController.Initialize(Config.AnthemInstallDirectory);
            using (var state = CreateState(new MainState()))
            {
                Controller.State = state;
                FMD.FmdSetup.s_mainState = state;
                var window = new WpfAppPicker();
                WpfRenderer.Init(window);
                state.MainWindow = window;
                ConfigureStoresUi.Instance.ActiveUi = window;
                Controller.TriggerAddAccount = window.AddStore;
                Controller.SetCurrentProvider(true);
                state.CurrentUiState = UIState.Picker_PostSplash;
                AppPickerShortcut.CreateOnFirstUse();
                SettingsIpcServer.Instance.Start();
                try
                {
                    app.Run(window);
                }
                finally
                {
                    SettingsIpcServer.Instance.Stop();
                    state.CurrentUiState = UIState.Idle;
                }
            }
        }
    }
}
