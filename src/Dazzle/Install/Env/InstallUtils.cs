using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Dazzle.Install.Env
{
  /// <summary>
  /// What CreateLauncherExe made: the launcher program.
  /// </summary>
  public class LauncherFileList
  {
    public string ExePath;
  }

  public static class InstallUtils
  {
    /// <summary>
    /// The key under HKEY_CURRENT_USER where the launchers that the program makes are recorded.
    /// </summary>
    public const string LauncherKeyPath = Config.RegistryKeyPath + @"\Launcher";

    /// <summary>
    /// Makes the shortcut "name.lnk" in the folder of the Programs menu (created when missing), or
    /// of the Programs menu of all users, and returns its path.
    /// </summary>
    public static string AddStartMenuShortcut(string folder, string name, string target, string arguments, string iconFile,
      string description = null, bool allUsers = false)
    {
      var programs = allUsers ? Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) : Config.ProgramsDirectory;
      var directory = Path.Combine(programs, folder ?? "");
      Directory.CreateDirectory(directory);
      var path = Path.Combine(directory, name + ".lnk");
      var shortcut = Shortcuts.CreateOrOpen(path);
      shortcut.TargetPath = target;
      shortcut.Arguments = arguments;
      if (iconFile != null)
        shortcut.IconLocation = iconFile;
      if (description != null)
        shortcut.Description = description;
      shortcut.Save();
      return path;
    }

    /// <summary>
    /// Moves the shortcut "oldName.lnk" of a folder of the Programs menu to "newName.lnk" in
    /// another; nothing when there is none.
    /// </summary>
    public static void RenameStartMenuShortcut(string oldFolder, string oldName, string newFolder, string newName)
    {
      var oldPath = Path.Combine(Config.ProgramsDirectory, oldFolder ?? "", oldName + ".lnk");
      if (!File.Exists(oldPath))
        return;
      var directory = Path.Combine(Config.ProgramsDirectory, newFolder ?? "");
      Directory.CreateDirectory(directory);
      File.Move(oldPath, Path.Combine(directory, newName + ".lnk"));
    }

    /// <summary>
    /// Makes the program that an entry runs in place of the target: a copy of this program, named
    /// "name.exe", in the launchers' folder, whose start (LauncherStartInfo) runs the target with
    /// the arguments, then its own. The copy's path, target and arguments are recorded under
    /// HKEY_CURRENT_USER\regKey\subKey\name; it keeps this program's icon and publisher.
    /// </summary>
    public static LauncherFileList CreateLauncherExe(string regKey, string subKey, string target, IList<string> arguments,
      string name, string iconFile, string publisher)
    {
      var directory = Path.Combine(Config.AnthemLocalStoreDirectory, "Launchers");
      Directory.CreateDirectory(directory);
      var exePath = Path.Combine(directory, name + ".exe");
      File.Copy(typeof(InstallUtils).Assembly.Location, exePath, true);
      using (var key = Registry.CurrentUser.CreateSubKey(regKey + "\\" + subKey + "\\" + name))
      {
        key.SetValue("Path", exePath);
        key.SetValue("Target", target);
        key.SetValue("Arguments", Utils.ToArgList(arguments));
      }
      return new LauncherFileList { ExePath = exePath };
    }

    /// <summary>
    /// What the launcher of that path (made by CreateLauncherExe) runs when started with the
    /// arguments; null when the program is no launcher.
    /// </summary>
    public static ProcessStartInfo LauncherStartInfo(string exePath, IEnumerable<string> args)
    {
      using (var key = Registry.CurrentUser.OpenSubKey(LauncherKeyPath + "\\" + Path.GetFileNameWithoutExtension(exePath)))
      {
        var path = key == null ? null : key.GetValue("Path") as string;
        if (path == null || !string.Equals(Path.GetFullPath(path), Path.GetFullPath(exePath), StringComparison.OrdinalIgnoreCase))
          return null;
        return new ProcessStartInfo((string)key.GetValue("Target"), (key.GetValue("Arguments") + " " + Utils.ToArgList(args)).Trim());
      }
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
