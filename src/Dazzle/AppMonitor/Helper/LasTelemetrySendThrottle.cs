/*
 * Rate-limits telemetry sends by keeping the UTC time of the last successful send as a round-trip
 * ISO string and comparing elapsed time with an interval. IsSendDue reads that stamp through the
 * store, MarkSent writes the current time after a send succeeds, and the registry store keeps it
 * under the current user's hive.
 */
using System;
using System.Globalization;
using Dazzle.Logger;
using Microsoft.Win32;

namespace Dazzle.AppMonitor.Helper
{
    /// <summary>
    /// Throttles App Monitor LAS telemetry to once per send interval.
    /// Only a successful send records the time; AppMonitor restarts before that
    /// threshold do not enqueue another event.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal sealed class LasTelemetrySendThrottle
    {
        private static readonly TimeSpan DefaultSendInterval = TimeSpan.FromDays(7);

        private readonly ILasTelemetryTimestampStore _store;
        private readonly Func<DateTime> _utcNow;
        private readonly TimeSpan _sendInterval;

        internal LasTelemetrySendThrottle()
            : this(new RegistryLasTelemetryTimestampStore(), () => DateTime.UtcNow, TimeSpan.FromSeconds(Config.LasTelemetryUploadIntervalSeconds))
        {
        }

        /// <summary>
        /// Store and clock are injectable, and a null interval falls back to seven days.
        /// </summary>
        internal LasTelemetrySendThrottle(ILasTelemetryTimestampStore store, Func<DateTime> utcNow, TimeSpan? sendInterval = null)
        {
            _store = store;
            _utcNow = utcNow;
            _sendInterval = sendInterval ?? DefaultSendInterval;
        }

        internal bool IsSendDue()
        {
            try
            {
                var raw = _store.Read();
                if (string.IsNullOrEmpty(raw))
                {
                    return true;
                }

                // RoundtripKind keeps the UTC kind written by the "o" format, so the subtraction
                // compares UTC with UTC; a stamp of day 0 noon against day 7 noon with a seven-day
                // interval is exactly due.
                if (!DateTime.TryParse(raw, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var last))
                {
                    return true;
                }

                return _utcNow() - last >= _sendInterval;
            }
            catch (Exception ex)
            {
                Tracer.Controller.Error($"[LAS_TELE] LAS telemetry throttle read failed: {ex.Message}");
                // A missing or unparseable stamp allows a send, but a read error blocks it.
                return false;
            }
        }

        internal void MarkSent()
        {
            try
            {
                _store.Write(_utcNow().ToString("o", CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                Tracer.Controller.Error($"[LAS_TELE] LAS telemetry throttle write failed: {ex.Message}");
            }
        }
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal sealed class RegistryLasTelemetryTimestampStore : ILasTelemetryTimestampStore
    {
        public string? Read()
        {
            // A missing key or value, or a non-string value, yields null, which IsSendDue treats
            // as due.
            return Registry.GetValue("HKEY_CURRENT_USER\\Software\\Obrotro\\Dazzle\\Telemetry", "LasTelemetryLastSuccessfulSendTime", null) as string;
        }

        public void Write(string isoTimestamp)
        {
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Obrotro\\Dazzle\\Telemetry", "LasTelemetryLastSuccessfulSendTime", isoTimestamp);
        }
    }
}
