// Stand-in for the analytics services that launch failures are reported to, which are not
// available here: it appends each event, with the time, to the file Analytics.log of the program's
// temporary folder (Config.TempDirectory).
using System;
using System.Collections.Generic;
using System.IO;
using Dazzle.Launcher;
using Dazzle.Launcher.Models;
using Dazzle.Model;

namespace Dazzle.BaseClassLibrary.SessionLaunchEvent
{
  internal class AnalyticsEventSender
  {
    public static readonly AnalyticsEventSender Instance = new AnalyticsEventSender();

    public void SendLaunchFailureEventsToGA(List<LaunchResult> results)
    {
      Record("GA launch failure " + string.Join(",", results));
    }

    public void SendLaunchFailureEventsToCAS(List<LaunchResult> results, IProvider store, LaunchContext context, IResource resource)
    {
      Record(string.Format("CAS launch failure {0} app={1} store={2} transaction={3} commandLine={4}",
        string.Join(",", results), context.ObrotroId ?? resource.RID, store == null ? "" : store.ID, context.TransactionId, context.AppCommandLine));
    }

    void Record(string line)
    {
      lock (this)
      {
        File.AppendAllText(Path.Combine(Config.TempDirectory, "Analytics.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, line, Environment.NewLine));
      }
    }
  }
}
