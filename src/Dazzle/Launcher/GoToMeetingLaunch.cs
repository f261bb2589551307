/*
 * Starts the meeting client's start executable with a given command line and reports Success or
 * Error. Launch first resolves the executable path from the uninstall entry read through
 * GoToMeetingRegistrySettings. When an active version is recorded, the path's last folder is
 * replaced by that version number, and the file must exist. A failure at any step yields Error.
 */
using System;

namespace Dazzle.Launcher
{
  #region Usings

  using System.IO;

  using Dazzle.LaunchUtils;

  #endregion

  public static class GoToMeetingLaunch
  {
    #region Constants

    private const string GO_TO_MEETING_EXECUTABLE = "g2mstart.exe";

    #endregion

    #region Methods

    internal static LaunchResult Launch(string cmdline)
    {
      var goToMeetingFilename =  GetGoToMeetingExecutableFilename();
      if (goToMeetingFilename == null) return LaunchResult.Error;

      if (!TryRunExecutable(goToMeetingFilename, cmdline)) return LaunchResult.Error;
      return LaunchResult.Success;
    }

    private static string GetGoToMeetingExecutableFilename()
    {
      try
      {
       var programDirectory = GetGoToMeetingDirectory();
       var filename         = Path.Combine(programDirectory, GO_TO_MEETING_EXECUTABLE);
       // Returning null for a missing file makes Launch report Error, so Process.Start is never
       // called with a path that is not there.
       return File.Exists(filename) ? filename : null;
      }
      catch (Exception exception)
      {
        DB.Tracer.Launch.Error(exception, "Error while finding GTM executable name");
        return null;
      }
    }

    private static string GetGoToMeetingDirectory()
    {
      string cachedProgramDirectory = GetCachedGoToMeetingExecutableDirectory();
      if (cachedProgramDirectory == null) return null;
      return UpdateVersionInGoToMeetingDirectory(cachedProgramDirectory);
    }

    private static string GetCachedGoToMeetingExecutableDirectory()
    {
      var programData = GoToMeetingRegistrySettings.GetUninstallProgram();
      // A missing uninstall entry or an empty parsed filename leaves no directory to build on, and
      // the null travels up to a null filename.
      if (programData == null || string.IsNullOrEmpty(programData.Filename)) return null;
      return Utils.DirectoryNameFromFilePath(programData.Filename);
    }

    private static string UpdateVersionInGoToMeetingDirectory(string programdirectory)
    {
      var version = GoToMeetingRegistrySettings.GetActiveVersion();
      if (IsVersionLookUpFailed(version)) return programdirectory;
      // Replaces the last folder with the version number. A cached directory ending in \1200 with
      // an active version of 1350 gives a directory ending in \1350.
      return Path.Combine(Utils.DirectoryNameFromFilePath(programdirectory), version.ToString());
    }

    private static bool IsVersionLookUpFailed(int version)
    {
      return version == 0;
    }

    private static bool TryRunExecutable(string goToMeetingFilename, string cmdline)
    {
      DB.Tracer.Launch.Trace("Start GotoMeeting at {0}", goToMeetingFilename);
      try
      {
        System.Diagnostics.Process p = System.Diagnostics.Process.Start(goToMeetingFilename, cmdline);
        return p != null;
      }
      catch (Exception exception)
      {
        DB.Tracer.Launch.Error(exception, "Failed to launch");
      }

      return false;
    }

    #endregion
  }
}
