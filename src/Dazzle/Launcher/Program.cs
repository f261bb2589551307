/*
 * Launches a published app or content item from a command line. Launch counts in-flight launches
 * and calls LaunchImpl, which uses ProcessCommandLine to parse the arguments into an ordered list
 * of LaunchInfo attempts. LaunchImpl then rejects revoked apps, may divert to the Windows "Open
 * with" dialog through FTASwitch, optionally brings up a VPN first, and runs the attempts in order
 * until one succeeds or is cancelled. The resource's IsLaunching flag is set at the start and
 * cleared on every exit path. All attempt results are collected so that one prioritized message
 * box can explain a failure unless the launch is silent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Dazzle.DB;
using Dazzle.Launcher;
using Dazzle.Model;
using Dazzle.ResourceProvider;
using Dazzle.Install.Env;
using Microsoft.Win32;
using PluginManager;
using Dazzle.CustomMessageBox;
using Dazzle.Install;
using Dazzle.LaunchUtils;
using Dazzle.DeliveryServicesClient;
using DeliveryServices = Dazzle.DeliveryServicesClient.DeliveryServices;


namespace Dazzle.Launcher
{
    /// <summary>
    /// Interface to handle a launch. This is the entry point from the outside world into the applications.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Number of Launch calls currently running on any thread. It is changed only through
        /// Interlocked and read through VolatileRead, so concurrent launches are counted correctly.
        /// </summary>
        private static int launchCount;    

        public static void CancelLaunch(uint launchBoxId)
        {
            LaunchProgressUI.Cancel(launchBoxId);
        }
        /// <summary>
        /// Name of the value under HKCU\Software\Classes\&lt;extension&gt; that stores, as a file
        /// time, when the "Open with" dialog was last started. It prevents the dialog from being
        /// reopened in a loop.
        /// </summary>
        const string STR_DazzleFTAChoiceTime = "DazzleFTAChoice";

        /// <summary>
        /// Returns true only when it has started the "Open with" dialog in place of the app, and
        /// the caller then stops the launch. That happens when a Dazzle ProgID is the per-user
        /// default for the extension, another handler exists, Explorer records no user choice, and
        /// no recent dialog stamp is found. Every other outcome, including any exception, returns
        /// false and lets the launch go on.
        /// </summary>
        internal static bool FTASwitch(string file)
        {
            using (Tracer.FTA.Block("FTASwitch for {0}", file))
            {
                try
                {
                    file = Utils.Tokenize(file)[0]; // Remove command line arguments
                    string extension = "";
                    // The extension is taken from the last dot and keeps the dot, so "report.docx"
                    // gives ".docx". A name with no dot cannot be switched.
                    int extensionIndex = file.LastIndexOf('.');
                    if (extensionIndex != -1)
                        extension = file.Substring(extensionIndex);
                    else
                        return false;
                    // Opened writable because the dialog stamp value is both deleted and written
                    // on this key. Without the per-user class key there is no association to
                    // switch.
                    using (RegistryKey extensionKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + extension, true))
                    {
                        if (extensionKey == null)
                        {
                            Tracer.FTA.Trace("Cannot find HKCU\\...\\{0} abort fta switch", extension);
                            return false;
                        }
                        string time = (string)extensionKey.GetValue(STR_DazzleFTAChoiceTime, null);
                        if (time != null)
                        {
                            Tracer.FTA.Trace("Found {0} = {1}", STR_DazzleFTAChoiceTime, time);
                            // The stamp is removed as soon as it is read, so it suppresses the
                            // dialog at most once. It is removed before parsing, so a malformed
                            // value is discarded; the parse exception is then caught below and
                            // returns false.
                            extensionKey.DeleteValue(STR_DazzleFTAChoiceTime, false);
                            DateTime dialogTime = DateTime.FromFileTime(long.Parse(time));
                            Tracer.FTA.Trace("FTA choice dialog shown at {0}", dialogTime);
                            // A reopen that arrives within Config.FTALoopPreventionTime of the
                            // stamp means this launch most likely came from the dialog just shown,
                            // so the app runs instead of showing the dialog again.
                            if (DateTime.Now - dialogTime < Config.FTALoopPreventionTime)
                            {
                                Tracer.FTA.Trace("Abort FTA choice (loop prevention)");
                                return false;
                            }
                        }
                        string defaultKey = (string)extensionKey.GetValue("", null);
                        // The per-user default value must name a ProgID starting with "Dazzle." in
                        // any letter case; otherwise Dazzle does not own the extension and there
                        // is nothing to switch away from.
                        bool isDefaultDazzle = defaultKey != null && defaultKey.StartsWith("Dazzle.", StringComparison.OrdinalIgnoreCase);
                        if (!isDefaultDazzle)
                        {
                            Tracer.FTA.Trace("Not default handler => don't show FTA switch");
                            return false;
                        }
                        string dazzlePROGId = defaultKey;
                        // Three checks run one after another, each only while Dazzle still appears
                        // to be the sole handler: other OpenWithProgIds entries, any OpenWithList
                        // subkey, and a default ProgID under HKCR whose key exists.
                        bool dazzleIsSoleHandler = true;
                        // True if there is a value (under OpenWithProgIds) that is NOT the handler
                        using (RegistryKey openWithProgIdsKey = Registry.ClassesRoot.OpenSubKey(extension + @"\OpenWithProgIds", false))
                        {
                            if (openWithProgIdsKey != null)
                            {
                                foreach (string subKey in openWithProgIdsKey.GetSubKeyNames())
                                {
                                    // Entries whose names start with "DazzleDefaultFTA"
                                    // (case-sensitive) or equal Dazzle's ProgID do not count as
                                    // other handlers. In the value loop, the unnamed default value
                                    // is ignored as well.
                                    if (!subKey.StartsWith("DazzleDefaultFTA") &&
                                        !subKey.Equals(dazzlePROGId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        Tracer.FTA.Trace("Not sole handler. Also found PROGID.Key {0}", subKey);
                                        dazzleIsSoleHandler = false;
                                        break;
                                    }
                                }
                                foreach (string value in openWithProgIdsKey.GetValueNames())
                                {
                                    if (!value.StartsWith("DazzleDefaultFTA") && !value.Equals(dazzlePROGId, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(value))
                                    {
                                        Tracer.FTA.Trace("Not sole handler. Also found PROGID.Value {0}", value);
                                        dazzleIsSoleHandler = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (dazzleIsSoleHandler)
                        {
                            // True if there is an entry in OpenWithList
                            using (RegistryKey openWithListKey = Registry.ClassesRoot.OpenSubKey(extension + @"\OpenWithList", false))
                            {
                                if (openWithListKey != null && openWithListKey.SubKeyCount > 0)
                                {
                                    Tracer.FTA.Trace("Not sole handler. Also found entry under OpenWithList");
                                    dazzleIsSoleHandler = false;
                                }
                            }
                        }
                        if (dazzleIsSoleHandler)
                        {
                            // True if there is an entry in the default value
                            using (RegistryKey extKey = Registry.ClassesRoot.OpenSubKey(extension, false))
                            {
                                if (extKey != null)
                                {
                                    // Unlike the two checks above, this one does not compare the
                                    // ProgID with dazzlePROGId; any default value that names an
                                    // existing key under HKCR clears the flag.
                                    string progId = extKey.GetValue(null) as string;
                                    if (progId != null)
                                    {
                                        using (RegistryKey progIdKey = Registry.ClassesRoot.OpenSubKey(progId, false))
                                        {
                                            if (progIdKey != null)
                                            {
                                                Tracer.FTA.Trace("Not sole handler. Also found default value");
                                                dazzleIsSoleHandler = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // With no other handler available the dialog would offer nothing else, so
                        // the app is launched.
                        if (dazzleIsSoleHandler)
                        {
                            return false; 
                        }

                        // True if there is a use choice
                        bool userHasMadeChoice = false;
                        using (RegistryKey explorerExtension = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension, false))
                        {
                            if (explorerExtension != null)
                            {
                                using (RegistryKey userChoice = explorerExtension.OpenSubKey("UserChoice"))
                                {
                                    if (userChoice != null)
                                    {
                                        userHasMadeChoice = true;
                                    }
                                }
                                // Either a UserChoice subkey or a ProgId value under Explorer's
                                // FileExts entry counts as a choice the user already made, and
                                // that choice is respected.
                                if (!userHasMadeChoice && explorerExtension.GetValue("ProgId", null) != null)
                                {
                                    userHasMadeChoice = true;
                                }
                            }
                        }
                        Tracer.FTA.Trace("User choice from Explorer\\FileExt = {0}", userHasMadeChoice);
                        if (userHasMadeChoice)
                        {
                            Tracer.FTA.Trace("User has made choice -> run app");
                            return false;
                        }

                        Tracer.FTA.Trace("User has not made choice -> show switcher");
                        Tracer.FTA.Trace("Set {0} key to {1}", STR_DazzleFTAChoiceTime, DateTime.Now);
                        // The stamp is written before the dialog starts, so that if the dialog
                        // reopens this launcher for the same extension, the loop-prevention check
                        // above lets the app run.
                        extensionKey.SetValue(STR_DazzleFTAChoiceTime, DateTime.Now.ToFileTime().ToString());
                    }
                    
                    // Passing "shell32.dll,OpenAs_RunDLL" plus the path to rundll32 opens the
                    // shell's "Open with" dialog for that file.
                    string arguments = "shell32.dll,OpenAs_RunDLL " + file;
                    Tracer.FTA.Trace("Reopen file using shell Arguments={0}", arguments);
                    if (Config.EnabledDefaultFTAs)
                    {
                        InstallUtils.RemoveDefaultFileTypeAssociation(extension); //We need to remove our handler else OpenAs dialog does not show.
                    }
                    var psi = new ProcessStartInfo("rundll32.exe")
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        Arguments = arguments
                    };
                    var p = Process.Start(psi);

                    // When default associations are managed, waits up to 5000 ms for rundll32 and
                    // then re-creates the default association from the FTAShortcut value in the
                    // Dazzle settings key. If that value is absent, the association removed above
                    // stays removed.
                    if (Config.EnabledDefaultFTAs)
                    {
                        if (p != null)
                        {
                            p.WaitForExit(5000);
                        }
                        using (RegistryKey dazzleKey = Registry.CurrentUser.CreateSubKey(@"Software\Obrotro\Dazzle"))
                        {
                            if (dazzleKey != null)
                            {
                                string defaultFTA = (string)dazzleKey.GetValue("FTAShortcut", null);
                                if (defaultFTA != null)
                                {
                                    InstallUtils.CreateDefaultFileTypeAssociation(extension, defaultFTA);
                                }
                            }
                        }
                    }
                    p?.Dispose();

                    // Returns true even if Process.Start returned null, because the launch was
                    // handed over to the dialog path in either case.
                    return true;
                }
                catch (Exception e)
                {
                    Tracer.FTA.Error(e, "Error on  FTA check");
                }
                return false;
            }
        }

        /// <summary>
        /// Looks up the resource and sets its IsLaunching flag. It returns null when state or the
        /// id is null or the resource is not found, so callers must allow for a null result.
        /// </summary>
        private static IResource MarkResourceAsLaunching(IGlobalState state, string obrotroId)
        {
            if (state != null && obrotroId != null)
            {
                var resource = state.GetResourceById(obrotroId);
                if (resource != null) resource.IsLaunching = true;
                return resource;
            }
            return null;
        }

        /// <summary>
        /// LaunchImpl calls this with allowUI false, only after a launch attempt has returned
        /// Success.
        /// </summary>
        public delegate ReconnectStatus ReconnectAction(bool allowUI);


        /// <summary>
        /// Public entry point. The counter is decremented in finally, so an exception from
        /// LaunchImpl cannot leave IsLaunching reporting true for good.
        /// </summary>
        public static void Launch(IGlobalState state, IList<string> args, string rawCommandLine, bool silent, IResource optResource, ReconnectAction icaReconnectAction)
        {
            try
            {
                Interlocked.Increment(ref launchCount);

                LaunchImpl(state, args, rawCommandLine, silent, optResource, icaReconnectAction);
            }
            finally
            {
                Interlocked.Decrement(ref launchCount);
            }
        }

        public static bool IsLaunching 
        {
            get
            {
                return Thread.VolatileRead(ref launchCount) > 0;
            }
        }

        /// <summary>
        /// Picks the charset parameter out of a Content-Type header and falls back to UTF-8 when
        /// there is none. For example, "text/plain; charset=\"utf-8\"" splits into "
        /// charset=\"utf-8\"", then into ["charset", "\"utf-8\""], and gives UTF-8. Segments with
        /// more than one '=' are skipped. An unknown charset name makes Encoding.GetEncoding throw.
        /// </summary>
        private static Encoding GetEncodingFromContentType(string _strToParse)
        {
            Encoding ret = Encoding.UTF8;

            String[] tokens = _strToParse.Split(';');
            foreach (string s in tokens)
            {
                String[] kvp = s.Split('=');
                if ((kvp.Length == 2) && (kvp[0].Trim().ToLower() == "charset"))
                {
                    // The charset may be quoted, as in charset="utf-8".
                    ret = Encoding.GetEncoding(kvp[1].Trim().Trim('"'));
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs one launch from start to finish. Each early return clears or leaves the resource
        /// flag appropriately. Success stops the attempt loop, and the collected results decide
        /// both the ProblemReporter outcome and which message is shown.
        /// </summary>
        private static void LaunchImpl(IGlobalState state, IList<string> args, string rawCommandLine, bool silent, IResource optResource, ReconnectAction icaReconnectAction)
        {
            Tracer.Launch.Trace(TraceKind.VPN, "Launch raw={0}, state={1} silent={2} res={3}", rawCommandLine, state, silent, optResource);
            // Make sure we have everything we need to launch before we get going
            // We will do nothing here if everything is installed and has not been checked before
            // This is a costly operation and will launch the setup dialog if not everything
            // is installed.
            Config.CheckForInstalledComponentsWhenNeeded();

            string appCommandLine;
            IList<LaunchInfo> launchOrder;
            IProvider store;
            string obrotroId;
            string vpnLaunchHint;

            // ProcessCommandLine has already shown a usage error unless silent, so this path only
            // clears the flag and returns. It makes no ProblemReporter call.
            if (!ProcessCommandLine(state, args, rawCommandLine, silent,
                out appCommandLine, out launchOrder, out store, out obrotroId, out vpnLaunchHint))
            {
				if (optResource != null) optResource.IsLaunching = false;
                return;
            }

            // A resource passed in by the caller overrides any store selected with -s.
            if (optResource != null)
                store = optResource.Provider;

            // CheckAndWarnForRevokedApp clears the flag and shows its message box itself, even
            // when silent is true.
            if (CheckAndWarnForRevokedApp(state, optResource, obrotroId))
            {
                return;
            }

            if (appCommandLine != null)
                Tracer.Launch.Trace("CommandLine Aguments:{0}", appCommandLine);

            // FTASwitch returning true means the "Open with" dialog replaced the launch, so the
            // launch ends here with no error reported.
            if (Config.EnableFTACheckOnFirstUse && !string.IsNullOrEmpty(appCommandLine) && FTASwitch(appCommandLine))
            {
                if (optResource != null) optResource.IsLaunching = false;
                return;
            }

            // optResource can still be null after this, for example when no -ObrotroID was given;
            // every later use checks for null.
            if (optResource == null)
                optResource = MarkResourceAsLaunching(state, obrotroId);

            // The initial Error is the value recorded when the VPN connectivity check throws,
            // because that path does not set result.
            LaunchResult result = LaunchResult.Error;//record result code for launch with message box

            bool vpnLaunchAttemptFailed = false;

            //-vpn argument has been passed check the current network state before attempting any launch types.
            if (!string.IsNullOrEmpty(vpnLaunchHint))
            {
                Tracer.Launch.Trace(TraceKind.VPN, "VPN Launch hint: URL=\"" + vpnLaunchHint + "\"");
                // At most 20 polls, with a 2000 ms sleep after each one that is still deciding, so
                // the wait is capped at about 40 seconds. An exception ends polling at once with
                // the location last read.
                int retryCount = 20;
                NetworkLocation networkLocation = NetworkLocation.NetworkLocationDeciding;
                while (--retryCount >= 0)
                {
                    try
                    {
                        uint loc = 0;
                        // When the call returns false, the location is left unchanged, so a store
                        // that never reports keeps the loop polling until retries run out.
                        if (AppMonitor.Helper.AppReceiverDLL.GetNetworkLocationForStore(vpnLaunchHint, ref loc))
                        {
                            networkLocation = (NetworkLocation)loc;
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.Launch.Trace(TraceKind.VPN, "VPN Launch hint: GetNetworkLocationForStore exception");
                        Tracer.Launch.Error(e, "VPN Launch hint: GetNetworkLocationForStore exception");
                        break;
                    }
                    if (networkLocation == NetworkLocation.NetworkLocationDeciding)
                    {
                        Tracer.Launch.Trace(TraceKind.VPN, "Network location deciding. retry ({0} togo)",retryCount);
                        Thread.Sleep(2000);
                    }
                    else
                    {
                        Tracer.Launch.Trace(TraceKind.VPN, "VPN Launch hint: Current Network detected as {0}", networkLocation);
                        break;
                    }
                }
                // Only Outside and Hotspot try to start the VPN. Still deciding after every retry,
                // LAN, None and an existing VPN all go straight on to the launch attempts.
                switch(networkLocation)
                {
		            case NetworkLocation.NetworkLocationDeciding:
		            case NetworkLocation.NetworkLocationLAN:
		            case NetworkLocation.NetworkLocationNone:
		            case NetworkLocation.NetworkLocationVPN:
			            Tracer.Launch.Trace(TraceKind.VPN, "VPN Launch hint: Skipping VPN Launch attempt");
			            break;

		            case NetworkLocation.NetworkLocationOutside:
		            case NetworkLocation.NetworkLocationHotspot:
			            Tracer.Launch.Trace(TraceKind.VPN, "VPN Launch hint: Attempting to start VPN");
			            //attempt to start VPN
			            try
			            {
				            //VPN check on each launch. If the VPN session timeouts before needed, it will be un-successful connectivity check.
				            VPNStatus connectivityStatus = (VPNStatus)AppMonitor.Helper.AppReceiverDLL.ConnectivityCheck(true);
				            switch(connectivityStatus)
				            {
				            case VPNStatus.AR_STATUS_SUCCESS:
				            case VPNStatus.AR_STATUS_VPN_STARTED:
				            case VPNStatus.AR_STATUS_VPN_CONNECTED:
				            case VPNStatus.AR_STATUS_VPN_LAUNCHED:
				            case VPNStatus.AR_STATUS_VPN_ALREADY_CONNECTED:
					            Tracer.Launch.Trace(TraceKind.VPN, "VPN Launch hint: VPN Launch attempt successful");
					            break;
				            // Missing credentials are treated as a user cancel: Cancelled later
				            // suppresses the failure message box, while the other failures below
				            // record Error.
				            case VPNStatus.AR_STATUS_VPN_NO_CREDENTIALS:
					            Tracer.Launch.Trace(TraceKind.VPN|TraceKind.Error, "VPN Launch hint: ConnectivityCheck() returned user aborted.");
                                vpnLaunchAttemptFailed = true;
                                result = LaunchResult.Cancelled;
					            break;
				            case VPNStatus.AR_STATUS_VPN_DISCONNECTED:
				            case VPNStatus.AR_STATUS_VPN_ERROR:
				            case VPNStatus.AR_STATUS_VPN_NOT_CONFIGURED:
				            default:
					            
                                Tracer.Launch.Trace(TraceKind.VPN | TraceKind.Error, "VPN Launch hint: ConnectivityCheck() returned failure.");
					            vpnLaunchAttemptFailed = true;
					            result = LaunchResult.Error;
					            break;
				            }
			            }
			            catch(Exception e)
			            {
				            // The launch attempts are still skipped; result keeps its earlier
				            // Error value.
				            vpnLaunchAttemptFailed = true;
				            Tracer.Launch.Trace(TraceKind.VPN, "VPN launch hint: AppReceiverDLL.ConnectivityCheck() exception");
				            Tracer.Launch.Error(e, "VPN Launch hint: AppReceiverDLL.ConnectivityCheck() exception");
			            }
			            break;

                    default:
                        // An unexpected location only asserts in debug builds; in release builds
                        // the launch continues without a VPN attempt.
                        Debug.Assert(false);
                        break;
                }
            }
            

            // Try all launch types in order
            List<LaunchResult> allResults = new List<LaunchResult>(launchOrder.Count);
            //if pre-step VPN conditions failed then don't try to launch app by its launch type; instead, quit and report error
			if (vpnLaunchAttemptFailed)
			{
				//[#488441] VPN launch hint is good but shouldn't launch any app access again if it's failed.
				allResults.Insert(0, result);
				// After a failed VPN step, the only recorded result is the VPN outcome, and no
				// launch type is tried.
				if(optResource != null)
					optResource.IsLaunching = false;
			}
			else
			{
				// Attempts run in command-line order and stop at the first Success or Cancelled.
				// Any other result is recorded and the next type is tried, so with "-onlinerade A
				// -ica B" a CouldNotFindStore from the first attempt still lets the ICA attempt
				// run.
				for (int i = 0; i < launchOrder.Count; i++)
				{
					LaunchInfo attempt = launchOrder[i];
					Tracer.Launch.Trace(TraceKind.VPN, "Try launch type {0} of {1} = {2}", i, launchOrder.Count, attempt.GetType().Name);

					//Try to launch the resource 
					ProblemReporter.SuppressCallComplete(); // Suppress error reporting during launch attempt. We want to know if there's been any other successful launch attempt after this one.
					// An exception from one launch type becomes Error for that attempt, so the
					// remaining types still get their turn.
					try
					{
						result = attempt.DoLaunch(store, state, obrotroId, appCommandLine, icaReconnectAction);
					}
					catch (Exception e)
					{
						Tracer.Launch.Trace(TraceKind.VPN | TraceKind.Error, "Launch (sub)attempt failed {0}", e.Message);
						Tracer.Launch.Error(e, "Exception detail");
						result = LaunchResult.Error;
					}
					ProblemReporter.EnableCallComplete();

					// The list always holds exactly i items at this point, so Insert(i, ...)
					// appends.
					allResults.Insert(i, result);
					if (result == LaunchResult.Success || result == LaunchResult.Cancelled) break;

				}

				//Once launch is complete, invoke the reconnect, regardless of launch type if ica (2nd or 3rd step here) was successful
				if (icaReconnectAction != null && result == LaunchResult.Success) icaReconnectAction(false);

				//if launched from resource, reset the launching flag to default. Delay this to give ux some feedback since a call to register/record app launch will be async
				if (optResource != null)
				{
					// Success anywhere in the list delays clearing the flag by 3 seconds on the
					// dispatcher; otherwise the flag is cleared at once.
					if (allResults.Contains(LaunchResult.Success)) ResourceUtils.ClearLaunchAfterDelay(optResource, state.Dispatcher.DispatcherObject, TimeSpan.FromSeconds(3));
					else optResource.IsLaunching = false;
				}
			}

            // A Cancelled launch also counts as an error for ProblemReporter, because only Success
            // avoids NoteError. CallComplete runs on every path that reaches here.
            if (!allResults.Contains(LaunchResult.Success))
            {
                ProblemReporter.NoteError();
            }
            ProblemReporter.CallComplete();

            if (!silent)
            {
                // The first matching case wins, checked in this order: NoCredentials,
                // CouldNotContactStore (only when the store is known), CouldNotFindStore,
                // MissingSoftware, NotDownloaded (only when it is the sole result),
                // CertificateError, then a generic failure. For example, [CouldNotFindStore,
                // MissingSoftware] shows the store-not-found message.
                if (!allResults.Contains(LaunchResult.Success) && !allResults.Contains(LaunchResult.Cancelled))
                {                        
                    // Generic message
                    if (allResults.Contains(LaunchResult.NoCredentials))
                    {
                        MessageBoxProvider.ShowTopMost(CommonResource.NoCredentialsSupplied, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (allResults.Contains(LaunchResult.CouldNotContactStore) && store != null)
                    {
                        MessageBoxProvider.ShowTopMost(CommonResource.CouldNotStartApp, String.Format(CommonResource.FarmUnReachable, store.FriendlyName), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (allResults.Contains(LaunchResult.CouldNotFindStore))
                    {
                        MessageBoxProvider.ShowTopMost(CommonResource.StoreNotFound, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (allResults.Contains(LaunchResult.MissingSoftware))
                    {
                        Extensions.WarnNoClient(false, optResource != null ? optResource.ExtensionClientTypes : null);
                    }
                    else if (allResults.Contains(LaunchResult.NotDownloaded) && allResults.Count == 1)
                    {
                        MessageBoxProvider.ShowTopMost(CommonResource.NotDownloaded, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else if (allResults.Contains(LaunchResult.CertificateError))
                    {
                        MessageBoxProvider.ShowTopMost(CommonResource.LaunchFailedCertificate, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        MessageBoxProvider.ShowTopMost(CommonResource.LaunchFailed, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }               
                }
            }
        }


        /// <summary>
        /// Returns true when the app is revoked, after clearing IsLaunching and warning the user.
        /// Without a passed resource, it looks the resource up by id, which needs both state and
        /// the id.
        /// </summary>
        private static bool CheckAndWarnForRevokedApp(IGlobalState state, IResource optResource, string obrotroId)
        {
            if (optResource == null && state != null && obrotroId != null)
                optResource = state.GetResourceById(obrotroId);

            if (optResource != null && optResource.ServerState == ServerSubscriptionState.Revoked)
            {
                optResource.IsLaunching = false;
                MessageBoxProvider.ShowTopMost(CommonResource.Launch_AppIsRevoked, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Process actual command line arguments passed from explorer.exe
        /// </summary>
        internal static bool ProcessCommandLine(IGlobalState state, IList<string> args, string fullCommandLine, bool silent, out string appCommandLine, out IList<LaunchInfo> launchOrder, out IProvider store, out string obrotroId, out string vpnLaunchHint)
        {
            // All out parameters are set before parsing starts, so every return leaves them
            // defined; launchOrder is never null.
            string storeParameter = null;
            launchOrder = new List<LaunchInfo>();
            appCommandLine = null;
            store = null;
            obrotroId = null;
            vpnLaunchHint = null;

            ContentLaunchInfo contentLaunch = null;

            //Iterate through the arguments and build the launch order
            for (int i = 0; i < args.Count; i++)
            {
                // Each value flag takes the next argument, so it must be followed by its value; a
                // flag in the last position makes the args[i] read throw
                // ArgumentOutOfRangeException.
                if (args[i] == "-s")
                {
                    i++;
                    storeParameter = args[i];
                }
                else if (args[i] == "-g2m")
                {
                    launchOrder.Add(new GotoMeetingLaunchInfo());
                }
                else if (args[i] == "-ica")
                {
                    i++;
                    launchOrder.Add(new IcaLaunchInfo() { Id = args[i] });
                }
                else if (args[i] == "-content")
                {
                    i++;
                    // The content attempt is remembered so that a -ssoUrl coming straight after it
                    // can be attached to it.
                    contentLaunch = new ContentLaunchInfo() { Url = args[i] };
                    launchOrder.Add(contentLaunch);
                }
                else if (args[i] == "-ssoUrl")
                {
                    // The value is consumed even when there is no preceding -content to attach it
                    // to, and in that case it is ignored.
                    i++;

                    if (contentLaunch != null)
                    {
                        contentLaunch.SSOUrl = args[i];
                        contentLaunch = null;            // Make sure that -ssoUrl is only allowed directly after -content
                    }
                }
                else if (args[i] == "-offlinerade")
                {
                    i++;
                    launchOrder.Add(new RadeOfflineLaunchInfo() { Id = args[i] });
                }
                else if (args[i] == "-onlinerade")
                {
                    i++;
                    launchOrder.Add(new RadeOnlineLaunchInfo() { Id = args[i] });
                }
                else if (args[i] == "-file")
                {
                    i++;
                    // A later -file or -cmdline replaces this value; the last one processed wins.
                    appCommandLine = args[i];
                }
                else if (args[i] == "-ObrotroID")
                {
                    i++;
                    obrotroId = args[i];
                }
                else if (args[i] == "-cmdline")
                {
                    appCommandLine = fullCommandLine; //Use full command line. This is to handle cases where the "-cmdline" may not be the first argument, example the ICA client. Bug #324961 resolves this.
                    // The quoted marker is searched first and the bare marker second. One space at
                    // the returned position is skipped; a position at the end of the string means
                    // there is no app command line (null), and otherwise the rest is kept
                    // verbatim, quotes included.
                    int pos = Utils.IndexOfEnd(appCommandLine, "\"-cmdline\"");
                    if (pos == -1) pos = Utils.IndexOfEnd(appCommandLine, "-cmdline");
                    if (pos < appCommandLine.Length && appCommandLine[pos] == ' ') pos ++;
                    appCommandLine = pos == appCommandLine.Length ? null : appCommandLine.Substring(pos);
                    break; //Stop processing arguments; all arguments after this are command line parameters for actual icaclient or native client.
                }
                else if (args[i] == "-vpn")
                {
                    ++i;
                    vpnLaunchHint = args[i];
                }
                else
                {
                    // Any unrecognized argument rejects the whole command line, and the launch
                    // stops.
                    if (!silent)
                        ShowUsageErrorMessage(args[i]);

                    return false;
                }
            }

            // Determine the store if missing
            if (storeParameter != null)
            {
                // state must be non-null whenever -s is given. An unknown id leaves store null,
                // which attempts that need a store report as CouldNotFindStore.
                store = state.GetProviderById(storeParameter);
            }

            // A command line that sets no launch type cannot launch anything, so it is a usage
            // error even if other flags were valid.
            if (launchOrder.Count == 0)
            {
                if (!silent)
                    ShowUsageErrorMessage(null);
                return false;
            }
            return true;
        }

        private static void ShowUsageErrorMessage(string parameter)
        {
            // The offending parameter is null when the arguments parsed but named no launch type.
            Tracer.Launch.Error("A usage error occured when launching this app. The issue was with parameter {0}", parameter);

            MessageBoxProvider.ShowTopMost(CommonResource.LaunchFailedInternalError, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Base class to register order of various launch types
        /// </summary>
        public abstract class LaunchInfo
        {
            /// <summary>
            /// Performs one launch type and reports its outcome. LaunchImpl stops trying further
            /// types on Success or Cancelled and turns any exception into Error.
            /// </summary>
            internal abstract LaunchResult DoLaunch(IProvider store, IGlobalState state, string obrotroId, string appCommandLine, ReconnectAction icaReconnectAction);
        }


        public class GotoMeetingLaunchInfo : LaunchInfo
        {
            internal override LaunchResult DoLaunch(IProvider store, IGlobalState state, string obrotroId, string appCommandLine, ReconnectAction icaReconnectAction)
            {
                // Uses only appCommandLine; store, state and the ids are ignored.
                return GoToMeetingLaunch.Launch(appCommandLine);
            }
        }

        public class IcaLaunchInfo : LaunchInfo
        {
            public string Id { get; set; }

            internal override LaunchResult DoLaunch(IProvider store, IGlobalState state, string obrotroId, string appCommandLine, ReconnectAction icaReconnectAction)
            {
                // ICA needs a store from -s or from the resource; without one the attempt reports
                // CouldNotFindStore and does not throw.
                if (store != null)
                {
                    return ICARunner.Launch(store, Id, obrotroId, appCommandLine, icaReconnectAction);
                }
                else
                    return LaunchResult.CouldNotFindStore;
            }
        }

        public class RadeOnlineLaunchInfo : LaunchInfo
        {
            public string Id { get; set; }

            internal override LaunchResult DoLaunch(IProvider store, IGlobalState state, string obrotroId, string appCommandLine, ReconnectAction icaReconnectAction)
            {
                if (store != null)
                {
                    return RadeLaunch.LaunchOnline(store, Id, obrotroId, appCommandLine);
                }
                return LaunchResult.CouldNotFindStore;
            }
        }

        /// <summary>
        /// A -offlinerade value is a resource id. When offline apps are treated as online, it is
        /// reduced with IdWithinProviderFromRID before the online launch, which then needs a store;
        /// the offline launch needs no store.
        /// </summary>
        public class RadeOfflineLaunchInfo : LaunchInfo
        {
            public string Id { get; set; }

            internal override LaunchResult DoLaunch(IProvider store, IGlobalState state, string obrotroId, string appCommandLine, ReconnectAction icaReconnectAction)
            {
                //
                // Downgrade to online
                //
                if (Config.TreatOfflineAppsAsOnline)
                {
                    Tracer.Launch.Trace("Downgrade OfflineRade to OnlineRade");
                    string idWithinProvider = ResourceUtils.IdWithinProviderFromRID(Id);
                    if (store != null)
                        return RadeLaunch.LaunchOnline(store, idWithinProvider, obrotroId, appCommandLine);

                    return LaunchResult.CouldNotFindStore;
                }
                return RadeLaunch.LaunchOffline(Id, appCommandLine);
            }
        }

        /// <summary>
        /// Opens a URL in Config.WebBrowser. The URL may first be swapped through an SSO exchange,
        /// and for resources whose Keywords contain "IsGotoAssist;" it gets user and machine query
        /// arguments appended.
        /// </summary>
        public class ContentLaunchInfo : LaunchInfo
        {
            public string Url { get; set; }
            public string SSOUrl { get; set; }

            internal override LaunchResult DoLaunch(IProvider store, IGlobalState state, string obrotroId, string appCommandLine, ReconnectAction icaReconnectAction)
            {
                string url = Url;
                // The SSO exchange POSTs the content URL to SSOUrl through the authenticating
                // delivery service and takes the 200 response body as the new URL. It uses
                // store.ConfigURL, so a null store throws inside the try and ends as
                // CouldNotContactStore.
                if (!string.IsNullOrEmpty(SSOUrl))
                {
                    Tracer.Launch.Trace(TraceKind.VPN, "Content SSO URL provided: " + SSOUrl);
                    try
                    {
                        Dazzle.Model.Authentication.IAuthManagerConnection amConn = Dazzle.Model.Authentication.AuthManager.CreateConnection();
                        DeliveryServices.BasicDeliveryWebService bds = new DeliveryServices.BasicDeliveryWebService();
                        DeliveryServices.AuthenticatingDeliveryWebService ba = new DeliveryServices.AuthenticatingDeliveryWebService(amConn, bds);
                        DeliveryServices.Requests.DSWebRequest dsRq = new DeliveryServices.Requests.DSWebRequest(new Uri(SSOUrl));
                        dsRq.Method = DeliveryServices.HttpMethod.Post;
                        dsRq.Content = url;
                        DeliveryServices.Responses.DSWebResponse dsResp = ba.SendAndReceive(dsRq, true, "Content SSO", store.ConfigURL);
                        if (dsResp.Status == System.Net.HttpStatusCode.OK)
                        {
                            string contentType = dsResp.ContentType.ToString();
                            Encoding contentEncoding = GetEncodingFromContentType(contentType);

                            StreamReader sr = new StreamReader(new MemoryStream(dsResp.Content), contentEncoding);
                            // The whole response body, decoded with the charset from its
                            // Content-Type, becomes the URL; an unknown charset throws here and is
                            // caught below.
                            url = sr.ReadToEnd();
                            Tracer.Launch.Trace(TraceKind.VPN, "Content SSO replacement url is: " + url);

                            try
                            {
                                string trampolineURL = url;
                                // trampolineURL starts out equal to url, so if the call throws,
                                // the URL from the SSO response is used unchanged.
                                ba.GenerateTrampolineUrlForAuth(url, true, store.ConfigURL, ref trampolineURL);
                                url = trampolineURL;
                                Tracer.Launch.Trace(TraceKind.VPN, "Trampoline url from AuthMan: " + trampolineURL);
                            }
                            catch (Exception e)
                            { 
                                // We do not want to fail, if the underlying does not support this API.
                                Tracer.Launch.Trace(TraceKind.VPN, "Call to GenerateTrampolineUrlForAuth returned exception, api may not be supported Error:" + e.Message);
                            }
                        }
                        else
                        {
                            Tracer.Launch.Trace(TraceKind.VPN | TraceKind.Error, "Content SSO failed server returned " + dsResp.Status);
                            // CouldNotContactStore lets LaunchImpl show the store-unreachable
                            // message when a store is known.
                            return LaunchResult.CouldNotContactStore;
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.Launch.Error(e, "Content SSO failed, abort");
                        return LaunchResult.CouldNotContactStore;
                    }
                }



                if (state != null)
                {
                    // The resource is matched by RID against the -ObrotroID value; a missing id or
                    // resource skips the extra arguments.
                    IResource res = state.Resources.FirstOrDefault(rr => rr.RID == obrotroId);
                    if (res != null && res.Keywords != null && res.Keywords.Contains("IsGotoAssist;"))
                    {
                        try
                        {
                            if (state.Providers != null && state.Providers.Count > 0)
                            {
                                // User details come only from the first provider.
                                UserInfo ui = state.Providers[0].GetUserInfo(true);
                                if (ui != null)
                                {
                                    if (!string.IsNullOrEmpty(ui.DisplayName))
                                    {
                                        //set the first_name and last_name based on display name.
                                        //the first space separates first name/last name.
                                        //assume first_name is only the token after first space, and the rest is last_name
                                        //this won't work globally, but goto assist mapped desktop is usually from inside the US for which this is okay. 
                                        int nameSplit = ui.DisplayName.IndexOf(' ');
                                        string firstName;
                                        string lastName;
                                        if (nameSplit == -1)
                                        {
                                            firstName = "";
                                            lastName = ui.DisplayName;
                                        }
                                        else
                                        {
                                            firstName = ui.DisplayName.Substring(0, nameSplit);
                                            lastName = ui.DisplayName.Substring(nameSplit + 1);
                                        }
                                        url = addArg(url, "first_name", firstName);
                                        url = addArg(url, "last_name", lastName);
                                    }
                                    if (!string.IsNullOrEmpty(ui.EmailAddress))
                                    {
                                        url = addArg(url, "email", ui.EmailAddress);
                                    }
                                }

                            }
                        }
                        catch (Exception e)
                        {
                            // A failure to read user info is only logged; the source arguments
                            // below are still appended.
                            Tracer.Launch.Error(e, "Error getting user info");
                        }

                        // The source arguments report the OS version string, the machine name and
                        // the entry assembly's version.
                        System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetEntryAssembly().GetName();
                        url = addArg(url, "source[OS]", System.Environment.OSVersion.VersionString);
                        url = addArg(url, "source[Computer Name]", System.Environment.MachineName);
                        url = addArg(url, "source[Receiver]", assemblyName.Version.ToString());
                    }
                }
                // Success is returned as soon as the browser process is started; an exception from
                // Process.Start reaches LaunchImpl, which records Error.
                Process.Start(Config.WebBrowser, url);
                return LaunchResult.Success;
            }

            private static string addArg(string url, string name, string value)
            {
                name = System.Web.HttpUtility.UrlEncode(name);
                value = System.Web.HttpUtility.UrlEncode(value);
                int index = url.IndexOf('?');
                if (index == -1)
                    url = url + '?';
                else
                    url = url + '&';

                return url + name + "=" + value;
            }
        }
    }
}
