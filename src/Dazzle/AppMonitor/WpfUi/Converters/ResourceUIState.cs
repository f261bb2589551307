/*
 * Lists the display states of a resource in the WPF UI. Several actions come as verb, in-progress
 * and done steps, such as Add, Adding, Added and Remove, Removing. Further states cover requests
 * and approval, errors, downloads, plugins and the disabled case.
 */
using System.Windows;

namespace Dazzle.AppMonitor.WpfUi.Converters
{
    public enum ResourceUIState
    {
        Add,
        Adding,
        Added,
        Remove,
        Removing,
        RemovedFromProvider,
        Blank,
        Request,
        Requesting,
        AwaitingApproval,
        CancelRequest,
        CancellingRequest,
        RequestDenied,
        PendingUnsubscribe,
        Revoked,
        Downloading,
        PermanentError_Added,
        PermanentError_Remove,
        TemporaryError,
        NeedsDownload,
        RequestApproved,
        NeedsPluginDownload,
        NoPlugin,
        Disabled,
    }
}
