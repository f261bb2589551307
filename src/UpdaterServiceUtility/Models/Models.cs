/*
 * Declares the enumerations the updater utility shares for silent update stages, install results,
 * installer exit codes, auto-update state and its policy source, message kinds, window message
 * data kinds and button actions; none of them holds logic.
 */
namespace UpdaterServiceUtility.Models
{
    public enum SilentAuStatus
    {
        CheckForUpdates,
        DownloadInProgress,
        InstallNow
    }

    public enum InstallStatus
    {
        Installed,
        Updated,
        Failed
    }

    public enum InstallationExitCodes
    {
        Success = 0,
        /// <summary>
        /// 3010 and 1618 match the standard Windows Installer codes for success needing a reboot
        /// and another install already running.
        /// </summary>
        RebootRequired = 3010,
        InstallAlreadyRunning = 1618,
        /// <summary>
        /// int.MaxValue keeps this catch-all failure value apart from the real installer codes
        /// above.
        /// </summary>
        Failure = int.MaxValue
    }

    public enum AUTOUPDATE_STATE
    {
        AUTO_ENABLED,
        MANUAL_ENABLED,
        DISABLED,
        NOT_CONFIGURED
    }
    public enum AUTOUPADTE_POLICY_OWNER
    {
        GPO,
        SHARED_CONFIG,
        COMMAND_LINE,
        USER,
        STOREFRONT,
        DEFAULT
    }

    public enum MessageType
    {
        Error,
        InstallUpdate,
        InstallationTriggerStatus,
        Disconnect,
        CheckForUpdates,
        StartAppProtectionSvc
    }

    public enum WindowMessageType
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero value matches no member.
        /// </summary>
        UPDATER_DATATYPE = 1,
        RECEIVER_ACTIVEAPPS = 2
    }

    public enum ButtonAction
    {
        OpenWorkspace,
        Reboot,
        Ok,
        KnowMore,
        StaySignedIn,
        SignOut
    }
}
