using System;
using System.Diagnostics;
using System.Xml;

namespace Dazzle.DB
{
  /// <summary>
  /// What a trace line is about; a line may carry several kinds.
  /// </summary>
  [Flags]
  public enum TraceKind
  {
    Log = 0x01,
    Resource = 0x02,
    Verbose = 0x04,
    Error = 0x08,
    VPN = 0x10,
    AppMonitor = 0x20,
  }

  /// <summary>
  /// The trace modules of the program, one per area.
  /// </summary>
  public class Tracer
  {
    protected Tracer()
    {
    }

    public static readonly TraceModule Misc = new TraceModule("Misc");
    public static readonly TraceModule Launch = new TraceModule("Launch");
    public static readonly TraceModule Icon = new TraceModule("Icon");
    public static readonly TraceModule DServices = new TraceModule("DServices");
    public static readonly TraceModule PNA = new TraceModule("PNA");
    public static readonly TraceModule Install = new TraceModule("Install");
    public static readonly TraceModule FTA = new TraceModule("FTA");
    public static readonly TraceModule UI = new TraceModule("UI");
    public static readonly TraceModule Controller = new TraceModule("Controller");
    public static readonly TraceModule FMD = new TraceModule("FMD");
    public static readonly TraceModule Web = new TraceModule("Web");
    public static readonly TraceModule G2M = new TraceModule("G2M");
    public static readonly TraceModule StartmenuActions = new TraceModule("StartmenuActions");
  }

  /// <summary>
  /// Writes the trace lines of one area to the trace listeners, each with the time, the module
  /// and the kind of line.
  /// </summary>
  public class TraceModule
  {
    public readonly string Name;

    public TraceModule(string name)
    {
      Name = name;
    }

    public void Trace(string format, params object[] args)
    {
      Write(TraceKind.Log, "", format, args);
    }

    public void Trace(TraceKind kind, string format, params object[] args)
    {
      Write(kind, "", format, args);
    }

    public void Trace(TraceKind kind, XmlDocument doc, string title)
    {
      Write(kind, "", "{0}: {1}", title, doc.OuterXml);
    }

    public void Error(string format, params object[] args)
    {
      Write(TraceKind.Log, "Error: ", format, args);
    }

    public void Error(Exception ex, string format, params object[] args)
    {
      Write(TraceKind.Log, "Error: ", Format(format, args) + ": " + ex);
    }

    /// <summary>
    /// A failure that ends the work it happened in.
    /// </summary>
    public void FatalError(Exception ex, string format, params object[] args)
    {
      Write(TraceKind.Log, "Fatal error: ", Format(format, args) + ": " + ex);
    }

    public void UninterestingError(Exception ex, string format, params object[] args)
    {
      Write(TraceKind.Log, "Ignored error: ", Format(format, args) + ": " + ex.Message);
    }

    public void NetworkError(Exception ex, string format, params object[] args)
    {
      Write(TraceKind.Log, "Network error: ", Format(format, args) + ": " + ex.Message);
    }

    public void AssertFailed(string format, params object[] args)
    {
      Write(TraceKind.Log, "Assert failed: ", format, args);
    }

    /// <summary>
    /// Traces the failure and hands it to the ProblemReporter as the end of the call.
    /// </summary>
    public void CallCompletedWithError(string format, params object[] args)
    {
      Error(format, args);
      ProblemReporter.NoteError();
      ProblemReporter.CallComplete();
    }

    public void CallCompletedWithError(Exception ex, string format, params object[] args)
    {
      Error(ex, format, args);
      ProblemReporter.NoteError();
      ProblemReporter.CallComplete();
    }

    /// <summary>
    /// Traces the start of a piece of work now and its end, with the time taken, on Dispose.
    /// </summary>
    public IDisposable Block(string format, params object[] args)
    {
      return Block(TraceKind.Log, format, args);
    }

    public IDisposable Block(TraceKind kind, string format, params object[] args)
    {
      var text = Format(format, args);
      Write(kind, "Enter ", text);
      return new BlockEnd(this, kind, text);
    }

    void Write(TraceKind kind, string prefix, string format, params object[] args)
    {
      System.Diagnostics.Trace.WriteLine(string.Format("{0:HH:mm:ss.fff} [{1}] {2}: {3}{4}",
        DateTime.Now, Name, kind, prefix, Format(format, args)));
    }

    static string Format(string format, object[] args)
    {
      return args == null || args.Length == 0 ? format : string.Format(format, args);
    }

    sealed class BlockEnd : IDisposable
    {
      readonly TraceModule module;
      readonly TraceKind kind;
      readonly string text;
      readonly Stopwatch watch = Stopwatch.StartNew();

      public BlockEnd(TraceModule module, TraceKind kind, string text)
      {
        this.module = module;
        this.kind = kind;
        this.text = text;
      }

      public void Dispose()
      {
        module.Write(kind, "Leave ", "{0} ({1} ms)", text, watch.ElapsedMilliseconds);
      }
    }
  }
}
