using System;
using System.IO;
using System.Reflection;
using IWshRuntimeLibrary;
using Microsoft.Win32;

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

    /// <summary>
    /// Makes the program the user's default handler of the file type, through the ProgID
    /// "Dazzle.DefaultFTA" + extension whose open command runs it.
    /// </summary>
    public static void CreateDefaultFileTypeAssociation(string extension, string program)
    {
      var progId = "Dazzle.DefaultFTA" + extension;
      using (var command = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progId + @"\shell\open\command"))
        command.SetValue("", "\"" + program + "\" \"%1\"");
      using (var type = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + extension))
        type.SetValue("", progId);
    }

    /// <summary>
    /// Takes the program's handler off the file type, when it is the default one.
    /// </summary>
    public static void RemoveDefaultFileTypeAssociation(string extension)
    {
      using (var type = Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + extension, true))
      {
        var progId = type == null ? null : type.GetValue("") as string;
        if (progId != null && progId.StartsWith("Dazzle.", StringComparison.OrdinalIgnoreCase))
          type.DeleteValue("");
      }
    }
  }
}
