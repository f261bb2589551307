using System;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Dazzle.Logger;
using Dazzle.Model;
using Shared;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// Configures LAS telemetry for the App Monitor process.
    ///
    /// Only the primary provider is considered:
    ///   • Primary provider is an on-prem StoreFront account → networking is configured via its ServiceTickets URL
    ///   • Primary provider is a cloud account                → skipped
    ///
    /// Networking notes:
    ///   – A <see cref="libctxutilsWinDotNet.SocksHttpClient"/> is created for the
    ///     ServiceTickets URL and handed to the telemetry service.
    ///   – A <see cref="LasTelemetryAuthHttpDelegate"/> built from the store URL
    ///     is passed along with it.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static class LasTelemetryConfigurator
    {
        /// <summary>
        /// Guards the shared service, SOCKS client and ticket URL fields; ConfigureWithTicketUrl
        /// and GetOrCreateService both take it, and the nested acquire is fine because Monitor
        /// locks are re-entrant.
        /// </summary>
        private static readonly object _serviceLock = new object();
        /// <summary>
        /// One throttle per process, so every configure call checks the same persisted last-send
        /// timestamp.
        /// </summary>
        private static readonly LasTelemetrySendThrottle _throttle = new LasTelemetrySendThrottle();

        private static CtxLogFileService.Cli.ICtxTelemetryServiceCli? _telemetryService;
        private static libctxutilsWinDotNet.SocksHttpClient? _socksHttpClient;
        private static string? _configuredTicketUrl;

        // Count of App Monitor restarts due to App Protection policy activation.
        private static readonly Shared.LasAppProtectionUsage _appProtectionUsage = new Shared.LasAppProtectionUsage();

        // Owns the confirmed-upload-then-reset decision; see LasApUsageResetGate.
        private static readonly Shared.LasApUsageResetGate _apUsageGate =
            new Shared.LasApUsageResetGate(_appProtectionUsage);

        // Client identifier, resolved once per process on first use.
        private static readonly Lazy<string> _clientId = new Lazy<string>(LasTelemetryParamsBuilder.ResolveClientId);

        /// <summary>
        /// Decides whether LAS telemetry should be initialized for the given providers and
        /// configures the per-process ICtxTelemetryService accordingly.
        /// </summary>
        public static void ConfigureTelemetryForProviders(ObservableCollection<IProvider>? providers)
        {
            // The feature flag is checked before anything else, so a disabled build never touches
            // the registry or creates the service.
            if (!Config.LasTelemetryEnabled)
            {
                Tracer.Controller.Trace("[LAS_TELE] LAS telemetry is disabled via feature flag.");
                return;
            }

            if (providers == null || providers.Count == 0)
            {
                Tracer.Controller.Trace("[LAS_TELE] LAS telemetry: no providers present.");
                return;
            }

            try
            {
                // MVP: on-prem only — act solely on the primary provider.
                var primary = providers.FirstOrDefault(x => x.isPrimaryStore());
                if (primary == null)
                {
                    Tracer.Controller.Trace("[LAS_TELE] LAS telemetry: no primary store.");
                    return;
                }

                // Compared with true explicitly, so a null result (unknown account kind) is
                // treated as on-prem and continues.
                if (primary.IsCloudAccount() == true)
                {
                    Tracer.Controller.Trace("[LAS_TELE] LAS telemetry: primary store is cloud; skipping (on-prem flow only).");
                    return;
                }

                var ticketUrl = primary.ServiceTicketsUrl;
                if (string.IsNullOrEmpty(ticketUrl))
                {
                    Tracer.Controller.Trace("[LAS_TELE] LAS telemetry: primary store has no ServiceTickets URL; skipping.");
                    return;
                }

                // Telemetry is only recorded once the send interval since the last
                // successful send has passed.
                if (!_throttle.IsSendDue())
                {
                    Tracer.Controller.Trace("[LAS_TELE] LAS telemetry: within weekly window for this device; skipping.");
                    return;
                }

                ConfigureWithTicketUrl(ticketUrl, primary.ConfigURL);
            }
            catch (Exception ex)
            {
                // Configuration is best-effort: any failure is logged and swallowed so a
                // store-change callback never throws.
                Tracer.Controller.Error($"[LAS_TELE] LAS telemetry configuration error: {ex.Message}");
            }
        }

        // ---------------------------------------------------------------------
        // Internals
        // ---------------------------------------------------------------------

        private static void ConfigureWithTicketUrl(string ticketUrl, string storeUrl)
        {
            // Serialize configure calls so concurrent store-change callbacks can't recreate the
            // service/client out from under a configure already in flight.
            lock (_serviceLock)
            {
                // May return null when creation failed; the next configure call tries to create it
                // again because the field stays null.
                var service = GetOrCreateService();
                if (service == null)
                {
                    return;
                }

                var authDelegate = new LasTelemetryAuthHttpDelegate(storeUrl);

                Tracer.Controller.Trace($"[LAS_TELE] LAS telemetry: configuring networking via ServiceTickets endpoint. TicketUrl={ticketUrl}, StoreUrl={storeUrl}");

                // Must run before the call below, which reads _socksHttpClient and assumes it is
                // non-null.
                EnsureSocksHttpClient(ticketUrl);

                service.ConfigureWithTicketUrl(
                    _socksHttpClient!,
                    ticketUrl,
                    authDelegate,
                    (bool success, string? error) =>
                    {
                        // The completion may run on a library thread; exceptions are caught here
                        // so they never escape into the telemetry service.
                        try
                        {
                            if (success)
                            {
                                Tracer.Controller.Trace($"[LAS_TELE] LAS telemetry networking configured via ticket URL {ticketUrl}.");
                                // Sending only after networking is confirmed, so a failed
                                // configure never snapshots or arms the usage counter.
                                SendTelemetryEvent(service);
                            }
                            else
                            {
                                Tracer.Controller.Error($"[LAS_TELE] LAS telemetry ConfigureWithTicketUrl failed: {error ?? "unknown error"}");
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.Controller.Error($"[LAS_TELE] LAS telemetry configure completion threw: {ex.Message}");
                        }
                    });
            }
        }

        /// <summary>
        /// Subscriber for the SocksHttpClient.OnConnectionResetRequired event.
        /// </summary>
        private static void OnSocksConnectionResetRequired(object? sender, EventArgs e)
        {
            // The client is released, so EnsureSocksHttpClient creates a new one on the next
            // configure, whatever the ticket URL.
            Tracer.Controller.Trace("[LAS_TELE] SOCKS connection reset requested; a new client will be created on the next configure.");
            lock (_serviceLock)
            {
                ReleaseSocksHttpClient();
            }
        }

        private static void EnsureSocksHttpClient(string ticketUrl)
        {
            // A client is reused only for the same ticket URL, compared case-insensitively; any
            // other URL gets a fresh client.
            if (_socksHttpClient != null &&
                string.Equals(_configuredTicketUrl, ticketUrl, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Unhooks the old client's event before replacing it, so a discarded client can't keep
            // invoking the handler.
            ReleaseSocksHttpClient();

            // Wrap in LasRedactingLoggerDelegate so SOCKS credential fields are stripped
            // before they reach Tracer.
            _socksHttpClient = new libctxutilsWinDotNet.SocksHttpClient(new LasRedactingLoggerDelegate(new LasTelemetryLoggerAdapter(), null), string.Empty, ticketUrl);
            _socksHttpClient.OnConnectionResetRequired += OnSocksConnectionResetRequired;
            // Recorded after the client is built, so if the constructor throws, the next call sees
            // a null client and retries.
            _configuredTicketUrl = ticketUrl;
        }

        private static void ReleaseSocksHttpClient()
        {
            if (_socksHttpClient == null)
            {
                return;
            }

            _socksHttpClient.OnConnectionResetRequired -= OnSocksConnectionResetRequired;
            // The reference is only dropped; nothing here closes or disposes the client.
            _socksHttpClient = null;
            _configuredTicketUrl = null;
        }

        /// <summary>
        /// Returns the shared ICtxTelemetryService for this process.
        /// Lazily creates it on first call.
        /// </summary>
        private static CtxLogFileService.Cli.ICtxTelemetryServiceCli? GetOrCreateService()
        {
            lock (_serviceLock)
            {
                if (_telemetryService != null)
                {
                    return _telemetryService;
                }

                try
                {
                    // Use local app data for the telemetry queue database.
                    var localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    // Created on every first use; CreateDirectory does nothing if the folder
                    // already exists.
                    var dbDir = System.IO.Path.Combine(localAppData, "Obrotro", "Receiver", "Telemetry");
                    System.IO.Directory.CreateDirectory(dbDir);

                    // The service's upload interval and the send throttle both come from
                    // LasTelemetryUploadIntervalSeconds, so one event is queued per upload window.
                    _telemetryService = CtxLogFileService.Cli.CtxTelemetryServiceFactoryCli.CreateTelemetryService(
                        _clientId.Value,
                        new LasTelemetryLoggerAdapter(),
                        dbDir,
                        new CtxLogFileService.Cli.TelemetrySyncConfigCli { UploadIntervalSeconds = Config.LasTelemetryUploadIntervalSeconds });

                    // Receive sync lifecycle events so only the upload that succeeded clears
                    // the App-Protection usage counter.
                    _telemetryService.SetSyncObserver(OnSyncEvent);
                }
                catch (Exception ex)
                {
                    Tracer.Controller.Error($"[LAS_TELE] Failed to create LAS telemetry service: {ex.Message}");
                    // Leaves the field null so a later call retries creation instead of caching
                    // the failure.
                    _telemetryService = null;
                }

                return _telemetryService;
            }
        }

        /// <summary>
        /// Builds and sends the current LAS telemetry event. Called once the
        /// networking configuration has completed successfully.
        /// </summary>
        private static void SendTelemetryEvent(CtxLogFileService.Cli.ICtxTelemetryServiceCli service)
        {
            // Capture the shared counter now so only what was sent can be reset later.
            long apUsage = _apUsageGate.Snapshot();
            var evt = LasTelemetryParamsBuilder.BuildEvent(apUsage);

            service.SendTelemetryEvent(
                evt,
                (bool sendSuccess, string? sendError) =>
                {
                    if (sendSuccess)
                    {
                        // Writes the throttle timestamp when the event is queued, not when it is
                        // uploaded; a later upload failure does not reopen the window.
                        _throttle.MarkSent();
                        // Arm: only the apUsage covered by this event awaits upload confirmation;
                        // restarts since then keep counting.
                        _apUsageGate.Arm(apUsage);
                        Tracer.Controller.Trace("[LAS_TELE] LAS telemetry event queued for weekly upload.");
                    }
                    else
                    {
                        // No success timestamp is written, so the quiet-period throttle will
                        // not suppress the next attempt.
                        Tracer.Controller.Error($"[LAS_TELE] LAS telemetry send failed: {sendError ?? "unknown error"}");
                    }
                });
        }

        /// <summary>
        /// Observes the telemetry service's sync lifecycle and lets the reset gate
        /// clear the armed App-Protection usage once a completed sync confirms the upload.
        /// </summary>
        private static void OnSyncEvent(CtxLogFileService.Cli.SyncEventInfoCli? eventInfo)
        {
            try
            {
                if (eventInfo == null)
                {
                    return;
                }

                long appProtectionUsageResetMask = _apUsageGate.OnSyncEvent(
                    isCompletedSyncEvent: eventInfo.EventType == CtxLogFileService.Cli.SyncEventTypeCli.SyncCompleted,
                    success: eventInfo.Success,
                    recordsUploaded: eventInfo.RecordsUploaded,
                    out bool resetSucceeded);

                // Zero means this sync event cleared nothing, e.g. it was not a completed upload
                // or nothing was armed, so there is nothing to log.
                if (appProtectionUsageResetMask == 0)
                {
                    return;
                }

                if (resetSucceeded)
                {
                    Tracer.Controller.Trace($"[LAS_TELE] App-Protection usage reset after confirmed LAS upload (mask=0x{appProtectionUsageResetMask:X}).");
                }
                else
                {
                    // On failure the counter keeps its value, so the same restarts are included in
                    // the next report.
                    Tracer.Controller.Error($"[LAS_TELE] App-Protection usage reset failed (mask=0x{appProtectionUsageResetMask:X}); usage will be re-reported.");
                }
            }
            catch (Exception ex)
            {
                Tracer.Controller.Error($"[LAS_TELE] LAS telemetry sync observer error: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Logger adapter: bridges <see cref="Dazzle.Logger.Tracer"/> to
    /// <c>CtxUtilsCli.ICtxUtilsLoggerDelegateCli</c> (per-level logging interface).
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal sealed class LasTelemetryLoggerAdapter : CtxUtilsCli.ICtxUtilsLoggerDelegateCli
    {
        public void LogFatal(string fileName, string functionName, string message, uint lineNumber)
        {
            Tracer.Controller.Error($"[LAS_TELE][FATAL] {functionName}:{lineNumber} - {message}");
        }

        public void LogError(string fileName, string functionName, string message, uint lineNumber)
        {
            Tracer.Controller.Error($"[LAS_TELE] {functionName}:{lineNumber} - {message}");
        }

        public void LogWarning(string fileName, string functionName, string message, uint lineNumber)
        {
            Tracer.Controller.Trace($"[LAS_TELE][WARN] {functionName}:{lineNumber} - {message}");
        }

        public void LogInfo(string fileName, string functionName, string message, uint lineNumber)
        {
            Tracer.Controller.Trace($"[LAS_TELE] {functionName}:{lineNumber} - {message}");
        }

        public void LogVerbose(string fileName, string functionName, string message, uint lineNumber)
        {
            Tracer.Controller.Trace($"[LAS_TELE][VERBOSE] {functionName}:{lineNumber} - {message}");
        }

        public void LogAOL(string fileName, string functionName, string message, uint lineNumber)
        {
            Tracer.Controller.Trace($"[LAS_TELE][AOL] {functionName}:{lineNumber} - {message}");
        }
    }
}
