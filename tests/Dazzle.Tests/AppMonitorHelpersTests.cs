/*
 * Tests helpers for network location, telemetry throttling, start menu action entries, application
 * JSON and remedy handling. Several results are checked by reading back the lines that
 * ReceiverShim writes to the log named in RECEIVER_SHIM_LOG. Each test instance gets its own
 * temporary directory for that log and for the TempDirectory setting. Dispose removes the
 * directory and the telemetry registry key, so no test sees another's files or stored timestamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dazzle.AppMonitor;
using Dazzle.AppMonitor.Helper;
using Dazzle.BaseClassLibrary.Shims;
using Dazzle.Remedy;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dazzle.Tests
{
  /// <summary>
  /// The helpers of the UI part (006) that name no WPF type, with the stand-in ReceiverShim
  /// library, whose records are read back.
  /// </summary>
  public class AppMonitorHelpersTests : IDisposable
  {
    /// <summary>
    /// The GUID in the name keeps every instance's directory separate, and xUnit builds one
    /// instance per test.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dazzle-test-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly Settings settings = new Settings();
    readonly string shimLog;

    public AppMonitorHelpersTests()
    {
      shimLog = Path.Combine(dir, "ReceiverShim.log");
      // This is set in the constructor, before any test body runs, so the shim's lines for this
      // test land in this directory's log.
      Environment.SetEnvironmentVariable("RECEIVER_SHIM_LOG", shimLog);
      // MalformedRemediesEndInLaunchFailed reads Analytics.log from this same directory.
      settings.Set("TempDirectory", dir);
    }

    public void Dispose()
    {
      settings.Dispose();
      Directory.Delete(dir, true);
      // The false argument keeps this from throwing when a test never wrote the key.
      Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obrotro\Dazzle\Telemetry", false);
    }

    [Fact]
    public void NetworkLocationIsTheReceiversOrUnknown()
    {
      // Both sides are cast to int because Launcher.NetworkLocation and NetworkLocation are
      // different enum types, so they are compared by their numbers.
      Assert.Equal((int)Launcher.NetworkLocation.NetworkLocationLAN,
        (int)NetworkLocationHandler.GetNetworkLocationStatus("http://127.0.0.1:8080/Obrotro/PNAgent/config.xml"));

      // The receiver knows no location of an address without a host: twenty tries, two seconds apart.
      Assert.Equal(NetworkLocation.Unknown, NetworkLocationHandler.GetNetworkLocationStatus(""));
      Assert.Equal(20, File.ReadAllLines(shimLog).Count(line => line.StartsWith("location ") && line.EndsWith(" none")));
    }

    [Fact]
    public void TelemetryIsDueOncePerInterval()
    {
      // The clock lambda captures this variable, so reassigning now later moves the throttle's
      // time without building a new throttle.
      var now = new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc);
      var store = new RegistryLasTelemetryTimestampStore();
      var throttle = new LasTelemetrySendThrottle(store, () => now, TimeSpan.FromDays(7));

      // No timestamp has been stored yet, so a send is due.
      Assert.True(throttle.IsSendDue());
      throttle.MarkSent();
      Assert.False(throttle.IsSendDue());
      // Exactly seven days after MarkSent a send is due again, so reaching the interval counts as
      // due.
      now = now.AddDays(7);
      Assert.True(throttle.IsSendDue());

      // A stored value that is not a time makes a send due rather than blocking it.
      store.Write("last Tuesday");
      Assert.True(throttle.IsSendDue());
    }

    /// <summary>
    /// Keeps the trace lines of the program.
    /// </summary>
    class TraceLines : TraceListener
    {
      /// <summary>
      /// The list is locked because WriteLine runs on whatever thread traces, while the test reads
      /// it from its own thread.
      /// </summary>
      readonly List<string> lines = new List<string>();

      /// <summary>
      /// Partial writes are ignored; only whole lines are kept and searched.
      /// </summary>
      public override void Write(string message) { }

      public override void WriteLine(string message)
      {
        lock (lines)
          lines.Add(message);
      }

      public string[] Matching(string text)
      {
        lock (lines)
          return lines.Where(line => line.Contains(text)).ToArray();
      }
    }

    [Fact]
    public void StartMenuActionsMakeAnEntryPerGoodAction()
    {
      var trace = new TraceLines();
      Trace.Listeners.Add(trace);
      try
      {
        // The third action's serviceName climbs out of the actions folder, which checks that no
        // folder is made outside it.
        new StartMenuActions().PopulateActions(JObject.Parse(@"{ ""payload"": { ""actions"": [
          { ""id"": ""1"", ""name"": ""New mail"", ""serviceName"": ""Mail"", ""iconUrl"": ""http://127.0.0.1:1/mail.svg"" },
          { ""id"": ""2"", ""name"": ""Book a room"", ""serviceName"": ""Rooms"" },
          { ""id"": ""3"", ""name"": ""Escape"", ""serviceName"": ""../Outside"" } ] } }"));

        // Here no shell makes shortcuts, so each action is traced; the escaping one before its folder is made.
        for (int i = 0; i < 100 && trace.Matching("shortcut failed").Length < 3; i++)
          Thread.Sleep(100);
        // The loop above polls for up to 100 × 100 ms, about ten seconds, because the three
        // failure lines arrive after PopulateActions returns.
        Assert.Equal(3, trace.Matching("shortcut failed").Length);
        var folder = StartMenuActions.StartMenuProgramsPathActions;
        // Only the two good services get folders; the escaping action leaves none.
        Assert.Equal(new[] { "Mail", "Rooms" }, Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n));
        Assert.False(Directory.Exists(Path.Combine(folder, "..", "Outside")));
      }
      finally
      {
        Trace.Listeners.Remove(trace);
        // Both calls are in finally, so they run even when an assertion fails.
        StartMenuActions.Clear();
      }
    }

    [Fact]
    public void AProtectedApplicationWithoutAPathLeavesItOutOfTheJson()
    {
      // An unset FilePath is left out of the JSON rather than written as null.
      Assert.DoesNotContain("FilePath", JsonConvert.SerializeObject(new ApplicationProperties { Signature = "AB12" }));
    }

    [Fact]
    public void MalformedRemediesEndInLaunchFailed()
    {
      // Input that is not JSON and a remedy with no application both go the same way; the second
      // argument is the identifier expected in the shim's error lines.
      RemedyHandler.ProcessRemedyDetails("not json", "t-malformed");
      RemedyHandler.ProcessRemedyDetails(@"{ ""remedyType"": ""RestartCWA"" }", "t-noapp");

      // Each bad remedy gives exactly one shim error line carrying its identifier and the
      // restart-failed text, plus one launch failure line in Analytics.log.
      Assert.Equal(new[] { "error t-malformed " + CommonResource.RestartFailed, "error t-noapp " + CommonResource.RestartFailed },
        File.ReadAllLines(shimLog).Where(line => line.StartsWith("error ")));
      Assert.Equal(2, File.ReadAllLines(Path.Combine(dir, "Analytics.log")).Count(line => line.EndsWith("GA launch failure EC_APP_LAUNCH_FAILED")));
    }
  }
}
