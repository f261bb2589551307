using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Dazzle.DB;

namespace Dazzle.LaunchUtils
{
  /// <summary>
  /// Writes a store's ICA launch file and starts the ICA client with it.
  /// </summary>
  public static class ICALaunchUtils
  {
    static readonly Regex longCommandLine = new Regex(@"^LongCommandLine=[^\r\n]*", RegexOptions.Multiline);

    /// <summary>
    /// Writes the launch file to a new .ica file in the temporary directory, with the app's own
    /// command line as its LongCommandLine when the file has one, and returns the command line
    /// still to give the client: null once it is in the file.
    /// </summary>
    public static string GenerateLaunchFile(string filedata, string cmdline, out string icafile)
    {
      icafile = Path.Combine(Config.TempDirectory, Guid.NewGuid().ToString("N") + ".ica");
      if (cmdline != null && longCommandLine.IsMatch(filedata))
      {
        filedata = longCommandLine.Replace(filedata, "LongCommandLine=" + cmdline.Replace("$", "$$"), 1);
        cmdline = null;
      }
      File.WriteAllText(icafile, filedata);
      return cmdline;
    }

    /// <summary>
    /// Starts the ICA client with the launch file (url is where the file came from).
    /// </summary>
    public static void LaunchViaFile(string icafile, string cmdline, string url)
    {
      Tracer.Launch.Trace("Start the ICA client with {0} from {1}", icafile, url);
      Process.Start(Config.ObrotroICAPath, Utils.ToArgList(new[] { icafile }) + (cmdline == null ? "" : " " + cmdline));
    }
  }
}
