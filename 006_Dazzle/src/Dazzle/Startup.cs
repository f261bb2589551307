using System;
using System.Linq;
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
    /// opens the UI.
    /// </summary>
    public static class Startup
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var state = CreateState();
            if (args.Length > 0 && args[0] == "-launch")
                Launcher.Program.Launch(state, args.Skip(1).ToList(), Environment.CommandLine, false, null, null);
            else
                RunUI(state, args);
        }

        /// <summary>
        /// The state as the program starts with it: the store factories registered with the sign-in
        /// connection, the saved stores loaded, and each installed app of a store standing in its
        /// list until the store's own list is read.
        /// </summary>
        internal static GlobalState CreateState()
        {
            PNAProviderFactory.InitStaticReference(AuthManager.CreateConnection());
            var state = new GlobalState();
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
        /// The UI: the later parts of the program open it here.
        /// </summary>
        static void RunUI(GlobalState state, string[] args)
        {
        }
    }
}
