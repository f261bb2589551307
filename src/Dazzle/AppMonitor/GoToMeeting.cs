/*
 * Installs a conferencing client for a subscribed resource and wires it into the start menu,
 * desktop and Add/Remove Programs. DoInstall builds one GoToMeetingInstallHelper per job, asks the
 * user when the prompt mode calls for it, attaches a GoToMeetingProgress to the resource and
 * creates a launcher stub with shortcuts and a registry entry. If the client executable is not yet
 * installed the job ends Pending, and the download starts only once the resource's State turns
 * selected. DoDownload then runs on a thread-pool thread: it downloads the installer to a temp
 * file, waits on a monitor pulsed by progress changes, checks the file's signature, runs it
 * silently, deletes it and rechecks the registry. GoToMeetingProgress is the state shared by the
 * web client callbacks, the worker thread and the UI, and its Retry restarts the download through
 * the helper. GotoPackageDownloader reports launch status from the same registry check and
 * progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Xml;
using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.WpfUi.Windows.G2M;
using Dazzle.BaseClassLibrary.IO;
using Dazzle.DB;
using Dazzle.Install;
using Dazzle.Launcher;
using Dazzle.Model;
using Path = System.IO.Path;
using File = System.IO.File;

namespace Dazzle.AppMonitor
{
    /// <summary>
    /// One instance per DoInstall call; it holds the product, the effective prompt mode and whether
    /// this instance itself installed the client, which is what rollback acts on.
    /// </summary>
    class GoToMeetingInstallHelper
    {
        /// <summary>
        /// The installer's extension is also taken from this address to name the temp file in
        /// GetInstallDestinationFilename.
        /// </summary>
        private const string DOWNLOAD_URL = "https://www.gotomeeting.com/downloads/0/0/null/manualFull/GetTheLauncher/g2m_install.exe";
        /// <summary>
        /// Relative to the user's Programs folder; GetGoToMeetingCommandLineFromOriginalShortcut
        /// reads the arguments of this shortcut.
        /// </summary>
        private const string GO_TO_MEETING_SHORTCUT_UNDER_PROGRAMS = @"Obrotro\GoToMeeting.lnk";
        /// <summary>
        /// Only this fragment is searched for; UpdateComandLineBasedOnProductType swaps it for the
        /// webinar or training fragment below.
        /// </summary>
        private const string GO_TO_MEETING_COMMANDLINE_FRAGMENT = "/Product G2M";
        private const string GO_TO_WEBINAR_COMMANDLINE_FRAGMENT = "/Product G2W";
        private const string GO_TO_TRAINING_COMMANDLINE_FRAGMENT = "/Product G2T";
        /// <summary>
        /// Used when the shortcut is missing; it contains the G2M fragment, so the product swap
        /// works on it too.
        /// </summary>
        private const string DEFAULT_GO_TO_METING_COMMANDLINE = "\"/Action Host\" \"/Trigger Shortcut\" \"/Product G2M\"";

        private readonly ObrotroOnlinePromptMode promptMode;
        private const ObrotroOnlinePromptMode DefaultPromptMode = ObrotroOnlinePromptMode.NotSpecified;

        private readonly ObrotroOnlineProduct product;
        /// <summary>
        /// Set only after this helper's own silent install is confirmed in the registry, so
        /// RollbackGTMInstallIfRequired never uninstalls a client that was already there.
        /// </summary>
        private bool installedGoToMeeting = false;

        /// <summary>
        /// App type keys passed to NativeApplicationRegistrySettings, chosen by GetAppType and read
        /// back together by GetInstalledAppEntries.
        /// </summary>
        private const string GO_TO_MEETING_NATIVE_APP_REGISTRY_APP_TYPE = "g2m";
        private const string GO_TO_WEBINAR_NATIVE_APP_REGISTRY_APP_TYPE = "g2w";
        private const string GO_TO_TRAINING_NATIVE_APP_REGISTRY_APP_TYPE = "g2t";
         
        private GoToMeetingInstallHelper(ObrotroOnlineProduct product, ObrotroOnlinePromptMode promptMode)
        {
            this.product = product;
            this.promptMode = promptMode;
        }

        public static InstallerJob.Status DoInstall(InstallerJob job, ObrotroOnlineProduct product, ObrotroOnlinePromptMode? promptMode)
        {
            // Only the initial subscribe honours the caller's mode (null becomes NotSpecified);
            // every later job uses FromStartmenu, which PromptUserIfRequired treats as no prompt.
            ObrotroOnlinePromptMode realPromptMode = job.IsInitialSubscribe ? (promptMode ?? DefaultPromptMode) : ObrotroOnlinePromptMode.FromStartmenu;
            var helper = new GoToMeetingInstallHelper(product, realPromptMode);
            var result = helper.DoG2MInstall(job);
            // Only a pending install waits for its app to be selected; any other end lets it go.
            if (result != InstallerJob.Status.Pending && job.Resource != null)
                job.Resource.PropertyChanged -= helper.Resource_PropertyChanged;
            // Runs after the unsubscribe so the progress left on the resource matches the final
            // result.
            FixUpProgressToMatchJobStatus(job, result);
            return result;
        }

        /// <summary>
        /// Deal with the logic of - we started an install job, the job has an error or was successful, so what to do with the
        /// progress state?
        /// </summary>
        private static void FixUpProgressToMatchJobStatus(InstallerJob job, InstallerJob.Status status)
        {
            IResource resource = job.Resource;
            if (resource == null)
                return; // only catch this case, not anything else in FixUpProgressToMatchJobStatus.

            // A failure keeps the progress object so the error stays visible, and an error still
            // at NoError is raised to DownloadFailed; Pending keeps it for the later download;
            // Success and Cancel replace it with NullProgressInfo.
            if (status == InstallerJob.Status.Failure)
            {
                var gotoProgress = resource.Progress as GoToMeetingProgress;
                if (gotoProgress != null && gotoProgress.ErrorType == ProgressErrorType.NoError)
                    gotoProgress.ErrorType = ProgressErrorType.DownloadFailed;
            }
            else if (status != InstallerJob.Status.Pending)
            {
                resource.Progress = NullProgressInfo.Singleton;
            }
        }

        /// <summary>
        /// Order: prompt, attach progress, then stub, shortcuts and registry entry; the download
        /// itself is not done here but later, when the resource is selected.
        /// </summary>
        private InstallerJob.Status DoG2MInstall(InstallerJob job)
        {
            using (Tracer.G2M.Block("DoG2MInstall"))
            {
                try
                {
                    if (!PromptUserIfRequired())
                        return InstallerJob.Status.Cancel; // user said no - abort install.

                    var progress = CreateProgressMonitor(job, this);
                    var installStatus = CreateSubExeAddShortcutAndRegisterApplication(job, progress);

                    // Marks the resource as having attempted the install so the deferred download
                    // can be tracked by its subscription state.
                    if (installStatus == InstallerJob.Status.Pending && job.Resource != null)
                        ResourceSubscriptionStateUtils.SetFlag(job.Resource, SubscriptionState.G2M_AttemptedInstall);

                    // Cancel and Failure roll back, which uninstalls only if this helper's own
                    // download path already installed the client.
                    if (installStatus != InstallerJob.Status.Pending && installStatus != InstallerJob.Status.Success)
                        RollbackGTMInstallIfRequired();
                    return installStatus;
                }
                catch (Exception e)
                {
                    Tracer.G2M.Error(e, "Install failed");
                    // If G2M was installed by us, uninstall it as it will be half-installed now.
                    RollbackGTMInstallIfRequired(); 
                    return InstallerJob.Status.Failure;
                }
            }
        }

        private void RollbackGTMInstallIfRequired()
        {
            if (installedGoToMeeting)
                GoToMeetingInstaller.UninstallGoToMeetingExecutable();
        }

        /// <summary>
        /// FromStartmenu and NoPrompt go ahead without asking; otherwise the prompt runs through
        /// Controller.SafeWpfDispatcherInvoke and its answer is written into promptResult by the
        /// lambda, so if it never runs the initial false means cancel.
        /// </summary>
        private bool PromptUserIfRequired()
        {
            if (promptMode == ObrotroOnlinePromptMode.FromStartmenu || promptMode == ObrotroOnlinePromptMode.NoPrompt)
                return true;

            bool promptResult = false;
            using (Tracer.G2M.Block("Ask user how to proceed"))
            {
                Controller.SafeWpfDispatcherInvoke(() => promptResult = GoToMeetingPrompt.PromptUserAboutGoToMeeting(product, promptMode));
                Tracer.G2M.Trace("User promptResult {0}", promptResult);
            }
            return promptResult;
        }

        /// <summary>
        /// The helper is handed to the progress so Retry can restart the download; with no resource
        /// the progress is not attached and selection can never start a download.
        /// </summary>
        private GoToMeetingProgress CreateProgressMonitor(InstallerJob job, GoToMeetingInstallHelper helper)
        {
            var progress = new GoToMeetingProgress(job, helper);

            if (job.Resource != null)
            {
                job.Resource.Progress = progress;
                job.Resource.PropertyChanged += Resource_PropertyChanged;
            }
            return progress;
        }

        /// <summary>
        /// Reacts only to State changes where UpdateIsSelected is true; it unsubscribes before
        /// downloading so a later State change cannot start a second download.
        /// </summary>
        private void Resource_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var resource = sender as IResource;
            if (resource == null)
                return;
            if (e.PropertyName != "State")
                return;
            if (!resource.State.UpdateIsSelected())
                return;

            // it is selected, now we can initiate the download.
            resource.PropertyChanged -= Resource_PropertyChanged;

            DoDownload(resource);
        }

        /// <summary>
        /// TryMarkStartedDownload lets only the first caller per progress start the work until
        /// Retry resets it; the work goes to the thread pool because it blocks on the download and
        /// on the installer process.
        /// </summary>
        internal void DoDownload(IResource resource)
        {
            var progress = resource.Progress as GoToMeetingProgress;
            if (progress != null && !progress.TryMarkStartedDownload())
                return;

            ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        var status = DownloadAndInstallGoToMeetingClient(resource.Progress as GoToMeetingProgress);
                        // Success clears every flag in GtmMask on the resource and drops the
                        // progress object.
                        if (status == InstallerJob.Status.Success)
                        {
                            ResourceSubscriptionStateUtils.ClearFlag(resource, SubscriptionState.GtmMask);
                            resource.Progress = NullProgressInfo.Singleton;
                        }
                        else
                        {
                            // On Cancel the progress is marked cancelled; any other result becomes
                            // a Generic error, which the UI shows and Retry can clear.
                            RollbackGTMInstallIfRequired();
                            if (status == InstallerJob.Status.Cancel)
                                resource.Progress.Cancel();
                            else
                                ((GoToMeetingProgress)resource.Progress).ErrorType = ProgressErrorType.Generic;
                        }
                    }
                    catch (Exception e)
                    {
                        // The inner try swallows a failed cast or setter so the worker thread
                        // never ends with an unhandled exception, which in .NET would end the
                        // process.
                        Tracer.G2M.Error(e, "Exception during download and install of G2M");
                        try
                        {
                            ((GoToMeetingProgress)resource.Progress).ErrorType = ProgressErrorType.Generic;
                        }
                        catch (Exception)
                        {
                        }
                    }
                });
        }
        
        /// <summary>
        /// Returns Success, Cancel or Failure; only a confirmed install by this path sets
        /// installedGoToMeeting.
        /// </summary>
        private InstallerJob.Status DownloadAndInstallGoToMeetingClient(GoToMeetingProgress progress)
        {
            // Started is what lets InProgress become true.
            progress.Started = true;

            // anyone else already installed GoToMeeting?
            if (GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled())
            {
                // A client already present counts as success without setting installedGoToMeeting,
                // so it will never be rolled back.
                Tracer.G2M.Trace("Requesting install but already there, skip download/install phase");
                return InstallerJob.Status.Success;
            }

            // download it
            string installExe = GetInstallDestinationFilename();

            // Cancelled also turns true once the resource is no longer logically subscribed or
            // subscribing, so an unsubscribe before this point skips the download.
            if (!progress.Cancelled)
                AttemptDownloadOfGoToMeetingClient(progress, installExe);

            // A failed or cancelled download leaves no installer behind either.
            if (progress.Cancelled || progress.ErrorType != ProgressErrorType.NoError)
                DeleteInstaller(installExe);

            if (progress.Cancelled)
                return InstallerJob.Status.Cancel;

            if (progress.ErrorType != ProgressErrorType.NoError)
            {
                // Started is reset so the progress no longer counts as started; Retry calls
                // DoDownload again, which sets it back to true.
                progress.Started = false;
                return InstallerJob.Status.Failure;
            }

            // execute it.
            RunInstallerInSilentMode(installExe);

            // get rid of it.
            DeleteInstaller(installExe);

            // The installer's exit code is not read, so the registry is the only test of whether
            // the install worked.
            if (!GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled())
            {
                Tracer.G2M.Error("GTM exe failed to install (reg key unset).");

                return InstallerJob.Status.Failure;
            }

            installedGoToMeeting = true; // tell DoG2MInstall it should undo this install if any step afterwards fails.
            // The setter ignores the value and only raises InProgress; the getter reads the
            // registry.
            progress.Installed = true;
            return InstallerJob.Status.Success;
        }

        /// <summary>
        /// A fresh GUID names each file so two downloads never share a path; the text after the
        /// last '.' in the address, such as ".exe", becomes the extension, and an address with no
        /// dot gives none.
        /// </summary>
        private static string GetInstallDestinationFilename()
        {
            var extension = DOWNLOAD_URL.LastIndexOf('.');
            var extensionWithPeriod = (extension == -1) ? "" : DOWNLOAD_URL.Substring(extension);
            var destName = Guid.NewGuid() + extensionWithPeriod;
            var installExe = Path.Combine(Path.GetTempPath(), destName);
            return installExe;
        }

        /// <summary>
        /// The handler is subscribed before the download starts so a fast completion cannot pulse
        /// before anyone listens; on return Downloaded, Cancelled or ErrorType is set.
        /// </summary>
        private void AttemptDownloadOfGoToMeetingClient(GoToMeetingProgress progress, string destinationFilename)
        {
            using (Tracer.G2M.Block("Do download of exe from {0}", DOWNLOAD_URL))
            {
                progress.PropertyChanged += wakeThreadOnChanges;
                StartAsyncDownload(DOWNLOAD_URL, destinationFilename, progress);
                WaitUntilDownloadFinishedOrCancelledOrError(progress);
                Tracer.G2M.Trace("Finished waiting");
                progress.PropertyChanged -= wakeThreadOnChanges;
            }
        }

        /// <summary>
        /// Pulses on every progress change, percentage ones included; the wait loop rechecks its
        /// condition each time it wakes.
        /// </summary>
        private void wakeThreadOnChanges(object sender, PropertyChangedEventArgs e)
        {
            lock (this)
            {
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// The completion callback turns the outcome into progress flags; their setters raise
        /// PropertyChanged, which wakes the thread blocked in
        /// WaitUntilDownloadFinishedOrCancelledOrError.
        /// </summary>
        private static void StartAsyncDownload(string url, string destinationFilename, GoToMeetingProgress progress)
        {
            var webClient = new WebClient();
            webClient.DownloadProgressChanged += (sender, e) => progress.SetDownloadPercentage(e.ProgressPercentage);

            webClient.DownloadFileCompleted += (sender, e) =>
            {
                try
                {
                    // A cancel, including the resource leaving its subscribed state, wins over a
                    // completed file, so a file that finished after cancelling is never validated
                    // or run.
                    if (e.Cancelled || progress.Cancelled)
                    {
                        Tracer.G2M.Error("Downloaded cancelled");
                        progress.Cancelled = true;
                    }
                    else if (e.Error != null)
                    {
                        Tracer.G2M.Error(e.Error, "Download error");
                        progress.ErrorType = ProgressErrorType.DownloadFailed;
                    }
                    else
                    {
                        Tracer.G2M.Trace("Download complete - validate file");
                        // The file must pass both the signature check and IsObrotroOnline.
                        // Otherwise it is never run and counts as a failed download.
                        if (CheckFileSignature(destinationFilename))
                        {
                            progress.Downloaded = true;
                        }
                        else
                        {
                            Tracer.G2M.Error("Downloaded file is not valid - treat as error");
                            progress.ErrorType = ProgressErrorType.DownloadFailed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Turning any exception into DownloadFailed changes ErrorType, whose event
                    // wakes the waiting thread, so it does not wait forever.
                    Tracer.G2M.Error(ex, "Exception in download handler");
                    if (progress != null)
                    {
                        progress.ErrorType = ProgressErrorType.DownloadFailed;
                    }
                }
                // The client is disposed inside its own completion callback on every path through
                // the handler.
                webClient.Dispose();
            };
            webClient.DownloadFileAsync(new Uri(url), destinationFilename);
        }

        /// <summary>
        /// Both checks run; the file passes only if the signature is valid and IsObrotroOnline is
        /// also true.
        /// </summary>
        static bool CheckFileSignature(string installExe)
        {
            FileSignatureVerifier signer = FileSignatureVerifier.GetFileSignatureVerifier(installExe);
            var valid = signer.IsValidSignature();
            var isObrotroOnline = signer.IsObrotroOnline();
            return valid && isObrotroOnline;
        }

        private void WaitUntilDownloadFinishedOrCancelledOrError(GoToMeetingProgress progress)
        {
            // wait for completion (or cancel or error). The test is made under the lock, so a
            // change that pulses between the test and the wait is not missed.
            lock (this)
            {
                // Leaves on the first of three outcomes: cancelled, downloaded or any error.
                while (!progress.Cancelled && !progress.Downloaded && progress.ErrorType == ProgressErrorType.NoError)
                {
                    Monitor.Wait(this);
                }
            }
        }

        private static void RunInstallerInSilentMode(string destinationFilename)
        {
            // execute it.
            using (Tracer.G2M.Block("Install gotomeeting"))
            {
                // Runs the downloaded file with "/silent" in a hidden window and blocks until it
                // exits.
                var startInfo = new ProcessStartInfo(destinationFilename, "/silent");
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Tracer.G2M.Trace("Start install process");
                Process installProcess = Process.Start(startInfo);
                Tracer.G2M.Trace("Wait for process to exit id={0}", installProcess.Id);
                installProcess.WaitForExit();
                installProcess.Dispose();
                Tracer.G2M.Trace("Install process has exited");
            }
        }

        /// <summary>
        /// A delete failure is only traced and never changes the install result.
        /// </summary>
        private static void DeleteInstaller(string installExe)
        {
            // don't leave the install lying aroud to be executed later by someone else
            try
            {
                File.Delete(installExe);
            }
            catch (Exception e)
            {
                Tracer.G2M.Error(e, "Error deleting GTM installer");
            }
        }

        /// <summary>
        /// Returns Cancel if cancelled before the stub is made, Failure if the stub or registry
        /// step fails, Success if the client executable is already installed, and otherwise
        /// Pending, which keeps DoInstall's State subscription alive for the later download.
        /// </summary>
        private InstallerJob.Status CreateSubExeAddShortcutAndRegisterApplication(InstallerJob job, GoToMeetingProgress progress)
        {
            // pick out the other bit of info we need to save - the command line args needed to invoke it, unrelated
            // to the icons and so forth.
            string commandLine = GetCommandLine(progress);

            if (progress.Cancelled)
                return InstallerJob.Status.Cancel;

            // now we got that, create a launcher EXE with said icons etc.
            string stubExe = WriteOutIconAndCreateStubExe(job);

            // A null stub path is treated as a failed install.
            if (stubExe == null)
            {
                Tracer.G2M.Trace("Failed to find/read shortcut created by G2M installer.");
                // couldn't read shortcut, GTM must have failed to install
                return InstallerJob.Status.Failure;
            }

            // add the shortcut entry to whatever menus will need it
            AddShortcutToStubExe(commandLine, job, stubExe);

            // add the registry key for AppsAndFeatures/RemovePrograms/Arp
            try
            {
                // Records the quoted stub path plus arguments as the command line. ShowOnDesktop and
                // thumbprint become empty strings when there is no resource.
                job.AddRemoveProgramsRegistryKey =
                    AddNewApplication(job.CtxId, product, stubExe, job.StartMenuEntry.Icon.Filename, job.ProgramName, job.DisplayOrder,
                        Utils.ToArgList(new[] { stubExe }) + " " + commandLine, (job.Resource != null) ? job.Resource.ShowOnDesktop.ToString() : "",
                        (job.Resource != null) ? job.Resource.GetThumbprint() : "");
            }
            catch (Exception e)
            {
                Tracer.G2M.Error(e, "Install failed");
                return InstallerJob.Status.Failure;
            }

            // The registry entry and shortcuts are in place either way; only the client's presence
            // decides between Success and Pending.
            if (GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled())
                return InstallerJob.Status.Success;

            return InstallerJob.Status.Pending;
        }

        /// <summary>
        /// Maps the product to its app type and returns whatever NativeApplicationRegistrySettings
        /// returns, which DoG2MInstall stores as the job's AddRemoveProgramsRegistryKey.
        /// </summary>
        public static string AddNewApplication(
            string resourceId,
            ObrotroOnlineProduct product,
            string target,
            string customIconFile,
            string displayName,
            string displayOrder,
            string cmdline,
            string showOnDesktop,
            string thumbprint)
        {
            return NativeApplicationRegistrySettings.AddNewApplication(resourceId, GetAppType(product), target, customIconFile, displayName, displayOrder, cmdline, showOnDesktop, thumbprint);
        }

        /// <summary>
        /// GoToWebinar and GoToTraining get their own keys; every other value, GoToMeeting
        /// included, falls back to "g2m".
        /// </summary>
        private static string GetAppType(ObrotroOnlineProduct product)
        {
            switch (product)
            {
                case ObrotroOnlineProduct.GoToWebinar: return GO_TO_WEBINAR_NATIVE_APP_REGISTRY_APP_TYPE;
                case ObrotroOnlineProduct.GoToTraining: return GO_TO_TRAINING_NATIVE_APP_REGISTRY_APP_TYPE;
            }
            return GO_TO_MEETING_NATIVE_APP_REGISTRY_APP_TYPE;
        }

        /// <summary>
        /// Entries are combined in a fixed order: meeting, then webinar, then training.
        /// </summary>
        public static IEnumerable<InstalledAppData> GetInstalledAppEntries()
        {
            var meetingData = NativeApplicationRegistrySettings.GetInstalledAppEntries(GO_TO_MEETING_NATIVE_APP_REGISTRY_APP_TYPE);
            var webinarData = NativeApplicationRegistrySettings.GetInstalledAppEntries(GO_TO_WEBINAR_NATIVE_APP_REGISTRY_APP_TYPE);
            var trainingData = NativeApplicationRegistrySettings.GetInstalledAppEntries(GO_TO_TRAINING_NATIVE_APP_REGISTRY_APP_TYPE);
            var combined = new List<InstalledAppData>();
            combined.AddRange(meetingData);
            combined.AddRange(webinarData);
            combined.AddRange(trainingData);
            return combined;
        }

        /// <summary>
        /// Example: with no shortcut and product GoToWebinar, the default ending in "/Product G2M"
        /// comes back ending in "/Product G2W".
        /// </summary>
        private string GetCommandLine(GoToMeetingProgress progress)
        {
            string commandLine = GetGoToMeetingCommandLineFromOriginalShortcut(progress);

            if (commandLine == null)
                commandLine = DEFAULT_GO_TO_METING_COMMANDLINE;

            return UpdateComandLineBasedOnProductType(commandLine);
        }

        /// <summary>
        /// Replace touches only the exact G2M fragment; arguments without it are returned unchanged
        /// whatever the product.
        /// </summary>
        private string UpdateComandLineBasedOnProductType(string commandLine)
        {
            if (product == ObrotroOnlineProduct.GoToWebinar)
            {
                commandLine = commandLine.Replace(GO_TO_MEETING_COMMANDLINE_FRAGMENT, GO_TO_WEBINAR_COMMANDLINE_FRAGMENT);
            }
            else if (product == ObrotroOnlineProduct.GoToTraining)
            {
                commandLine = commandLine.Replace(GO_TO_MEETING_COMMANDLINE_FRAGMENT, GO_TO_TRAINING_COMMANDLINE_FRAGMENT);
            }
            return commandLine;
        }

        /// <summary>
        /// Returns the arguments of the shortcut the client's own installer left in the user's
        /// Programs folder, or null when that file is absent.
        /// </summary>
        private static string GetGoToMeetingCommandLineFromOriginalShortcut(GoToMeetingProgress progress)
        {
            string origShortcut = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs), GO_TO_MEETING_SHORTCUT_UNDER_PROGRAMS);

            if (File.Exists(origShortcut))
                return Env.Shortcuts.Open(origShortcut).Arguments;
            return null;
        }

        /// <summary>
        /// Polls up to five times at one-second intervals, at most about five seconds, stops early
        /// on cancel, and returns whether the shortcut appeared.
        /// </summary>
        private static bool SleepTillShortcutFound(GoToMeetingProgress progress, string origShortcut)
        {
            bool foundShortcut = false;

            for (int i = 0; i < 5; i++)
            {
                if (progress.Cancelled)
                    break;

                if (File.Exists(origShortcut))
                {
                    foundShortcut = true;
                    break;
                }

                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
            return foundShortcut;
        }

        /// <summary>
        /// Fills in start menu defaults, writes the icon when it has no file yet, then builds a
        /// launcher that runs Config.AppPickerProg with "-launch -g2m -cmdline" and returns the
        /// launcher's path.
        /// </summary>
        private static string WriteOutIconAndCreateStubExe(InstallerJob job)
        {
            CheckStartMenuEntry(job);

            // We write the GoToMeeting icon out as well so it looks nicer than the Dazzle icon in the start menu, etc.
            if (job.StartMenuEntry.Icon.Filename == null)
            {
                // gotomeeting icon is always here (generated it), the publishers icon may not be - check it exists first.
                EnsureDirectoryExists(Config.IconDirectory);
                job.StartMenuEntry.Icon.WriteToFile(Config.IconDirectory);
            }

            var subExeCmdArgs = new List<string>();
            subExeCmdArgs.Add("-launch");
            subExeCmdArgs.Add("-g2m");
            subExeCmdArgs.Add("-cmdline"); // everything after here should be included in entire command line.

            // Falls back to the launcher's publisher when the job names none.
            string publisher = job.Publisher ?? CommonResource.LauncherPublisher;
            const string subManager = @"Software\Obrotro\Dazzle";
            const string customSubManager = @"Launcher";

            var gotoMeetingStubExe = Env.InstallUtils.CreateLauncherExe(subManager, customSubManager, Config.AppPickerProg, subExeCmdArgs,
                                                    job.ProgramName, job.StartMenuEntry.Icon.Filename, publisher);
            return gotoMeetingStubExe.ExePath;
        }

        private static void EnsureDirectoryExists(string fullPathToShortcutFolder)
        {
            if (!Env.Directory.Exists(fullPathToShortcutFolder))
                Env.Directory.CreateDirectory(fullPathToShortcutFolder);
        }

        /// <summary>
        /// ProgramIcon is filled before StartMenuEntry.Icon falls back to it, so afterwards neither
        /// is null.
        /// </summary>
        private static void CheckStartMenuEntry(InstallerJob job)
        {
            if (job.StartMenuEntry.Description == null)
                job.StartMenuEntry.Description = job.ProgramDescription;

            if (job.ProgramIcon == null)
                job.ProgramIcon = new IconFromFile("");

            if (job.StartMenuEntry.Icon == null)
                job.StartMenuEntry.Icon = job.ProgramIcon;
        }

        /// <summary>
        /// Each shortcut is made only when its name is set; both point at the stub with the same
        /// arguments, working folder and ProgramIcon, and CreateOrOpen updates a shortcut that
        /// already exists under that name.
        /// </summary>
        private static void AddShortcutToStubExe(string cmdline, InstallerJob job, string stubExec)
        {
            if (job.StartMenuEntry.StartMenuName != null)
            {
                string fullPathToShortcutFolder = Path.Combine(Config.ProgramsDirectory, job.StartMenuEntry.PathUnderProgramsMenu);
                EnsureDirectoryExists(fullPathToShortcutFolder);
                // Example: PathUnderProgramsMenu "A" and StartMenuName "B" give "A\B.lnk" under
                // Config.ProgramsDirectory.
                string shortcutFilepath = Path.Combine(fullPathToShortcutFolder, job.StartMenuEntry.StartMenuName) + ".lnk";
                IShortcut myShortcut = Env.Shortcuts.CreateOrOpen(shortcutFilepath);

                myShortcut.Description = job.StartMenuEntry.Description;
                myShortcut.WorkingDirectory = Path.GetDirectoryName(stubExec);
                myShortcut.TargetPath = stubExec;
                myShortcut.Arguments = cmdline;
                myShortcut.IconLocation = job.ProgramIcon.Filename;
                myShortcut.Save();
            }

            if (job.StartMenuEntry.DesktopName != null)
            {
                string fullPathToShortcutFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory),
                                                               job.StartMenuEntry.PathUnderDesktop);
                EnsureDirectoryExists(fullPathToShortcutFolder);
                string shortcutFilepath = Path.Combine(fullPathToShortcutFolder, job.StartMenuEntry.DesktopName) + ".lnk";
                IShortcut myShortcut = Env.Shortcuts.CreateOrOpen(shortcutFilepath);

                myShortcut.Description = job.StartMenuEntry.Description;
                myShortcut.WorkingDirectory = Path.GetDirectoryName(stubExec);
                myShortcut.TargetPath = stubExec;
                myShortcut.Arguments = cmdline;
                myShortcut.IconLocation = job.ProgramIcon.Filename;
                myShortcut.Save();
            }
        }
    }

    /// <summary>
    /// Holds the state shared by the web client callbacks, the download worker and the UI; every
    /// setter raises PropertyChanged, which drives both the bindings and the download thread's
    /// wake-ups.
    /// </summary>
    internal class GoToMeetingProgress : IProgressInfo, INotifyPropertyChanged, IDbDump
    {
        private ProgressErrorType error = ProgressErrorType.NoError;

        private readonly InstallerJob job;
        private GoToMeetingInstallHelper helper;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static, so one lock guards startedDownload for every instance.
        /// </summary>
        private static readonly Object FlagDownloadMutex = new Object();

        private int downloadPercentage = 0;
        private bool downloaded;
        private bool cancelled;
        private bool started = false;
        private bool startedDownload = false;

        /// <summary>
        /// Atomic test-and-set: the first call returns true, every later one false until Retry
        /// clears the flag.
        /// </summary>
        internal bool TryMarkStartedDownload()
        {
            lock (FlagDownloadMutex)
            {
                if (startedDownload)
                    return false;
                startedDownload = true;
                return true;
            }
        }

        /// <summary>
        /// Raises "InProgress" because InProgress is derived from Started.
        /// </summary>
        public bool Started
        {
            get { return started; }
            set
            {
                started = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("InProgress"));
            }
        }

        public GoToMeetingProgress(InstallerJob job, GoToMeetingInstallHelper helper)
        {
            this.job = job;
            this.helper = helper;
            Started = false;
        }

        /// <summary>
        /// Raises an event only when the value changes, so a repeated percentage stays silent.
        /// </summary>
        public void SetDownloadPercentage(int percentage)
        {
            if (downloadPercentage != percentage)
            {
                downloadPercentage = percentage;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Percentage"));
            }
        }

        /// <summary>
        /// True when cancelled explicitly or when the resource exists and is no longer logically
        /// subscribed or subscribing; the setter raises an event only when the stored flag changes.
        /// </summary>
        internal bool Cancelled
        {
            get
            {
                return cancelled || (job.Resource != null && !SubscriptionStateUtils.IsLogicallySubscribedOrSubscribing(job.Resource.State));
            }
            set
            {
                if (cancelled != value)
                {
                    cancelled = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("InProgress"));
                }
            }
        }

        /// <summary>
        /// Raises "Percentage" since a finished download changes what the progress display shows.
        /// </summary>
        internal bool Downloaded
        {
            get
            {
                return downloaded;
            }
            set
            {
                if (downloaded != value)
                {
                    downloaded = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Percentage"));
                }
            }
        }

        /// <summary>
        /// The getter asks the registry on every read; the setter ignores its value and only tells
        /// listeners to re-evaluate InProgress.
        /// </summary>
        internal bool Installed
        {
            get
            {
                return GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled();
            }
            set
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("InProgress"));
            }
        }

        public JobType Job
        {
            get { return JobType.NativeAppGotoMeetingInstaller; }
        }

        public double Percentage
        {
            get { return downloadPercentage; }
        }

        /// <summary>
        /// Example: started, not cancelled, downloaded but not yet in the registry, no error gives
        /// true (installing); once Installed turns true it gives false.
        /// </summary>
        public bool InProgress
        {
            get { return Started && !Cancelled && (!Downloaded || !Installed) && error == ProgressErrorType.NoError; }
        }

        /// <summary>
        /// Raises InProgress as well because an error makes InProgress false.
        /// </summary>
        public ProgressErrorType ErrorType
        {
            get
            {
                return error;
            }
            set
            {
                if (error != value)
                {
                    error = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ErrorType"));
                        PropertyChanged(this, new PropertyChangedEventArgs("InProgress"));
                    }
                }
            }
        }

        public void CancelAllErrors()
        {
            this.ErrorType = ProgressErrorType.NoError;
        }

        public void CancelAllErrorsStatusOnly()
        {
            this.ErrorType = ProgressErrorType.NoError;
        }

        /// <summary>
        /// downloaded and downloadPercentage are set through their fields, so the events are raised
        /// here by hand; startedDownload is cleared under the lock so DoDownload's guard lets the
        /// new attempt through.
        /// </summary>
        public void Retry()
        {
            Cancelled = false;
            ErrorType = ProgressErrorType.NoError;
            downloaded = false;
            downloadPercentage = 0;
            lock (FlagDownloadMutex)
                startedDownload = false;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("ErrorType"));
                PropertyChanged(this, new PropertyChangedEventArgs("InProgress"));
                PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
                PropertyChanged(this, new PropertyChangedEventArgs("Percentage"));
            }

            helper.DoDownload(job.Resource);
        }

        /// <summary>
        /// The worker sees this at its next Cancelled check or when the download callback fires.
        /// </summary>
        public void Cancel()
        {
            Cancelled = true;
        }

        /// <summary>
        /// Adds only an empty "G2MProgress" element; DbDumpSelf writes nothing.
        /// </summary>
        public void DbDumpChild(XmlElement parent, string options)
        {
            Utils.AppendChild(parent, "G2MProgress");
        }

        public void DbDumpSelf(XmlElement self, string options)
        {
        }
    }

    /// <summary>
    /// Created lazily on first access; only GetPackageStatusForLaunch does anything, as Refresh,
    /// DbDump and Register are empty.
    /// </summary>
    public class GotoPackageDownloader : IPackageDownloader
    {
        private static GotoPackageDownloader _instance;

        public static GotoPackageDownloader Instance
        {
            get { if (_instance == null) { _instance = new GotoPackageDownloader(); } return _instance; }
        }

        /// <summary>
        /// Checked in order: not a DeliveryServicesClient resource of an online client type gives
        /// Nothing, an installed client gives Available, a running progress gives Downloading,
        /// otherwise NotAvailable.
        /// </summary>
        public PackageStatus GetPackageStatusForLaunch(IResource resource)
        {
            bool relevant = false;
            var receiverResource = resource as Dazzle.DeliveryServicesClient.Resource;
            if (receiverResource != null)
            {
                relevant = GoToMeetingInstaller.IsObrotroOnlineClientType(
                    receiverResource.ClientTypes.ToExtensionClientTypes(receiverResource.SupportsOfflineUse));
            }

            if (!relevant)
                return PackageStatus.Nothing; // it's not relevant to us

            if (GoToMeetingRegistrySettings.IsGoToMeetingExecutableInstalled())
                return PackageStatus.Available;

            if (resource.Progress.InProgress)
                return PackageStatus.Downloading;

            return PackageStatus.NotAvailable;
        }

        void IPackageDownloader.Refresh(RefreshMode mode, bool foreground, IList<IProvider> providersToRefresh)
        {
        }

        public void DbDump(XmlElement parent, string options)
        {
        }

        void IPackageDownloader.Register(IGlobalState state)
        {
        }
    }
}
