// Stand-in for the native session manager of the ICA client, which is not available here. With no
// client sessions on this machine, disconnecting or logging off all of them always succeeds.
using Dazzle.DB;

namespace Dazzle.LaunchUtils
{
  public static class CCM
  {
    /// <summary>
    /// 0 on success, as the native call returns.
    /// </summary>
    public static int DisconnectAllSessions(string icaClientPath)
    {
      Tracer.Launch.Trace("CCM: disconnect all sessions of {0}", icaClientPath);
      return 0;
    }

    public static int LogoffAllSessions(string icaClientPath)
    {
      Tracer.Launch.Trace("CCM: log off all sessions of {0}", icaClientPath);
      return 0;
    }
  }
}
