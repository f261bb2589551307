/*
 * Installs, lists and uninstalls native GoToMeeting, GoToWebinar and GoToTraining apps for
 * resources whose client type begins with g2m, g2w or g2t. Install maps the job's first client
 * type to a product and hands it, with a prompt mode, to GoToMeetingInstallHelper.DoInstall.
 * Listing reads the installed entries and, once the GoToMeeting executable is gone, deletes stale
 * entries with their shortcuts and files, keeping those whose download is still running.
 * Uninstalling removes an entry's shortcuts, files, launcher keys and registry entry, and runs the
 * product's own uninstaller first when that entry is the last one.
 */
namespace Dazzle.AppMonitor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Dazzle.DB;
    using Dazzle.Launcher;
    using Dazzle.Model;

    internal class GoToMeetingInstaller : Dazzle.Install.IAppInstaller
    {
        #region Constants

        /// <summary>
        /// Client type prefixes; Install, CanInstall and IsObrotroOnlineClientType match them with
        /// case-sensitive StartsWith, so "g2m" and any longer type beginning with it both select
        /// GoToMeeting.
        /// </summary>
        private const string CLIENT_TYPE_GO_TO_MEETING = "g2m";
        private const string CLIENT_TYPE_GO_TO_WEBINAR = "g2w";
        private const string CLIENT_TYPE_GO_TO_TRAINING = "g2t";

        // Product keywords.
        // <note>These keywords are case-insensitive</note>

        private const string IS_GO_TO_MEETING_KEYWORD = "IsGoToMeeting";
        private const string IS_GO_TO_WEBINAR_KEYWORD = "IsGoToWebinar";
        private const string IS_GO_TO_TRAINING_KEYWORD = "IsGoToTraining";

        #endregion

        #region Implementation of IAppInstaller

        /// <summary>
        /// Every instance of this exact class equals every other, as the installer holds no state;
        /// an instance of a subclass is not equal because the runtime types differ.
        /// </summary>
        override public bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType()) return false;
            return true;
        }

        /// <summary>
        /// A constant hash keeps GetHashCode consistent with Equals, which treats all instances as
        /// equal.
        /// </summary>
        override public int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Keywords are tested in a fixed priority order, so a list holding both IsGoToWebinar and
        /// IsGoToMeeting yields "g2m"; case is ignored, so "isgototraining" alone yields "g2t".
        /// Returns null when keywords is null or nothing matches.
        /// </summary>
        public string ImpliedClientTypeFromKeywords(IEnumerable<string> keywords)
        {
            string impliedClientType;
            if (IsKeywordPresent(keywords,IS_GO_TO_MEETING_KEYWORD))
            {
                impliedClientType = CLIENT_TYPE_GO_TO_MEETING;
            }
            else if (IsKeywordPresent(keywords, IS_GO_TO_WEBINAR_KEYWORD))
            {
                impliedClientType = CLIENT_TYPE_GO_TO_WEBINAR;
            }
            else if (IsKeywordPresent(keywords, IS_GO_TO_TRAINING_KEYWORD))
            {
                impliedClientType = CLIENT_TYPE_GO_TO_TRAINING;
            }
            else
            {
                return null;
            }
            return impliedClientType;
        }

        /// <summary>
        /// False for a null sequence; otherwise true if any element equals the product keyword
        /// under invariant-culture, case-insensitive comparison.
        /// </summary>
        static bool IsKeywordPresent(IEnumerable<string> keywords, string productKeyword)
        {
            return ((
                keywords != null) &&
                keywords.Any(
                        keyword => keyword.Equals(productKeyword, StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// Any exception while reading or cleaning up the entries is logged and turns into a null
        /// result instead of propagating.
        /// </summary>
        public IList<Dazzle.Install.InstalledAppData> GetInstalledAppData()
        {
            try
            {
                var appData = GoToMeetingInstallHelper.GetInstalledAppEntries();
                appData = CleanupInstalledAppDataIfRequired(appData);
                return appData == null ? null : appData.ToList();
            }
            catch (Exception e)
            {
                Tracer.G2M.Error(e, "Error listing installed G2M apps");
                return null;
            }
        }

        public Dazzle.Install.InstalledAppData LoadAppFromRegKey(string regkey)
        {
            return null;    // Not implemented
        }

        /// <summary>
        /// If the GoToMeeting executable is no longer installed, the GoToMeeting entries left in the registry
        /// are out of date and are removed together with their shortcuts and files.
        /// Entries whose resource is still being downloaded and installed are kept.
        /// </summary>
        /// <param name="installedApplications">List of GoToMeeting apps currently in the registry</param>
        /// <returns>The original list if nothing was removed, otherwise the entries that were kept</returns>
        private static IEnumerable<Dazzle.Install.InstalledAppData> CleanupInstalledAppDataIfRequired(IEnumerable<Dazzle.Install.InstalledAppData> installedApplications)
        {
            // Nothing to remove?
            if (!installedApplications.Any()) return installedApplications;

            // While the executable is still present the entries are taken as valid and returned
            // unchanged.
            if (GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled()) return installedApplications;

            var goodFromBadApplications = new List<Dazzle.Install.InstalledAppData>();
            foreach (var installedApplication in installedApplications)
            {
                var rid = installedApplication.ObrotroId;
                // Entries are matched to resources in the controller state by RID; an entry with
                // no matching resource is treated as stale and removed.
                IResource resource = Control.Controller.State.Resources.FirstOrDefault(r => (r.RID == rid));
                if ((resource != null) && IsDownloadAndInstallInProgress(resource))
                {
                    // A kept entry's resource is flagged as awaiting its native install.
                    ResourceSubscriptionStateUtils.SetFlag(resource, SubscriptionState.NativeInstallPending);
                    goodFromBadApplications.Add(installedApplication);
                    continue;
                }
                // Stale entry: its shortcuts, every installed file and then its registry entry are
                // removed, and it is left out of the returned list.
                Dazzle.Install.Uninstaller.RemoveShortcuts(installedApplication.ShortcutTarget);
                foreach (var installedFile in installedApplication.InstalledFiles)
                {
                    File.Delete(installedFile);
                }
                Dazzle.Install.NativeApplicationRegistrySettings.RemoveResourceEntry(installedApplication.ObrotroId);
            }
            return goodFromBadApplications;
        }

        private static bool IsDownloadAndInstallInProgress(IResource resource)
        {
            // NullProgressInfo.Singleton stands for no progress, so only a non-null progress
            // object other than that singleton counts as a running download and install.
            return resource.Progress != null && !ReferenceEquals(resource.Progress, NullProgressInfo.Singleton);
        }

        public InstallerJob.Status Install(InstallerJob job)
        {
            // Only the job's first client type decides the product.
            var clientType = job.ClientTypes[0];
            if (string.IsNullOrEmpty(clientType)) return InstallerJob.Status.NOT_AVAILABLE;

            ObrotroOnlineProduct whichProduct;
            // Prefix match: for example "g2w..." fails the first test and selects GoToWebinar;
            // anything not starting with one of the three prefixes gives NOT_AVAILABLE.
            if (clientType.StartsWith(CLIENT_TYPE_GO_TO_MEETING))
            {
                whichProduct = ObrotroOnlineProduct.GoToMeeting;
            }
            else if (clientType.StartsWith(CLIENT_TYPE_GO_TO_WEBINAR))
            {
                whichProduct = ObrotroOnlineProduct.GoToWebinar;
            }
            else if (clientType.StartsWith(CLIENT_TYPE_GO_TO_TRAINING))
            {
                whichProduct = ObrotroOnlineProduct.GoToTraining;
            }
            else return InstallerJob.Status.NOT_AVAILABLE;

            return GoToMeetingInstallHelper.DoInstall(job, whichProduct, GetPromptMode(job));
        }

        /// <summary>
        /// On the initial subscribe the resource's own prompt mode, possibly null, is passed
        /// through; on any later install it is forced to Block.
        /// </summary>
        private static ObrotroOnlinePromptMode? GetPromptMode(InstallerJob job)
        {
            var prompt = job.Resource.ObrotroOnlinePromptMode;
            if (!job.IsInitialSubscribe)
            {
                prompt = ObrotroOnlinePromptMode.Block;
            }
            return prompt;
        }

        public bool Uninstall(IResource resource)
        {
            return Uninstall(resource.RID);
        }

        /// <summary>
        /// Returns false without changing anything when RID is not among the installed GoToMeeting
        /// entries; any exception along the way is logged and also gives false.
        /// </summary>
        public bool Uninstall(string RID)
        {
            try
            {
                var list = GoToMeetingInstallHelper.GetInstalledAppEntries();
                if (!IsGoToMeetingApp(list, RID)) return false;

                // The list was read before any removal and RID is known to be in it, so a count of
                // one means this entry is the only one left.
                if (IsLastGoToMeetingApp(list))
                {
                    // Use the GoToMeeting uninstaller to get rid of the executable on the last uninstall;
                    // other GoToMeeting protocol handlers will be removed by the code below.
                    UninstallGoToMeetingExecutable();
                }

                var appData = (from appInfo in list
                               where appInfo.ObrotroId == RID
                               select appInfo).FirstOrDefault();
                if (appData != null)
                {
                    RemoveDazzleInstalledFiles(appData);
                }

                // Because this step comes last, an exception while deleting files skips it and
                // leaves the registry entry in place.
                Dazzle.Install.NativeApplicationRegistrySettings.RemoveResourceEntry(RID);
                return true;
            }
            catch (Exception e)
            {
                Tracer.G2M.Error(e, "error during uninstall");
                return false;
            }
        }

        private static bool IsGoToMeetingApp(IEnumerable<Dazzle.Install.InstalledAppData> list, string RID)
        {
            return list.Any(i => (i.ObrotroId == RID));
        }

        /// <summary>
        /// For each installed file, deletes the file and the launcher subkey named after its file
        /// name without extension, e.g. Foo.exe drops LauncherKeyPath\Foo; passing false means a
        /// missing subkey is not an error.
        /// </summary>
        private static void RemoveDazzleInstalledFiles(Dazzle.Install.InstalledAppData installedAppData)
        {
            Dazzle.Install.Uninstaller.RemoveShortcuts(installedAppData.ShortcutTarget);
            foreach (var fname in installedAppData.InstalledFiles)
            {
                File.Delete(fname);
                // The launcher's record goes with it.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(
                    Dazzle.Install.Env.InstallUtils.LauncherKeyPath + "\\" + Path.GetFileNameWithoutExtension(fname), false);
            }
        }

        private static bool IsLastGoToMeetingApp(IEnumerable<Dazzle.Install.InstalledAppData> list)
        {
            return (list.Count() == 1);
        }

        /// <summary>
        /// Runs the registered GoToMeeting uninstaller with its arguments and blocks until it
        /// exits; nothing runs when none is registered, and any exception is logged and swallowed.
        /// </summary>
        internal static void UninstallGoToMeetingExecutable()
        {
            try
            {
                // do not crash -- during uninstall the uninstaller may no longer be around
                var uninstaller = GoToMeetingRegistrySettings.GetUninstallProgram();
                if (uninstaller != null)
                {
                    // We don't check the exit code of this.
                    // The uninstaller program doesn't allow us to detect errors.
                    using (var process = Process.Start(new ProcessStartInfo(uninstaller.Filename, // which executable to run
                                                       uninstaller.GetArgumentString())))
                        process.WaitForExit();
                }
            }
            catch (Exception e)
            {
                Tracer.Install.Error(e, "Gotomeeting uninstall threw exception (ignored)");
            }
        }

        /// <summary>
        /// False whenever stub creation is disabled in config; otherwise true as soon as any client
        /// type has one of the three prefixes, and false for an empty list.
        /// </summary>
        public bool CanInstall(IResource resource, IList<string> clientTypes)
        {
            if (Config.DisableStubCreation) return false;

            foreach (string clientType in clientTypes)
            {
                if (IsObrotroOnlineClientType(clientType)) return true;
            }
            return false;
        }

        /// <summary>
        /// Case-sensitive prefix test: "g2m" and "g2tx" match, "G2M" does not.
        /// </summary>
        internal static bool IsObrotroOnlineClientType(string clientType)
        {
            if (clientType.StartsWith(CLIENT_TYPE_GO_TO_MEETING)) return true;
            if (clientType.StartsWith(CLIENT_TYPE_GO_TO_WEBINAR)) return true;
            if (clientType.StartsWith(CLIENT_TYPE_GO_TO_TRAINING)) return true;
            return false;
        }

        #endregion
    }
}
