using System.Windows.Input;
using Dazzle.AppMonitor.WpfUi.WpfAppPickerRes;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Container for all routed commands relevant to the UI.
    /// </summary>
    public static class UiCommands
    {
        /// <summary>
        /// Display text here is a literal rather than a Resource string, so it is the same in every
        /// language.
        /// </summary>
        private static readonly RoutedUICommand makeDefaultPlaylist = new RoutedUICommand("MakeDefaultPlaylist", "make_default_playlist", typeof(UiCommands));
        /// <summary>
        /// The display text comes from Resource once, when the class is first used. Changing the UI
        /// culture after that does not update the text of any command here.
        /// </summary>
        private static readonly RoutedUICommand help1 = new RoutedUICommand(Resource.UiCommands_HelpButton1, "help1", typeof(UiCommands));
        private static readonly RoutedUICommand help2 = new RoutedUICommand(Resource.UiCommands_HelpButton2, "help2", typeof(UiCommands));
        private static readonly RoutedUICommand help3 = new RoutedUICommand(Resource.UiCommands_HelpButton3, "help3", typeof(UiCommands));
        /// <summary>
        /// Each field holds the one shared instance for its command. Command bindings and
        /// CanExecute handlers match by object identity, so every binding must use these properties
        /// rather than new instances with the same name.
        /// </summary>
        private static readonly RoutedUICommand breadCrumb1 = new RoutedUICommand(Resource.UiCommands_BreadCrumb1, "breadcrumb1", typeof(UiCommands));
        private static readonly RoutedUICommand breadCrumb2 = new RoutedUICommand(Resource.UiCommands_BreadCrumb2, "breadcrumb2", typeof(UiCommands));
        /// <summary>
        /// The second argument is the command's Name. It identifies the command for code and markup
        /// that look commands up by name, so renaming it can break those lookups even though the C#
        /// property name stays the same.
        /// </summary>
        private static readonly RoutedUICommand subscribeCommand = new RoutedUICommand(Resource.UiCommands_Subscribe, "subscribe", typeof(UiCommands));
        private static readonly RoutedUICommand subscribeAllCommand = new RoutedUICommand(Resource.UiCommands_SubscribeAll, "subscribe_all", typeof(UiCommands));
        private static readonly RoutedUICommand unSubscribeCommand = new RoutedUICommand(Resource.UiCommands_UnSubscribe, "unsubscribe", typeof(UiCommands));
        private static readonly RoutedUICommand clearSearchCommand = new RoutedUICommand(Resource.UiCommands_ClearSearch, "clear_search", typeof(UiCommands));
        private static readonly RoutedUICommand cancelDownloadCommand = new RoutedUICommand(Resource.UiCommands_CancelDownload, "cancel_download", typeof(UiCommands));
        private static readonly RoutedUICommand refreshCommand = new RoutedUICommand(Resource.UiCommands_Refresh, "refresh", typeof(UiCommands));
        private static readonly RoutedUICommand addPlaylistCommand = new RoutedUICommand(Resource.UiCommands_AddPlaylist, "add_playlist", typeof(UiCommands));
        private static readonly RoutedUICommand editPlaylistCommand = new RoutedUICommand(Resource.UiCommands_EditPlaylist, "edit_playlist", typeof(UiCommands));
        /// <summary>
        /// The resource key is spelled as it stands. It must match the key defined in Resource or
        /// the build fails.
        /// </summary>
        private static readonly RoutedUICommand removePlaylistCommand = new RoutedUICommand(Resource.UiCommands_Removelaylist, "remove_playlist", typeof(UiCommands));
        private static readonly RoutedUICommand helpCommand = new RoutedUICommand(Resource.UiCommands_Help, "help", typeof(UiCommands));
        private static readonly RoutedUICommand sortColumnCommand = new RoutedUICommand(Resource.UiCommands_SortColumn, "sort_column", typeof(UiCommands));
        private static readonly RoutedUICommand moveResourceCommand = new RoutedUICommand(Resource.UiCommands_MoveResource, "move_resource", typeof(UiCommands));
        private static readonly RoutedUICommand downloadErrorCancelCommand = new RoutedUICommand(Resource.UiCommands_DownloadErrorCancel, "download_error_cancel", typeof(UiCommands));
        private static readonly RoutedUICommand downloadErrorRetryCommand = new RoutedUICommand(Resource.UiCommands_DownloadErrorRetry, "download_error_retry", typeof(UiCommands));
        private static readonly RoutedUICommand manageStoresCommand = new RoutedUICommand(Resource.UiCommands_ManageStores, "manage_stores", typeof(UiCommands));
        private static readonly RoutedUICommand requestCommand = new RoutedUICommand(Resource.UiCommands_Request, "request", typeof(UiCommands));
        private static readonly RoutedUICommand cancelRequestCommand = new RoutedUICommand(Resource.UiCommands_CancelRequest, "cancel_request", typeof(UiCommands));
        private static readonly RoutedUICommand downloadUpdateCommand = new RoutedUICommand(Resource.UiCommands_DownloadUpdate, "download_update", typeof(UiCommands));
        private static readonly RoutedUICommand downloadPluginCommand = new RoutedUICommand(Resource.UiCommands_DownloadPlugin, "download_plugin", typeof(UiCommands));
        private static readonly RoutedUICommand reconnectCommand = new RoutedUICommand(Resource.UiCommands_Reconnect, "reconnect", typeof(UiCommands));
        private static readonly RoutedUICommand disconnectCommand = new RoutedUICommand(Resource.UiCommands_Disconnect, "disconnect", typeof(UiCommands));
        private static readonly RoutedUICommand logoffCommand = new RoutedUICommand(Resource.UiCommands_LogOff, "logoff", typeof(UiCommands));
        private static readonly RoutedUICommand logonCommand = new RoutedUICommand(Resource.UiCommands_LogOn, "logon", typeof(UiCommands));
        /// <summary>
        /// This Name starts with a capital letter, while most other names here are lowercase.
        /// Anything that compares names as case-sensitive strings must use "Launch" exactly.
        /// </summary>
        private static readonly RoutedUICommand launchCommand = new RoutedUICommand(Resource.UiCommands_Launch, "Launch", typeof(UiCommands));
        /// <summary>
        /// Like makeDefaultPlaylist, both the display text and the Name are literals, so this
        /// command shows the same text in every language.
        /// </summary>
        private static readonly RoutedUICommand selectAllStoresCommand = new RoutedUICommand("SelectAllStores", "SelectAllStores", typeof(UiCommands));
        /// <summary>
        /// The commands of the documents' context menu take their text from the menu's items.
        /// </summary>
        private static readonly RoutedUICommand openDocCommand = new RoutedUICommand(Resource.ResourceContextMenu_OpenDoc, "open_doc", typeof(UiCommands));
        private static readonly RoutedUICommand copyLinkDocCommand = new RoutedUICommand(Resource.ResourceContextMenu_CopyLinkDoc, "copy_link_doc", typeof(UiCommands));
        private static readonly RoutedUICommand sendFileDocCommand = new RoutedUICommand(Resource.ResourceContextMenu_SendFileDoc, "send_file_doc", typeof(UiCommands));
        private static readonly RoutedUICommand sendFolderDocCommand = new RoutedUICommand(Resource.ResourceContextMenu_SendFolderDoc, "send_folder_doc", typeof(UiCommands));
        private static readonly RoutedUICommand shareFolderDocCommand = new RoutedUICommand(Resource.ResourceContextMenu_ShareFolderDoc, "share_folder_doc", typeof(UiCommands));


        /// <summary>
        ///     Gets the help menu button 1 command.
        /// </summary>
        public static RoutedUICommand HelpButton1
        {
            // Every getter returns the same static instance each time, so comparing a command with
            // these properties by reference is reliable.
            get { return help1; }
        }

        /// <summary>
        ///     Gets the help menu button 2 command.
        /// </summary>
        public static RoutedUICommand HelpButton2
        {
            get { return help2; }
        }

        /// <summary>
        ///     Gets the help menu button 3 command.
        /// </summary>
        public static RoutedUICommand HelpButton3
        {
            get { return help3; }
        }

        /// <summary>
        ///     Gets the bread crumb button one command.
        /// </summary>
        public static RoutedUICommand BreadCrumb1
        {
            // The breadcrumb commands take no target of their own. Which crumb was used is told
            // only by the command instance, 1 or 2.
            get { return breadCrumb1; }
        }

        /// <summary>
        ///     Gets the bread crumb button two command.
        /// </summary>
        public static RoutedUICommand BreadCrumb2
        {
            get { return breadCrumb2; }
        }

        /// <summary>
        ///     Gets the request command.
        /// </summary>
        public static RoutedUICommand Request
        {
            get { return requestCommand; }
        }

        /// <summary>
        ///     Gets the cancel request command.
        /// </summary>
        public static RoutedUICommand CancelRequest
        {
            get { return cancelRequestCommand; }
        }

        /// <summary>
        ///     Gets the subscribe command.
        /// </summary>
        public static RoutedUICommand Subscribe
        {
            // Subscribe, SubscribeAll and UnSubscribe are separate instances. A handler bound to
            // one does not receive the others.
            get { return subscribeCommand; }
        }

        /// <summary>
        ///     Gets the subscribe all command.
        /// </summary>
        public static RoutedUICommand SubscribeAll
        {
            get { return subscribeAllCommand; }
        }

        /// <summary>
        ///     Gets the unsubscribe command.
        /// </summary>
        public static RoutedUICommand UnSubscribe
        {
            get { return unSubscribeCommand; }
        }

        /// <summary>
        ///     Gets the launch command.
        /// </summary>
        public static RoutedUICommand Launch
        {
            // This property returns the field registered with the Name "Launch".
            get { return launchCommand; }
        }

        /// <summary>
        ///     Gets the clear search command.
        /// </summary>
        public static RoutedUICommand ClearSearch
        {
            get { return clearSearchCommand; }
        }

        /// <summary>
        ///     Gets the cancel download command.
        /// </summary>
        public static RoutedUICommand CancelDownload
        {
            get { return cancelDownloadCommand; }
        }

        /// <summary>
        ///     Gets the refresh command.
        /// </summary>
        public static RoutedUICommand Refresh
        {
            get { return refreshCommand; }
        }

        /// <summary>
        ///     Gets the command to add playlist.
        /// </summary>
        public static RoutedUICommand AddPlaylist
        {
            get { return addPlaylistCommand; }
        }

        /// <summary>
        ///     Gets the command to edit playlist.
        /// </summary>
        public static RoutedUICommand EditPlaylist
        {
            get { return editPlaylistCommand; }
        }

        /// <summary>
        ///     Gets the command to remove playlist.
        /// </summary>
        public static RoutedUICommand RemovePlaylist
        {
            get { return removePlaylistCommand; }
        }

        /// <summary>
        ///     Gets the command to make the currently selected playlist the default.
        /// </summary>
        public static RoutedUICommand MakeDefaultPlaylist
        {
            // Unlike most commands here, this one is built from literal text rather than Resource.
            get { return makeDefaultPlaylist; } 
        }

        /// <summary>
        ///     Gets the help command.
        /// </summary>
        public static RoutedUICommand Help
        {
            get { return helpCommand; }
        }

        /// <summary>
        ///     Gets the command for manage stores.
        /// </summary>
        public static RoutedUICommand ManageStores
        {
            get { return manageStoresCommand; }
        }

        /// <summary>
        ///     Gets command for sort column.
        /// </summary>
        public static RoutedUICommand SortColumn
        {
            get { return sortColumnCommand; }
        }
        /// <summary>
        /// Gets the command to move a resource between a Playlist and the resource list.
        /// </summary>
        public static RoutedUICommand MoveResource
        {
            // A single command covers moving in either direction, so the direction has to come
            // from the command parameter or the source element.
            get { return moveResourceCommand; }
        }

        /// <summary>
        ///     Gets the command to cancel a download error.
        /// </summary>
        public static RoutedUICommand DownloadErrorCancel
        {
            // Both error commands are distinct from CancelDownload. A handler for CancelDownload
            // does not run for DownloadErrorCancel.
            get { return downloadErrorCancelCommand; }
        }

        /// <summary>
        ///     Gets the command to retry a download error.
        /// </summary>
        public static RoutedUICommand DownloadErrorRetry
        {
            get { return downloadErrorRetryCommand; }
        }

        /// <summary>
        ///     Gets the command to download an update.
        /// </summary>
        public static RoutedUICommand DownloadUpdate
        {
            get { return downloadUpdateCommand; }
        }

        /// <summary>
        ///     Gets the command to download plugin.
        /// </summary>
        public static RoutedUICommand DownloadPlugin
        {
            get { return downloadPluginCommand; }
        }

        /// <summary>
        ///     Gets the command to disconnect from a resource.
        /// </summary>
        public static RoutedUICommand Disconnect
        {
            get { return disconnectCommand; }
        }

        /// <summary>
        ///     Gets the command to log off from a resource.
        /// </summary>
        public static RoutedUICommand LogOff
        {
            get { return logoffCommand; }
        }

        /// <summary>
        ///     Gets the command to log on from a resource.
        /// </summary>
        public static RoutedUICommand LogOn
        {
            get { return logonCommand; }
        }

        /// <summary>
        ///     Gets the command to reconnect from a resource.
        /// </summary>
        public static RoutedUICommand Reconnect
        {
            get { return reconnectCommand; }
        }

        /// <summary>
        /// Select all stores command.
        /// </summary>
        public static RoutedUICommand SelectAllStores
        {
            // The display text and the Name are both "SelectAllStores", so UI that shows the
            // command's Text displays this identifier as it stands.
            get { return selectAllStoresCommand; }
        }

        /// <summary>
        ///     Gets the command to open a document.
        /// </summary>
        public static RoutedUICommand OpenDoc
        {
            get { return openDocCommand; }
        }

        /// <summary>
        ///     Gets the command to copy the link of a document.
        /// </summary>
        public static RoutedUICommand CopyLinkDoc
        {
            get { return copyLinkDocCommand; }
        }

        /// <summary>
        ///     Gets the command to send a file.
        /// </summary>
        public static RoutedUICommand SendFileDoc
        {
            get { return sendFileDocCommand; }
        }

        /// <summary>
        ///     Gets the command to send a folder.
        /// </summary>
        public static RoutedUICommand SendFolderDoc
        {
            get { return sendFolderDocCommand; }
        }

        /// <summary>
        ///     Gets the command to share a folder.
        /// </summary>
        public static RoutedUICommand ShareFolderDoc
        {
            get { return shareFolderDocCommand; }
        }
    }
}
