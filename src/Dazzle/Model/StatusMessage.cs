using System;
using System.Windows.Threading;
using System.ComponentModel;

namespace Dazzle.Model {
    public enum StatusMessageType {
        DoneLink,
        DoneSubscription,
        DoneDownload,
        DoneUnsubscribe,
        ErrorSubscription,
        ErrorDownload,
        DoneRefresh,
        ErrorRefresh,
        CancelledRefresh,
        SecondaryDialogClosed,
        SecondaryDialogOpen,
        StartRefresh,
        StartDownload,
        DefaultMessage,
    }

    /// <summary>
    /// Tells the live region how to show the current message: as text or as progress.
    /// </summary>
    public enum StatusType {
        Text, DownloadProgress, RefreshProgress, ContextMessage
    }

    /// <summary>
    /// This interface describes the globally accessible interface to the live region. 
    /// It allows PostMessage to be called when status updates are required.  
    /// </summary>
    public interface IStatusMessage : INotifyPropertyChanged, IDbDump {
        string StatusMessage { get; }
        StatusType StatusType { get; }

        /// <summary>
        /// The handler gets a callback and must call it when the fade is over, so the next message
        /// can go on.
        /// </summary>
        event Action<Action> FadeOut;

        event Action<Action, TimeSpan> FadeInAndPause;

        /// <summary>
        /// Causes all previous messages to be removed from UI announcement 
        /// </summary>
        void Clear();

        /// <summary>
        /// Notes that the current message has been registered and is being displayed to the user
        /// </summary>
        void NoteRegistered();

        /// <summary>
        /// All producers of status messages call this routine.  It queues status messages up for announcement by the system
        /// </summary>
        void PostMessage(StatusMessageType type, IResource resource);
    }

}
