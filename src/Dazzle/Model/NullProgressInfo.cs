/*
 * A do-nothing IProgressInfo that reports no job, zero percent, never in progress and no error,
 * and ignores every command. The constructor is private, so it is reached only through the shared
 * Singleton.
 */
using System.Xml;
using Dazzle.BaseClassLibrary;

namespace Dazzle.Model
{
  public class NullProgressInfo : ObservableBase,
    IProgressInfo,
    IDbDump
  {
    private static readonly IProgressInfo Instance = new NullProgressInfo();

    private NullProgressInfo()
    {
    }

    public static IProgressInfo Singleton
    {
      get { return Instance; }
    }

    public JobType Job
    {
      get { return JobType.None; }
    }

    public double Percentage
    {
      get { return 0.0; }
    }

    public bool InProgress
    {
      get { return false; }
    }

    public ProgressErrorType ErrorType
    {
      get { return ProgressErrorType.None; }
    }

    public void CancelAllErrors()
    {
    }

    public void CancelAllErrorsStatusOnly()
    {
    }

    public void Retry()
    {
    }

    public void Cancel()
    {
    }

    public override void DbDumpChild(XmlElement parent, string options)
    {
      // Adds a NullProgressInfo child under parent and lets the inherited DbDumpSelf fill it.
      var self = parent.AppendChild("NullProgressInfo");
      DbDumpSelf(self, options);
    }
  }
}
