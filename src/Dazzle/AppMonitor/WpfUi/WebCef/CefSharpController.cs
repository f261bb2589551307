/*
 * Configures and starts the embedded Chromium (CEF) runtime and shuts it down again. Initialize
 * sets process-wide CefSharp flags, builds CefSettings from Config (logging, cache, locale, user
 * agent, debugging port), registers two custom URL schemes and checks that the browser subprocess
 * executable exists before calling Cef.Initialize. Every failure is logged and reported as false
 * rather than thrown. Shutdown stops CEF once browsers are no longer needed.
 */
using CefSharp;
using CefSharp.SchemeHandler;
using CefSharp.Wpf;
using Dazzle.Logger;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace Dazzle.AppMonitor.WpfUi.WebCef
{
    public static class CefSharpController
    {
        /// <summary>
        /// Returns false when the subprocess executable is missing or any step throws; otherwise
        /// returns Cef.Initialize's result. CEF can be initialized only once per process, so this
        /// must run once, before any browser is created.
        /// </summary>
        public static bool Initialize(string installPath)
        {
            try
            {
                string webStoreDirectory = Config.WebStoreDirectory;
                // The web store directory is created if missing; an existing directory is left as
                // it is.
                Directory.CreateDirectory(webStoreDirectory);

                // These global flags take effect only when set before Cef.Initialize.
                CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
                CefSharpSettings.ConcurrentTaskExecution = true;
                CefSharpSettings.LegacyJavascriptBindingEnabled = true;
                CefSharpSettings.WcfEnabled = true;
                CefSharpSettings.ShutdownOnExit = true;

                CefSettings settings = new CefSettings();
                // Verbose CEF logging only when AutoTrace is on; otherwise only errors are logged.
                settings.LogSeverity = Config.AutoTrace ? LogSeverity.Verbose : LogSeverity.Error;
                settings.LogFile = Path.Combine(Config.SelfServiceAppDataFolder, Config.CefSharpLogName);
                // Command-line switches reach CEF only when automation support is enabled.
                settings.CommandLineArgsDisabled = !Config.AutomationSupport;
                settings.Locale = CultureInfo.CurrentUICulture.ToString();
                settings.CachePath = Path.Combine(Config.SelfServiceAppDataFolder, Config.PWACacheDirectoryName);
                if (Config.UserAgentController)
                {
                    // The placeholders in Config.defaultUseragent are filled in order with the
                    // Chromium version, the CWA version and the detailed Windows version.
                    settings.UserAgent = String.Format(Config.defaultUseragent, $"Chrome/{Cef.ChromiumVersion}", $" CWA/{Config.Version}", Config.detailedWinVersion);
                    if (!String.IsNullOrEmpty(Config.CustomUserAgent))
                    { 
                        settings.UserAgent += $" UserAgent/{Config.CustomUserAgent}";
                    }
                }
                
                // register new scheme
                settings.RegisterScheme(new CefCustomScheme
                {
                    SchemeName = "https",
                    DomainName = "workspace",
                    SchemeHandlerFactory = new FolderSchemeHandlerFactory(Path.Combine(Config.AnthemInstallDirectory, "WebModules", "workspace"), "https", null, @"windows\workspace.html", FileShare.Read)
                });

                // Requests to the "ctxwinamloauth" scheme are answered by the OIDC handler
                // factory; IsSecure makes CEF treat the scheme as secure.
                settings.RegisterScheme(new CefCustomScheme
                {
                    SchemeName = "ctxwinamloauth",
                    IsSecure = true,
                    SchemeHandlerFactory = new AuthmanLite.OIDCCustomSchemeHandlerFactory()
                });


                Tracer.Web.Trace("Registering scheme to allow folder acccess to " + Config.WebStoreDirectory);

                settings.BrowserSubprocessPath = Path.Combine(installPath, Config.CefSharpBrowserProcessName);

                Tracer.Web.Trace("CefSharpBrowser executable path : " + settings.BrowserSubprocessPath);

                // A missing subprocess executable ends initialization before Cef.Initialize is
                // ever called.
                if (!File.Exists(settings.BrowserSubprocessPath))
                {
                    Tracer.Web.Error("Failed to initialize CEF. CefSharpBrowser executable path incorrect");
                    return false;
                }

                if (!String.IsNullOrWhiteSpace(Config.RemoteDebuggingPort))
                {
                    try
                    {
                        // A non-numeric or out-of-range port throws here; it is only logged, and
                        // CEF starts without remote debugging.
                        settings.RemoteDebuggingPort = Convert.ToInt32(Config.RemoteDebuggingPort);
                    }
                    catch (Exception e)
                    {
                        Tracer.Web.Trace($"Unable to get the remote debugging port for cefsharp " + e.Message);
                    }
                }

                var initStatus = Cef.Initialize(settings);
                Tracer.Web.Trace($"cef Initialize returns: {initStatus}");
                return initStatus;
            }
            catch (Exception e)
            {
                Tracer.Web.FatalError(e, "Failed to initialize CEF. Check the web folder is present. Error: {0}", e.Message);
                return false;
            }
        }
        /// <summary>
        /// Stops CEF and its subprocesses; CefSharp requires this on the thread that called
        /// Initialize.
        /// </summary>
        public static void Shutdown()
        {
            Tracer.Web.Trace("Shutting down CEF Browser process");
            Cef.Shutdown();
        }
    }
}
