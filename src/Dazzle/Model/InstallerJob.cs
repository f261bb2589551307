/*
 * Carries what one app install needs: program details, launch identifiers, content addresses,
 * registry and launcher settings, file types, a start menu entry and an OnComplete callback. A
 * nested Status enum holds the result.
 */
using System;
using System.Collections.Generic;

namespace Dazzle.Model
{
  public class InstallerJob
  {
    public bool IsInitialSubscribe;

    public string ProgramName;
    public string ProgramDescription;
    public IIcon ProgramIcon;
    public string CtxId;
    public string DisplayOrder;
    public string Publisher;
    public IList<string> ClientTypes;
    public string IDForICALaunch;
    public string IDForRadeLaunch;
    public string ContentAddress;
    public string ContentSSOAddress;
    public IResource Resource;
    public string AddRemoveProgramsRegistryKey;
    public bool StartVPN;
    public string StorefrontAddress;
    public string regLauncherKey;
    public string regLauncherValue;
    public string LauncherProgram;
    public Action OnComplete;

    /// <summary>
    /// The collection fields start as empty lists so callers can add to them directly, while the
    /// other fields start null or false.
    /// </summary>
    public IList<FileType> FileTypes = new List<FileType>();
    public StartMenuEntry StartMenuEntry = new StartMenuEntry();
    public IList<string> LauncherProgramArgs = new List<string>();
    public IList<string> FilesToUninstall = new List<string>();
    public IList<KeyValuePair<string, object>> RegPropertiesToAdd = new List<KeyValuePair<string, object>>();

    public override string ToString()
    {
      // Traces and lists show the job by its CtxId, which is null until set.
      return CtxId;
    }

    /// <summary>
    /// Aliases share values, so Success equals Installed_NoDownload and Failure equals Error, and a
    /// switch cannot list both names of one value.
    /// </summary>
    public enum Status
    {
      Cancel = 0,
      Error = 1,
      Installed_NoDownload = 2,
      Installed_DownloadRequired = 3,
      LaunchNotInstall = 4,
      NotApplicable = 5,
      SubscribeFailedInstallSucceeded = 6,

      // The names that the app installers (IAppInstaller) give the same results.
      Success = Installed_NoDownload,
      Pending = Installed_DownloadRequired,
      Failure = Error,
      NOT_AVAILABLE = NotApplicable,
    }
  }
}
