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

    public static void NoteError()
    {
      errors++;
    }

    public static void CallComplete()
    {
      if (errors > 0)
        Tracer.Misc.Error("Call completed with {0} error(s)", errors);
      errors = 0;
    }
  }
}
