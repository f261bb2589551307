/*
 * Declares the web UI browser host as the rest of the UI sees it. This covers navigation, view and
 * login flags, the offline cache, coordination with native refresh, and window opening. It also
 * carries the full MSHTML IDocHostUIHandler method set, each method returning its HRESULT as a
 * uint, so an implementation can host the embedded browser control.
 */
using Dazzle.BaseClassLibrary;
using Dazzle.Model;
using System;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Runtime.InteropServices.ComTypes;
using Dazzle.BaseClassLibrary.Net;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using View = Dazzle.BaseClassLibrary.View;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// Two ways a cancel can end: close the window, or only cancel.
    /// </summary>
    public enum CancelOptions
    {
        CloseWindow,
        Cancel
    }
    public interface IWebControl
    {
        View CurrentView { get; set; }
        bool SkipSessionReconnect { get; set; }
        bool ExplicitLogOn { get; set; }
        bool SwitchtoUIOnFastConnectLogin { get; set; }
        IWritableGlobalState MainState { get; }
        IProvider Provider { get; set; }
        WpfAppPicker WpfAppPickerWindow { get; }
        OfflineWebCache OfflineCache { get; set; }

        void BrowserNavigate(System.Uri uri);
        /// <summary>
        /// This overload also passes a Cookie with the navigation.
        /// </summary>
        void BrowserNavigate(System.Uri uri, Cookie cookie);

        /// <summary>
        /// Its signature matches the WPF Navigated event handler (object, NavigationEventArgs), so
        /// it can be subscribed directly.
        /// </summary>
        void Browser_Navigated(object sender, NavigationEventArgs e);

        bool IsCurrentUriAboutBlankOrNull();

        bool CancelCloseWindow();

        void CloseWebUIViewBrowser();

        uint EnableModeless(bool fEnable);

        void FileDownload(string strDownloadURL, string filename, long bytes_total, string requestCookie);

        uint FilterDataObject(IDataObject pDO, out IDataObject ppDORet);

        uint GetDropTarget(object pDropTarget, out object ppDropTarget);

        /// <summary>
        /// In IDocHostUIHandler this supplies the object that page script reaches as
        /// window.external.
        /// </summary>
        uint GetExternal(out Object ppDispatch);

        /// <summary>
        /// The structure is passed by ref so the host fills in its DOCHOSTUIINFO for the browser.
        /// </summary>
        uint GetHostInfo(ref IENativeMethods.DOCHOSTUIINFO info);

        uint GetOptionKeyPath(string[] pbstrKey, int dw);

        uint HideUI();

        void InitializeComponent();

        bool isCloudAccount();

        void MenuItem_GotKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e);

        void MenuItem_LostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e);

        uint OnDocWindowActivate(bool fActivate);

        uint OnFrameWindowActivate(bool fActivate);

        void ResetTimer();

        uint ResizeBorder(IENativeMethods.COMRECT rect, Object doc, bool fFrameWindow);

        uint ShowContextMenu(int dwID, IENativeMethods.POINT pt, Object pcmdtReserved, Object pdispReserved);

        uint ShowUI(int dwID, object activeObject, object commandTarget, object frame, object doc);

        uint TranslateAccelerator(ref Message msg, ref Guid group, int nCmdID);

        uint TranslateUrl(int dwTranslate, string strURLIn, out string pstrURLOut);

        uint UpdateUI();

        /// <summary>
        /// Paired with NoteWebUIInSyncWithNativeRefresh. Its result fits the webUIOutOfSync
        /// argument of IProviderWebControl.VerifyRefreshStateAndUpdateCacheFile.
        /// </summary>
        bool WebUIIsOutOfSyncWithNativeRefresh();

        void InvokeNoteUsernameAction(string username);

        void GoOnlineComplete(string status);

        void ReloadWebPage();

        void NoteWebUIInSyncWithNativeRefresh();

        /// <summary>
        /// skipSessionReconnect defaults to false. A separate SkipSessionReconnect property also
        /// exists on this interface.
        /// </summary>
        void InvokeRefresh(bool skipSessionReconnect = false);

        /// <summary>
        /// Takes the same url, param and callback id shape as IWebUICallbacks.openWindow, which the
        /// web UI calls.
        /// </summary>
        void OpenWindow(string url, string param, string callBackId);

        void ResetWebRootIfPresent();

        bool WebControlLoaded { get; }
    }
}
