using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dazzle.AppMonitor;
using Dazzle.DB;
using Dazzle.Install.Env;
using Dazzle.Model;
using Dazzle.ResourceProvider;
using Microsoft.Win32;

namespace Dazzle.Install
{
    /// <summary>
    /// Installs subscribed apps for the user: the app's icon, its Start-menu entry, and its entry
    /// among the installed programs (a key under HKCU\...\Uninstall) whose ObrotroID and
    /// LaunchString values name the app and the Dazzle.exe command line that launches it. An app
    /// that needs a client program of its own goes to the app installer that can install it.
    /// </summary>
    public static class InstallAPI
    {
        static readonly IAppInstaller[] AppInstallers = { new GoToMeetingInstaller() };

        public static InstallerJob.Status Install(InstallerJob job)
        {
            using (Tracer.Install.Block("Install {0}", job.CtxId))
            {
                // Without a Start-menu entry of its own yet, the app goes where its subscription put it.
                var resource = job.Resource as ResourceBase;
                var playlist = job.ProgramName != null ? Playlist.Create(job.StartMenuEntry.PathUnderProgramsMenu, job.ProgramName)
                    : resource != null && resource.PendingPlaylist != null ? resource.PendingPlaylist : job.Resource.FriendlyName;
                var name = Playlist.GetName(playlist);
                if (resource != null)
                    resource.PendingPlaylist = playlist;    // the store resource records where the app went

                var installer = AppInstallerFor(job);
                if (installer != null)
                {
                    job.ProgramName = name;
                    job.StartMenuEntry.StartMenuName = name;
                    job.StartMenuEntry.PathUnderProgramsMenu = Playlist.GetDirectory(playlist);
                    var status = installer.Install(job);
                    if (job.AddRemoveProgramsRegistryKey != null)
                        using (var key = Registry.CurrentUser.OpenSubKey(job.AddRemoveProgramsRegistryKey, true))
                            key.SetValue("Playlist", playlist);
                    return status;
                }

                var arguments = "-launch " + Utils.ToArgList(LaunchArguments(job));

                string icon = null;
                if (job.ProgramIcon != null)
                {
                    job.ProgramIcon.WriteToFile(Config.IconDirectory);
                    icon = job.ProgramIcon.Filename;
                }

                job.AddRemoveProgramsRegistryKey = Installer.UninstallKeyPath + @"\Dazzle." + Utils.StrongIDFromName(job.CtxId, 20);
                using (var key = Registry.CurrentUser.CreateSubKey(job.AddRemoveProgramsRegistryKey))
                {
                    key.SetValue("ObrotroID", job.CtxId);
                    key.SetValue("LaunchString", Utils.ToArgList(new[] { Config.AppPickerProg }) + " " + arguments);
                    key.SetValue("DisplayName", name);
                    key.SetValue("Playlist", playlist);
                    key.SetValue("DisplayOrder", job.DisplayOrder ?? "");
                    if (icon != null)
                        key.SetValue("DisplayIcon", icon);
                    foreach (var property in job.RegPropertiesToAdd)
                        key.SetValue(property.Key, property.Value);
                }

                try
                {
                    InstallUtils.AddStartMenuShortcut(Playlist.GetDirectory(playlist), name, Config.AppPickerProg, arguments, icon);
                }
                catch (Exception ex)
                {
                    Tracer.Install.Error(ex, "No Start-menu entry for {0}; it still launches from its launch string", name);
                }
                return InstallerJob.Status.Installed_NoDownload;
            }
        }

        /// <summary>
        /// Puts the app's Start-menu entries back, running the launch string of its installed-program
        /// entry; nothing when it has no such entry.
        /// </summary>
        public static void EnableFTA(IResource resource)
        {
            string launchString = null, icon = null;
            if (resource.LocalRegistryKey != null)
                using (var key = Registry.CurrentUser.OpenSubKey(resource.LocalRegistryKey))
                {
                    launchString = key?.GetValue("LaunchString") as string;
                    icon = key?.GetValue("DisplayIcon") as string;
                }
            if (launchString == null)
                return;
            var command = Utils.Tokenize(launchString);
            foreach (var playlist in resource.Playlists)
            {
                try
                {
                    InstallUtils.AddStartMenuShortcut(Playlist.GetDirectory(playlist), Playlist.GetName(playlist),
                        command[0], Utils.ToArgList(command.Skip(1)), icon);
                }
                catch (Exception ex)
                {
                    Tracer.FTA.Error(ex, "No Start-menu entry for {0}", playlist);
                }
            }
        }

        /// <summary>
        /// Takes the app's Start-menu entries away; its installed-program entry stays.
        /// </summary>
        public static void DisableFTA(IResource resource)
        {
            foreach (var playlist in resource.Playlists)
            {
                var shortcut = ResourceUtils.PlaylistToShortcut(playlist);
                if (File.Exists(shortcut))
                    File.Delete(shortcut);
            }
        }

        /// <summary>
        /// Removes what installing the app made on this machine: its Start-menu entries and its
        /// installed-program entry.
        /// </summary>
        public static void Uninstall(IResource resource)
        {
            if (AppInstallers.Any(installer => installer.Uninstall(resource)))
                return;
            DisableFTA(resource);
            if (resource.LocalRegistryKey != null)
                Registry.CurrentUser.DeleteSubKeyTree(resource.LocalRegistryKey, false);
        }

        /// <summary>
        /// The app installer that can install the job's app, with the client type that the app's
        /// keywords imply put first among the job's; null when none can.
        /// </summary>
        static IAppInstaller AppInstallerFor(InstallerJob job)
        {
            var keywords = (job.Resource.Keywords ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var installer in AppInstallers)
            {
                var implied = installer.ImpliedClientTypeFromKeywords(keywords);
                var clientTypes = implied == null || job.ClientTypes.Contains(implied) ? job.ClientTypes
                    : new[] { implied }.Concat(job.ClientTypes).ToList();
                if (installer.CanInstall(job.Resource, clientTypes))
                {
                    job.ClientTypes = clientTypes;
                    return installer;
                }
            }
            return null;
        }

        /// <summary>
        /// True when this machine has a client program for one of the client types.
        /// </summary>
        public static bool HaveSuitableClient(IList<string> clientTypes)
        {
            return clientTypes.Any(type =>
                type == ClientTypes.Ica ? Config.ICALaunchMethod != ICALaunchMethod.None && File.Exists(Config.ObrotroICAPath)
                : type == ClientTypes.RadeOnline || type == ClientTypes.RadeOffline ? File.Exists(Config.ObrotroRadeProg ?? "")
                : type == ClientTypes.Content);
        }

        /// <summary>
        /// The launcher's arguments: the store, one launch type for each client type in the job's
        /// order (the launcher tries them in turn), and the app's ID.
        /// </summary>
        static List<string> LaunchArguments(InstallerJob job)
        {
            var args = new List<string> { "-s", job.Resource.Provider.ID };
            foreach (var type in job.ClientTypes)
            {
                if (type == ClientTypes.Ica)
                    args.AddRange(new[] { "-ica", job.IDForICALaunch });
                else if (type == ClientTypes.RadeOffline)
                    args.AddRange(new[] { "-offlinerade", job.CtxId });
                else if (type == ClientTypes.RadeOnline)
                    args.AddRange(new[] { "-onlinerade", job.IDForRadeLaunch });
                else if (type == ClientTypes.Content)
                    args.AddRange(new[] { "-content", job.ContentAddress });
            }
            args.AddRange(new[] { "-ObrotroID", job.CtxId });
            return args;
        }
    }
}
