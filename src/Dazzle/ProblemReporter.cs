using Dazzle.DB;

namespace Dazzle
{
  /// <summary>
  /// Collects the errors of one call (a refresh, a launch) and reports them once, when the call
  /// completes.
  /// </summary>
  public static class ProblemReporter
  {
    static int errors;
    static bool suppressed;

    /// <summary>
    /// While suppressed, CallComplete keeps the errors for the enclosing call to report, e.g. the
    /// attempts of a launch.
    /// </summary>
    public static void SuppressCallComplete()
    {
      suppressed = true;
    }

    public static void EnableCallComplete()
    {
      suppressed = false;
    }

    public static void NoteError()
    {
      errors++;
    }

    public static void CallComplete()
    {
      if (suppressed)
        return;
      if (errors > 0)
        Tracer.Misc.Error("Call completed with {0} error(s)", errors);
      errors = 0;
    }
  }
}
