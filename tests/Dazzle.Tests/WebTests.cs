using System;
using System.IO;
using Dazzle.AppMonitor;
using Dazzle.AppMonitor.WpfUi.Web;
using Dazzle.AppMonitor.WpfUi.Web.Handlers;
using CefSharp;
using Xunit;
using Scheme = Dazzle.AppMonitor.WpfUi.Web.UrlHelper.SchemeReturnValues;

namespace Dazzle.Tests
{
  /// <summary>
  /// The store page's rules. UrlHelper reads the program's folders once, at its first use, so each
  /// test sets them first.
  /// </summary>
  public sealed class WebTests : IDisposable
  {
    readonly Settings settings = new Settings()
      .Set("AnthemInstallDirectory", @"C:\Program Files\Obrotro\Dazzle")
      .Set("AnthemLocalStoreDirectory", @"C:\Users\Ann\AppData\Local\Obrotro\Dazzle");

    public void Dispose()
    {
      settings.Dispose();
    }

    /// <summary>
    /// Supplies the handler with only a URL and a fixed GET method.
    /// </summary>
    class Request : IRequest
    {
      public string Url { get; set; }
      public string Method => "GET";
    }

    [Fact]
    public void UrlsAreSortedByScheme()
    {
      // The spaces around the URL don't stop it from being sorted as HTTP.
      Assert.Equal(Scheme.SCHEME_HTTP, UrlHelper.ValidateUrlScheme(" https://store.example/apps "));
      Assert.Equal(Scheme.SCHEME_WHITELISTED, UrlHelper.ValidateUrlScheme("mailto:help@store.example"));
      Assert.Equal(Scheme.SCHEME_ABOUT, UrlHelper.ValidateUrlScheme("about:blank"));
      Assert.Equal(Scheme.SCHEME_WHITELISTEDFILE, UrlHelper.ValidateUrlScheme("file:///C:/Program%20Files/Obrotro/Dazzle/WebModules/page.html"));
      Assert.Equal(Scheme.SCHEME_WHITELISTEDFILE, UrlHelper.ValidateUrlScheme("file:///C:/Users/Ann/AppData/Local/Obrotro/Dazzle/WebStore/icon.png"));
      // A folder whose name only begins with the program's is outside it.
      Assert.Equal(Scheme.SCHEME_DENIED, UrlHelper.ValidateUrlScheme("file:///C:/Program%20Files/Obrotro/Dazzle2/page.html"));
      Assert.Equal(Scheme.SCHEME_DENIED, UrlHelper.ValidateUrlScheme("javascript:alert(1)"));
      // A relative path has no scheme, so it is denied.
      Assert.Equal(Scheme.SCHEME_DENIED, UrlHelper.ValidateUrlScheme("apps/page.html"));
    }

    [Fact]
    public void ThePageNavigatesOnlyToPagesAndTheProgramsFiles()
    {
      IRequestHandler handler = new RequestHandler();
      // A true result means the navigation was cancelled; the browser, frame and first argument
      // are null, and the last two flags are true and false.
      Func<string, bool> cancelled = url => handler.OnBeforeBrowse(null, null, null, new Request { Url = url }, true, false);

      Assert.False(cancelled("https://store.example/apps"));
      Assert.False(cancelled("file:///C:/Program%20Files/Obrotro/Dazzle/WebModules/page.html"));
      // Mail addresses go to the system's handler, never into the page.
      Assert.True(cancelled("mailto:help@store.example"));
      Assert.True(cancelled("javascript:alert(1)"));
    }

    [Fact]
    public void RecentFilesTakeTheIconOfTheirExtension()
    {
      // Config takes the install folder from the settings above, so the expected icons sit under
      // it.
      var icons = Path.Combine(Config.AnthemInstallDirectory, "JumplistFilesIcons");

      Assert.Equal(Path.Combine(icons, "word.ico"), JumplistStartmenuIcons.IconPathForRecentFiles(@"C:\Docs\report.docx"));
      // An extension of two groups takes the later one; extensions are matched in any case.
      Assert.Equal(Path.Combine(icons, "text.ico"), JumplistStartmenuIcons.IconPathForRecentFiles("notes.xml"));
      Assert.Equal(Path.Combine(icons, "pdf.ico"), JumplistStartmenuIcons.IconPathForRecentFiles("scan.PDF"));
      // A path without an extension is given the folder icon.
      Assert.Equal(Path.Combine(icons, "folder.ico"), JumplistStartmenuIcons.IconPathForRecentFiles(@"C:\Docs\Reports"));
      // A name holding a NUL character gives an empty string instead of throwing.
      Assert.Equal("", JumplistStartmenuIcons.IconPathForRecentFiles("bad\0name.txt"));
    }
  }
}
