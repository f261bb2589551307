using System;
using System.Diagnostics;
using Dazzle.DB;

namespace Dazzle
{
  /// <summary>
  /// Writes what an administrator should see to the Windows Application event log, and traces it.
  /// </summary>
  public static class Log
  {
    public static void Write(EventLogEntryType type, string format, params object[] args)
    {
      var text = string.Format(format, args);
      Tracer.Misc.Trace("{0}: {1}", type, text);
      try
      {
        EventLog.WriteEntry("Application", "Dazzle: " + text, type);
      }
      catch (Exception ex)
      {
        Tracer.Misc.UninterestingError(ex, "Cannot write to the event log");
      }
    }
  }
}
