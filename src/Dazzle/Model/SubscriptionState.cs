/*
 * Local subscription flags, the server's subscription state, and the sync step that reconciles
 * them.
 */
using System;

namespace Dazzle.Model {

    /// <summary>
    /// Bit values combine. Adding is 2, between LogicallyGot and NoPlugin, and GtmMask joins
    /// NativeInstallPending and G2M_AttemptedInstall so both can be tested or cleared at once.
    /// </summary>
    [Flags]
    public enum SubscriptionState {
        Null = 0,
        LogicallyGot = 1,
        NoPlugin = 4,
        DisabledApp = 8,
        DisabledProvider = 16,
        RemovedFromProvider = 32,
        UpdateAvailable = 64,
        UpdateSelected = 128,
        RequestCancel = 256,
        Impossible = 512,
        Adding = 2,
        Removing = 1024,
        NativeInstallPending = 2048,
        G2M_AttemptedInstall = 4096,
        GtmMask = NativeInstallPending | G2M_AttemptedInstall,
        LocallyUnsubscribed = 8192,
    }

    public enum ServerSubscriptionState {
        NotSpecified = 0,
        NotSubscribed,
        RequiresApproval,
        Pending,
        Approved,
        Denied,
        Subscribed,
        Revoked,
        SubscribedPendingUnsubscribe,
        PendingUnsubscribe,
        Appdeleted,
    }

    /// <summary>
    /// AddToHost and RemoveFromHost are local changes, while AddToServer and RemoveFromServer are
    /// server changes.
    /// </summary>
    public enum SyncAction {
        NoChange = 0,
        AddToHost,
        AddToServer,
        RemoveFromHost,
        RemoveFromServer,
    }
}
