using System;
using System.IO;
using System.Reflection;
using IWshRuntimeLibrary;

namespace Dazzle.Install.Env
{
  public static class InstallUtils
  {
    /// <summary>
    /// Makes the shortcut "name.lnk" in the folder of the Programs menu (created when missing)
    /// through the Windows shell, and returns its path.
    /// </summary>
    public static string AddStartMenuShortcut(string folder, string name, string target, string arguments, string iconFile)
    {
      var directory = Path.Combine(Config.ProgramsDirectory, folder ?? "");
      Directory.CreateDirectory(directory);
      var path = Path.Combine(directory, name + ".lnk");
      var shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
      var shortcut = (IWshShortcut)shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { path });
      shortcut.TargetPath = target;
      shortcut.Arguments = arguments ?? "";
      if (iconFile != null)
        shortcut.IconLocation = iconFile;
      shortcut.Save();
      return path;
    }
  }
}
