using System.Collections.Generic;
using System.Linq;
using Dazzle.Logger;
using Dazzle.Model;

namespace Dazzle.Launcher
{
    /// <summary>
    /// Tells the user why the launch of an app failed, on the receiver's notice of the launch.
    /// </summary>
    internal class LaunchErrorHandler
    {
        public static readonly LaunchErrorHandler Instance = new LaunchErrorHandler();

        /// <summary>
        /// Shows the message of the first result, naming the app; once the launch has ended, the
        /// app no longer shows as launching.
        /// </summary>
        public void DisplayLaunchError(IList<LaunchResult> results, string transactionId, IResource resource, IProvider store, bool launchEnded)
        {
            var message = string.Format(Message(results.FirstOrDefault()), resource.FriendlyName);
            Tracer.Launch.Error("Launch of {0} from {1} failed ({2}): {3}", resource.RID, store, string.Join(", ", results), message);
            LaunchProgressUI.NotifyLaunchError(transactionId, message);
            if (launchEnded)
                resource.IsLaunching = false;
        }

        private static string Message(LaunchResult result)
        {
            switch (result)
            {
                case LaunchResult.EC_APP_MAINTENANCE_MODE:
                    return CommonResource.LaunchFailedMaintenanceMode;
                case LaunchResult.EC_MACHINE_POWER_OP_INPROGRESS:
                    return CommonResource.LaunchFailedPowerOperationInProgress;
                case LaunchResult.EC_MACHINE_POWER_OP_NO_MACHINE:
                    return CommonResource.LaunchFailedNoMachine;
                case LaunchResult.EC_APP_GET_CWA_RESTART_FAILED:
                    return CommonResource.RestartFailed;
                case LaunchResult.EC_APP_MACHINE_POWER_OP_REMEDIATION_FAILED:
                    return CommonResource.LaunchFailedMachineRestart;
                default:
                    return CommonResource.LaunchFailed;
            }
        }
    }
}
