/*
 * Reads the meeting client's per-user registry data: the ActiveVersion value and the uninstall
 * entry's UninstallString. GetUninstallProgram turns that string into an ExecutableData whose
 * Filename is the uninstaller path and whose arguments include /silent. It returns null when the
 * key or the value is absent. Each lookup opens and disposes its own key under HKEY_CURRENT_USER,
 * so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dazzle.LaunchUtils;
using Microsoft.Win32;

namespace Dazzle.Launcher
{
  public static class GoToMeetingRegistrySettings
  {
    #region Constants

    private const string GO_TO_MEETING_INSTALL_REGISTRY_KEY = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\GoToMeeting";
    private const string GO_TO_MEETING_REGISTRY_KEY         = @"Software\Obrotro\GotoMeeting";

    private const string GO_TO_MEETING_ACTIVE_VERSION_REG_VALUE_NAME = "ActiveVersion";

    #endregion Constants

    #region Methods

    public static int GetActiveVersion()
    {
      var version = 0;
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GO_TO_MEETING_REGISTRY_KEY))
      {
        if (key != null)
        {
          // A missing value defaults to 0, which callers treat as a failed lookup. A value stored
          // as anything but a DWORD makes the cast throw.
          version = (int)key.GetValue(GO_TO_MEETING_ACTIVE_VERSION_REG_VALUE_NAME, 0);
          DB.Tracer.Launch.Trace("Looked for ActiveVersion of GTM from reg  {0}", version);
        }
      }

      return version;
    }
    public static bool IsGoToMeetingExecutableInstalled()
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GO_TO_MEETING_INSTALL_REGISTRY_KEY))
        return key != null;
    }

    public static ExecutableData GetUninstallProgram()
    {
      var uninstallString = GetUninstallString();
      if (uninstallString != null) return ParseUninstallString(uninstallString);
      return null;
    }

    private static string GetUninstallString()
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GO_TO_MEETING_INSTALL_REGISTRY_KEY))
      {
        if (key == null) return null;
        // A value that is not a string comes back as null, the same as an absent one.
        return key.GetValue("UninstallString") as string;
      }
    }

    private static ExecutableData ParseUninstallString(string uninstallString)
    {
      var arguments = new List<string>(Utils.Tokenize(uninstallString));

      if (arguments.Count > 1)
      {
        var executeWithPath = arguments[0] + " " + arguments[1];
        if (File.Exists(executeWithPath))
        {
          arguments[0] = executeWithPath;
          arguments.RemoveAt(1);
        }
      }

      // Runs after the two-token merge, so it catches a path with two spaces, whose two-token join
      // does not exist.
      if (arguments.Count > 2)
      {
        var executeWithPath = arguments[0] + " " + arguments[1] + " " + arguments[2];
        if (File.Exists(executeWithPath))
        {
          arguments[0] = executeWithPath;
          arguments.RemoveAt(1);
          arguments.RemoveAt(1);
        }
      }

      var executable = arguments[0];
      arguments.RemoveAt(0);

      if (!arguments.Contains("/silent")) arguments.Add("/silent");

      DB.Tracer.Launch.Trace("UninstallString: {0}", uninstallString);
      DB.Tracer.Launch.Trace("Parsed uninstall exec: {0}", executable);

      return new ExecutableData { ArgumentList = arguments, Filename = executable };
    }

    #endregion
  }

  public class ExecutableData
  {
    #region Properties

    public string Filename { get; set; }
    public IList<string> ArgumentList { get; set; }

    #endregion

    #region Methods

    public string GetArgumentString()
    {
      return Utils.ToArgList(ArgumentList);
    }

    #endregion
  }
}
