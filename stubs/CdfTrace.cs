// Stand-in for CdfTrace, the tracing library of the control panel (007), which is not available
// here. It appends each trace line, with the time and the component's GUID, to the file
// <temp>\<component>.cdf.log.
using System;
using System.IO;

public class CdfTrace
{
  readonly Guid component;
  public readonly string FileName;

  public CdfTrace(Guid component, string name)
  {
    this.component = component;
    FileName = Path.Combine(Path.GetTempPath(), name + ".cdf.log");
  }

  public void TraceMsg(string format, params object[] args)
  {
    TraceMsg(string.Format(format, args));
  }

  public void TraceMsg(string message)
  {
    lock (this)
    {
      File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {{{1}}} {2}{3}",
        DateTime.Now, component, message, Environment.NewLine));
    }
  }
}
