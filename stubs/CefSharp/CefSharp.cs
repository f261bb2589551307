// Stand-in for the embedded Chromium browser library (CefSharp), which no package registry here
// serves: it is a renderer. It declares the types and members that the program uses; no browser
// process is started, so no page is ever shown (see Wpf.cs).
using System;
using System.IO;

namespace CefSharp
{
  public interface IWebBrowser : IDisposable
  {
    /// <summary>
    /// Null until the underlying browser exists.
    /// </summary>
    IBrowser GetBrowser();
  }

  public interface IBrowser
  {
    bool IsDisposed { get; }
    bool IsPopup { get; }
    IBrowserHost GetHost();
    void CloseBrowser(bool forceClose);
  }

  public interface IBrowserHost
  {
    void SendKeyEvent(KeyEvent keyEvent);
  }

  public interface IFrame
  {
  }

  public interface IRequest
  {
    string Url { get; }
    string Method { get; }
  }

  /// <summary>
  /// Position and size of a new window; int.MinValue where the page gave none.
  /// </summary>
  public interface IWindowInfo
  {
    int X { get; }
    int Y { get; }
    int Width { get; }
    int Height { get; }
    void SetAsWindowless(IntPtr parentHandle);
  }

  public interface IPopupFeatures
  {
  }

  public interface IBrowserSettings
  {
  }

  public enum WindowOpenDisposition
  {
  }

  public enum CefTerminationStatus
  {
    ProcessCrashed,
    OutOfMemory,
  }

  public interface IRequestHandler
  {
    /// <summary>
    /// True cancels the navigation.
    /// </summary>
    bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
    void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status);
  }

  public interface ILifeSpanHandler
  {
    /// <summary>
    /// True cancels the pop-up; false with newBrowser set hosts it in that browser.
    /// </summary>
    bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
      WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings,
      ref bool noJavascriptAccess, out IWebBrowser newBrowser);
    void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
    bool DoClose(IWebBrowser browserControl, IBrowser browser);
    void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
  }

  public enum CefEventFlags
  {
  }

  public enum KeyType
  {
    RawKeyDown,
  }

  public enum KeyEventType
  {
    Char,
  }

  public class KeyEvent
  {
    public int WindowsKeyCode { get; set; }
    public bool FocusOnEditableField { get; set; }
    public bool IsSystemKey { get; set; }
    public KeyEventType Type { get; set; }
  }

  public interface IKeyboardHandler
  {
    /// <summary>
    /// True when the key was handled.
    /// </summary>
    bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
  }

  public enum CefMenuCommand
  {
  }

  public interface IContextMenuParams
  {
  }

  public interface IMenuModel
  {
    void Clear();
  }

  public interface IRunContextMenuCallback
  {
  }

  public interface IContextMenuHandler
  {
    void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
    bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
    void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
    bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
  }

  public class DownloadItem
  {
  }

  /// <summary>
  /// The download starts only when it is continued before the callback is disposed.
  /// </summary>
  public interface IBeforeDownloadCallback : IDisposable
  {
    bool IsDisposed { get; }
  }

  public interface IDownloadItemCallback
  {
  }

  public interface IDownloadHandler
  {
    void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
    void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
  }

  public class BindingOptions
  {
    /// <summary>
    /// Whether the bound members are seen by scripts in camel case.
    /// </summary>
    public bool CamelCaseJavascriptNames { get; set; }
  }

  public class JavascriptObjectRepository
  {
    public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
    {
    }
  }

  public interface ISchemeHandlerFactory
  {
  }

  /// <summary>
  /// An address scheme (with its domain, when given) whose requests the factory's handlers answer.
  /// </summary>
  public class CefCustomScheme
  {
    public string SchemeName { get; set; }
    public string DomainName { get; set; }
    public bool IsSecure { get; set; }
    public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
  }

  public enum LogSeverity
  {
    Verbose,
    Error,
  }

  public class CefSettings
  {
    public LogSeverity LogSeverity { get; set; }
    public string LogFile { get; set; }
    public bool CommandLineArgsDisabled { get; set; }
    public string Locale { get; set; }
    public string CachePath { get; set; }
    public string UserAgent { get; set; }
    public string BrowserSubprocessPath { get; set; }
    public int RemoteDebuggingPort { get; set; }

    public void RegisterScheme(CefCustomScheme scheme)
    {
    }
  }

  /// <summary>
  /// Process-wide options, read by Cef.Initialize.
  /// </summary>
  public static class CefSharpSettings
  {
    public static bool SubprocessExitIfParentProcessClosed { get; set; }
    public static bool ConcurrentTaskExecution { get; set; }
    public static bool LegacyJavascriptBindingEnabled { get; set; }
    public static bool WcfEnabled { get; set; }
    public static bool ShutdownOnExit { get; set; }
  }

  public static class Cef
  {
    /// <summary>
    /// No Chromium is here.
    /// </summary>
    public const string ChromiumVersion = "0.0.0.0";

    public static bool Initialize(CefSettings settings)
    {
      return true;
    }

    public static void Shutdown()
    {
    }
  }
}

namespace CefSharp.Handler
{
  /// <summary>
  /// Lets every navigation through; the program's handlers override what they decide.
  /// </summary>
  public class DefaultRequestHandler : IRequestHandler
  {
    public virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
    {
      return false;
    }

    public virtual void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
    {
    }
  }
}

namespace CefSharp.SchemeHandler
{
  public class FolderSchemeHandlerFactory : ISchemeHandlerFactory
  {
    public FolderSchemeHandlerFactory(string rootFolder, string schemeName, string hostName, string defaultPage, FileShare resourceFileShare)
    {
    }
  }
}
