// Stand-in for CefSharp's WPF control (see CefSharp.cs): it shows nothing, as no Chromium browser
// is created behind it.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
  public class ChromiumWebBrowser : Control, IWebBrowser
  {
    public IContextMenuHandler MenuHandler { get; set; }
    public IRequestHandler RequestHandler { get; set; }
    public IKeyboardHandler KeyboardHandler { get; set; }
    public ILifeSpanHandler LifeSpanHandler { get; set; }
    public IDownloadHandler DownloadHandler { get; set; }

    public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

    public string Address { get; set; }

    /// <summary>
    /// Whether the browser behind the control exists: never here, so IsBrowserInitializedChanged
    /// is not raised.
    /// </summary>
    public bool IsBrowserInitialized => false;

    public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

    public event DependencyPropertyChangedEventHandler TitleChanged;

    public void Load(string url)
    {
    }

    public void Reload()
    {
    }

    /// <summary>
    /// Runs a script in the page; with no page, nothing runs.
    /// </summary>
    public void EvaluateScriptAsync(string script, object[] args)
    {
    }

    public IBrowser GetBrowser()
    {
      return null;
    }

    /// <summary>
    /// Makes the control the host of a pop-up's browser, which the page then creates.
    /// </summary>
    public void SetAsPopup()
    {
    }

    public void Dispose()
    {
    }
  }
}
