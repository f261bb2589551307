namespace Dazzle.AppMonitor.WpfUi.WpfAppPickerRes {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Dazzle.AppMonitor.WpfUi.WpfAppPickerRes.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete {0}?.
        /// </summary>
        public static string MyDocsViewControl_DeleteMessage {
            get {
                return ResourceManager.GetString("MyDocsViewControl_DeleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string MyDocsViewControl_DeleteTitle {
            get {
                return ResourceManager.GetString("MyDocsViewControl_DeleteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file could not be opened..
        /// </summary>
        public static string MyDocsViewControl_FileNotFoundGeneral {
            get {
                return ResourceManager.GetString("MyDocsViewControl_FileNotFoundGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File not found.
        /// </summary>
        public static string MyDocsViewControl_FileNotFoundTitle {
            get {
                return ResourceManager.GetString("MyDocsViewControl_FileNotFoundTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is not on this computer yet. Try again once it has been synchronized..
        /// </summary>
        public static string MyDocsViewControl_NotSyncedMessage {
            get {
                return ResourceManager.GetString("MyDocsViewControl_NotSyncedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to stop synchronizing the folder {0}? It stays in your account..
        /// </summary>
        public static string MyDocsViewControl_UnsubscribeMessage {
            get {
                return ResourceManager.GetString("MyDocsViewControl_UnsubscribeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove folder.
        /// </summary>
        public static string MyDocsViewControl_UnsubscribeTitle {
            get {
                return ResourceManager.GetString("MyDocsViewControl_UnsubscribeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string ResourceContextMenu_Cancel {
            get {
                return ResourceManager.GetString("ResourceContextMenu_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy link.
        /// </summary>
        public static string ResourceContextMenu_CopyLinkDoc {
            get {
                return ResourceManager.GetString("ResourceContextMenu_CopyLinkDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string ResourceContextMenu_OpenDoc {
            get {
                return ResourceManager.GetString("ResourceContextMenu_OpenDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string ResourceContextMenu_Remove {
            get {
                return ResourceManager.GetString("ResourceContextMenu_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send file.
        /// </summary>
        public static string ResourceContextMenu_SendFileDoc {
            get {
                return ResourceManager.GetString("ResourceContextMenu_SendFileDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send folder.
        /// </summary>
        public static string ResourceContextMenu_SendFolderDoc {
            get {
                return ResourceManager.GetString("ResourceContextMenu_SendFolderDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share folder.
        /// </summary>
        public static string ResourceContextMenu_ShareFolderDoc {
            get {
                return ResourceManager.GetString("ResourceContextMenu_ShareFolderDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string ResourceContextMenu_Start {
            get {
                return ResourceManager.GetString("ResourceContextMenu_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add playlist.
        /// </summary>
        public static string UiCommands_AddPlaylist {
            get {
                return ResourceManager.GetString("UiCommands_AddPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string UiCommands_BreadCrumb1 {
            get {
                return ResourceManager.GetString("UiCommands_BreadCrumb1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string UiCommands_BreadCrumb2 {
            get {
                return ResourceManager.GetString("UiCommands_BreadCrumb2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel download.
        /// </summary>
        public static string UiCommands_CancelDownload {
            get {
                return ResourceManager.GetString("UiCommands_CancelDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel request.
        /// </summary>
        public static string UiCommands_CancelRequest {
            get {
                return ResourceManager.GetString("UiCommands_CancelRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear search.
        /// </summary>
        public static string UiCommands_ClearSearch {
            get {
                return ResourceManager.GetString("UiCommands_ClearSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnect.
        /// </summary>
        public static string UiCommands_Disconnect {
            get {
                return ResourceManager.GetString("UiCommands_Disconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string UiCommands_DownloadErrorCancel {
            get {
                return ResourceManager.GetString("UiCommands_DownloadErrorCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        public static string UiCommands_DownloadErrorRetry {
            get {
                return ResourceManager.GetString("UiCommands_DownloadErrorRetry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download plug-in.
        /// </summary>
        public static string UiCommands_DownloadPlugin {
            get {
                return ResourceManager.GetString("UiCommands_DownloadPlugin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download update.
        /// </summary>
        public static string UiCommands_DownloadUpdate {
            get {
                return ResourceManager.GetString("UiCommands_DownloadUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit playlist.
        /// </summary>
        public static string UiCommands_EditPlaylist {
            get {
                return ResourceManager.GetString("UiCommands_EditPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string UiCommands_Help {
            get {
                return ResourceManager.GetString("UiCommands_Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string UiCommands_HelpButton1 {
            get {
                return ResourceManager.GetString("UiCommands_HelpButton1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Support.
        /// </summary>
        public static string UiCommands_HelpButton2 {
            get {
                return ResourceManager.GetString("UiCommands_HelpButton2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        public static string UiCommands_HelpButton3 {
            get {
                return ResourceManager.GetString("UiCommands_HelpButton3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string UiCommands_Launch {
            get {
                return ResourceManager.GetString("UiCommands_Launch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log off.
        /// </summary>
        public static string UiCommands_LogOff {
            get {
                return ResourceManager.GetString("UiCommands_LogOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log on.
        /// </summary>
        public static string UiCommands_LogOn {
            get {
                return ResourceManager.GetString("UiCommands_LogOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage stores.
        /// </summary>
        public static string UiCommands_ManageStores {
            get {
                return ResourceManager.GetString("UiCommands_ManageStores", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move.
        /// </summary>
        public static string UiCommands_MoveResource {
            get {
                return ResourceManager.GetString("UiCommands_MoveResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reconnect.
        /// </summary>
        public static string UiCommands_Reconnect {
            get {
                return ResourceManager.GetString("UiCommands_Reconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string UiCommands_Refresh {
            get {
                return ResourceManager.GetString("UiCommands_Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove playlist.
        /// </summary>
        public static string UiCommands_Removelaylist {
            get {
                return ResourceManager.GetString("UiCommands_Removelaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request.
        /// </summary>
        public static string UiCommands_Request {
            get {
                return ResourceManager.GetString("UiCommands_Request", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort.
        /// </summary>
        public static string UiCommands_SortColumn {
            get {
                return ResourceManager.GetString("UiCommands_SortColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string UiCommands_Subscribe {
            get {
                return ResourceManager.GetString("UiCommands_Subscribe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add all.
        /// </summary>
        public static string UiCommands_SubscribeAll {
            get {
                return ResourceManager.GetString("UiCommands_SubscribeAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string UiCommands_UnSubscribe {
            get {
                return ResourceManager.GetString("UiCommands_UnSubscribe", resourceCulture);
            }
        }
    }
}
