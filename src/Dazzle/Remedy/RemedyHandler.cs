/*
 * Turns the remedy details attached to a failed launch into a recovery action.
 * ProcessRemedyDetails parses a JSON object of string values, reads remedyType and resName, and
 * dispatches "restartcwa" to a receiver restart through AppReceiver and "restartvda" to a machine
 * power off followed by a relaunch. Both actions are queued on the thread pool, so the caller
 * returns before they finish. Resources are found by friendly name in Controller.State.Resources.
 * Failure paths go through HandleRemediationFailure, which maps a status string to a LaunchResult,
 * sends analytics, and then either shows an error against the resource and reports to CAS, or
 * notifies the launch progress UI when no resource is known.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Dazzle.AppMonitor.Control;
using Dazzle.BaseClassLibrary;
using Dazzle.BaseClassLibrary.SessionLaunchEvent;
using Dazzle.Launcher.Models;
using Dazzle.Logger;
using Dazzle.Model;


using Dazzle.BaseClassLibrary.Shims;
using Dazzle.Launcher;

namespace Dazzle.Remedy
{
    public class RemedyHandler
    {
        /// <summary>
        /// Processes remedy details from launch failure exception
        /// </summary>
        /// <param name="remedyDetails">Remedy details from ClsAppLaunchFailedException</param>
        /// <param name="transactionId">Transaction ID for tracking</param>
        public static void ProcessRemedyDetails(string remedyDetails, string transactionId)
        {
            string resourceName = string.Empty;

            try
            {
                // Blank input stops here, before any JSON parsing. It is reported with a null
                // resource, so only the progress UI notification path runs.
                if (string.IsNullOrWhiteSpace(remedyDetails))
                {
                    Tracer.Launch.Trace("RemedyDetails is null or empty for transactionId={0}", transactionId);
                    HandleRemediationFailure("LaunchFailed", null, transactionId);
                    return;
                }

                // Parse JSON remedy details
                var remedyData = JsonSerializer.Deserialize<Dictionary<string, string>>(remedyDetails);
               
                // The deserialize call needs a flat JSON object whose values are all strings; a
                // number or nested object throws and is handled by the catch below. A missing key
                // makes the indexer throw KeyNotFoundException, with the same outcome.
                // Lower-casing makes the type match case-insensitive, so "RestartCWA" selects the
                // restartcwa branch.
                var remedyType = remedyData["remedyType"]?.ToString().ToLowerInvariant();

                resourceName = remedyData["resName"]?.ToString();

                Tracer.Launch.Trace("Processing remedy type={0} for transactionId={1}", remedyType, transactionId);

                // Both values are needed: the type picks the action and the name finds the
                // resource to act on.
                if (!string.IsNullOrEmpty(remedyType) && !string.IsNullOrEmpty(resourceName))
                {

                    if (remedyType == "restartcwa")
                    {
                        Tracer.Launch.Trace("RestartCwa remedy requested for transactionId={0}", transactionId);
                        HandleRestartCwaRemedy(transactionId, resourceName);
                    }
                    else if (remedyType == "restartvda")           // machine restart support
                    {
                        Tracer.Launch.Trace("RestartVda remedy requested for transactionId={0}", transactionId);
                        HandleRestartVdaRemedy(transactionId, resourceName);
                    }
                    else
                    {
                        Tracer.Launch.Trace("Unknown remedy type={0} for transactionId={1}", remedyType, transactionId);
                        // An unknown type still looks up the resource so the error can be shown
                        // against it. FirstOrDefault returns the first match for a duplicate name
                        // and null when there is none; null falls back to the progress UI
                        // notification.
                        IResource resource = Controller.State.Resources.FirstOrDefault(r => r.FriendlyName == resourceName);
                        HandleRemediationFailure("LaunchFailed", resource, transactionId);
                    }
                }
                else
                {
                    Tracer.Launch.Trace("Remedy type/ Resource is null or empty for transactionId={0}", transactionId);
                    HandleRemediationFailure("LaunchFailed", null, transactionId);
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing or dispatch is reported as a generic LaunchFailed
                // with no resource, because the resource may not have been found yet.
                HandleRemediationFailure("LaunchFailed", null, transactionId);
                Tracer.Launch.Error(ex, "Error processing remedy details for transactionId={0}, remedyDetails={1}", transactionId, remedyDetails);
            }
        }

       
        /// <summary>
        /// Handles restart-vda remedy type - performs machine power off and launches resource
        /// </summary>
        /// <param name="transactionId">Transaction ID for tracking</param>
        /// <param name="resourceName">Resource friendly name</param>
        private static void HandleRestartVdaRemedy(string transactionId, string resourceName)
        {
            // Only the lookup and queueing run inside this try. Errors during the power off happen
            // on a pool thread and are caught inside PerformMachinePowerOffAndLaunch.
            try
            {
                // Find the resource to get power off URL
                IResource resource = Controller.State.Resources.FirstOrDefault(r => r.FriendlyName == resourceName);

                if (resource != null)
                {
                    // Perform machine power off first, then launch
                    Tracer.Misc.Trace("Performing RestartVda (machine power off and launch) for transactionId={0}, resourceName={1}", transactionId, resourceName);
                    // The power off and relaunch run on the thread pool, so this method returns
                    // before the machine is powered off.
                    ThreadPool.QueueUserWorkItem(_ => PerformMachinePowerOffAndLaunch(resource, transactionId));
                }
                else
                {
                    Tracer.Misc.Error("Resource not found for RestartVda remedy. TransactionId={0}, resourceName={1}", transactionId, resourceName);
                    // GeneralError maps to EC_APP_MACHINE_POWER_OP_REMEDIATION_FAILED. With no
                    // resource, the user sees only the progress UI notification.
                    HandleRemediationFailure("GeneralError", null, transactionId);
                }
            }
            catch (Exception ex)
            {
                Tracer.Misc.Error(ex, "Error during RestartVda remedy for transactionId={0}", transactionId);
                HandleRemediationFailure("GeneralError", null, transactionId);
            }
        }

        /// <summary>
        /// Handles restart-cwa remedy type
        /// </summary>
        /// <param name="transactionId">Transaction ID for tracking</param>
        private static void HandleRestartCwaRemedy(string transactionId, string resourceName)
        {
            // The lookup sits outside the try so the catch below can still pass the resource, if
            // one was found, to the failure report.
            IResource resource = Controller.State.Resources.FirstOrDefault(r => r.FriendlyName == resourceName);

             try
             {
                // Handle restart CWA
                if (resource != null)
                {
                    Tracer.Misc.Trace("Performing RestartCwa via IPC for transactionId={0}, resourceName={1}", transactionId, resourceName);
                    // Perform CWA restart asynchronously to avoid blocking
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        // The queued work catches its own exceptions, because an exception on a
                        // pool thread would not reach the catch of this method.
                        try
                        {
                            var result = AppReceiver.RestartCwaAndLaunchResource(resource.FriendlyName, transactionId);
                            // Any result other than true is treated as a failed restart and
                            // reported against the resource.
                            if (result == true)
                            {
                                Tracer.Misc.Trace("RestartCwaAndLaunchResource IPC call successful for transactionId={0}", transactionId);
                            }
                            else
                            {
                                Tracer.Misc.Error("RestartCwaAndLaunchResource IPC call failed for transactionId={0}", transactionId);
                                HandleRemediationFailure("GeneralRestartCWAError", resource, transactionId);
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.Misc.Error(ex, "Exception during RestartCwaAndLaunchResource IPC call for transactionId={0}", transactionId);
                            HandleRemediationFailure("GeneralRestartCWAError", resource, transactionId);
                        }
                    });
                }
                else
                {
                    Tracer.Misc.Error("Resource not found for RestartCwa remedy. TransactionId={0}, resourceName={1}", transactionId, resourceName);
                    // Only a restart that cannot be made or that fails is reported as
                    // GeneralRestartCWAError.
                    HandleRemediationFailure("GeneralRestartCWAError", resource, transactionId);
                }
            }
            catch (Exception ex)
            {
                Tracer.Misc.Error(ex, "Error during RestartCwa remedy for transactionId={0}", transactionId);
                // Unlike the not-found branch, the resource may be non-null here, so the error can
                // be displayed against it.
                HandleRemediationFailure("GeneralRestartCWAError", resource, transactionId);
            }
        }

        /// <summary>
        /// Performs machine power off and then completes the launch process
        /// </summary>
        /// <param name="resource">Resource to power off and launch</param>
        /// <param name="transactionId">Transaction ID for tracking</param>
        public static void PerformMachinePowerOffAndLaunch(IResource resource, string transactionId)
        {
            // Runs on a pool thread when queued by HandleRestartVdaRemedy. It is public and can
            // also be called directly.
            try
            {
                // A null resource gives a null URL, so it takes the same GeneralError path as a
                // resource without a power-off URL.
                Uri powerOffUrl = resource?.PoweroffUrl;
               
                if (powerOffUrl == null)
                {
                    Tracer.Controller.Trace("Machine Power off URL is empty, hence not performing machine power off");
                    HandleRemediationFailure("GeneralError", resource, transactionId);
                    return;
                }

                // Perform machine power off
                var powerOffStatus = Controller.State.CurrentProvider?.PerformMachinePowerOff(powerOffUrl);
                // The "success" match ignores case. Any other provider status, such as
                // in-maintenance-mode, operation-in-progress or no-machine, goes to the else
                // branch, where HandleRemediationFailure maps it to its own launch result.
                if (!string.IsNullOrEmpty(powerOffStatus) && powerOffStatus.Equals("success", StringComparison.OrdinalIgnoreCase))
                {
                    // After a successful power off, a resource with an empty launch command line
                    // is neither relaunched nor reported.
                    if (!string.IsNullOrEmpty(resource.LaunchCommandLine))
                    {
                        Controller.Launch(Utils.Tokenize(resource.LaunchCommandLine), resource, true, string.Empty, null, transactionId);
                    }
                }
                else
                {
                    // Machine power off failed, handle error appropriately
                    Tracer.Controller.Trace("Machine Power off failed with status {0}", powerOffStatus);
                    // The provider's own status string is passed through unchanged, so its
                    // specific meaning reaches the mapping below.
                    HandleRemediationFailure(powerOffStatus, resource, transactionId);
                }
            }
            catch (Exception ex)
            {
                Tracer.Controller.Error(ex, "Exception during machine power off for transactionId={0}", transactionId);
                // Exceptions from the power off or the relaunch are both reported as GeneralError
                // against the resource.
                HandleRemediationFailure("GeneralError", resource, transactionId);
            }
        }


        /// <summary>
        /// Handles remediation process failures
        /// </summary>
        /// <param name="status">Remediation status</param>
        /// <param name="resource">Resource that failed</param>
        /// <param name="transactionId">Transaction ID</param>
        private static void HandleRemediationFailure(string status, IResource resource, string transactionId)
        {
            // The list always holds exactly one result, chosen by a case-insensitive match on
            // status. For example, "no-machine" gives EC_MACHINE_POWER_OP_NO_MACHINE, while
            // "LaunchFailed" or any string not listed gives EC_APP_LAUNCH_FAILED. Analytics are
            // sent for every call, whether or not a resource is known.
            List<LaunchResult> launchResults = new List<LaunchResult>();

            // Map remediation status to appropriate launch result
            if (status.Equals("in-maintenance-mode", StringComparison.OrdinalIgnoreCase))
            {
                launchResults.Add(LaunchResult.EC_APP_MAINTENANCE_MODE);
            }
            else if (status.Equals("operation-in-progress", StringComparison.OrdinalIgnoreCase))
            {
                launchResults.Add(LaunchResult.EC_MACHINE_POWER_OP_INPROGRESS);
            }
            else if (status.Equals("no-machine", StringComparison.OrdinalIgnoreCase))
            {
                launchResults.Add(LaunchResult.EC_MACHINE_POWER_OP_NO_MACHINE);
            }
            else if (status.Equals("GeneralRestartCWAError", StringComparison.OrdinalIgnoreCase))
            {
                launchResults.Add(LaunchResult.EC_APP_GET_CWA_RESTART_FAILED);
            }
            else if (status.Equals("GeneralError", StringComparison.OrdinalIgnoreCase))
            {
                launchResults.Add(LaunchResult.EC_APP_MACHINE_POWER_OP_REMEDIATION_FAILED);
            }
            else
            {
                launchResults.Add(LaunchResult.EC_APP_LAUNCH_FAILED);
            }

            // Send failure events
            AnalyticsEventSender.Instance.SendLaunchFailureEventsToGA(launchResults);
            // Display error to user if resource is available
            if (resource != null)
            {
                // The error is displayed against the current provider, which may differ from the
                // provider that ProcessCommandLine resolves below.
                LaunchErrorHandler.Instance.DisplayLaunchError(launchResults, transactionId, resource, Controller.State.CurrentProvider, true);


                // Send remediation failure event
                if (!string.IsNullOrEmpty(resource.LaunchCommandLine))
                {

                    // The resource's own launch command line is parsed again only to recover the
                    // identifier and command line that the CAS failure event needs.
                    var tokens = Utils.Tokenize(resource.LaunchCommandLine);
                    string cmdLine;
                    IList<Program.LaunchInfo> launchInfos;
                    IProvider provider;
                    string obrotroId;
                    string launchParam;
                    // The tokens are cut just after "-launch". For example,
                    // ["x","-launch","a","b"] gives IndexOf 1, so two tokens are skipped and
                    // ["a","b"] is passed on. If "-launch" is absent, IndexOf returns -1, nothing
                    // is skipped, and every token is passed.
                    Program.ProcessCommandLine(Controller.State, tokens.Skip(Array.IndexOf(tokens, "-launch") + 1).ToList(), resource.LaunchCommandLine, true, out cmdLine, out launchInfos, out provider, out obrotroId, out launchParam);

                    // The context marks this as a failed remediation rather than a store-browse or
                    // persistent ICA launch. It carries no JSON launch parameter and does not save
                    // an ICA file.
                    var launchContext = new LaunchContext
                    {
                        ObrotroId = obrotroId,
                        AppCommandLine = cmdLine,
                        IsIcaFileTobeSaved = false,
                        StrJasonLaunchParam = string.Empty,
                        TransactionId = transactionId,
                        IsCallFromStorebrowse = false,
                        TriggerFromPersistentICAHandler = false
                    };
                    AnalyticsEventSender.Instance.SendLaunchFailureEventsToCAS(launchResults, Controller.State.CurrentProvider, launchContext, resource);
                }
            }
            else
            {
                Tracer.Launch.Trace("Resource is null, cannot display launch error or send launch failure to CAS");
                // Without a resource, nothing can be displayed against it and no CAS event is
                // sent, so the progress UI is told that the restart failed for this transaction.
                LaunchProgressUI.NotifyLaunchError(transactionId, CommonResource.RestartFailed);
            }
        }

    }
}
