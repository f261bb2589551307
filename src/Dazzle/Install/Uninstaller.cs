using System;
using System.IO;

namespace Dazzle.Install
{
    /// <summary>
    /// Takes away what installing an app made beside its installed-program entry.
    /// </summary>
    public static class Uninstaller
    {
        /// <summary>
        /// Deletes the shortcuts of the Programs menu that run the program.
        /// </summary>
        public static void RemoveShortcuts(string target)
        {
            if (target == null || !Directory.Exists(Config.ProgramsDirectory))
                return;
            foreach (var file in Directory.GetFiles(Config.ProgramsDirectory, "*.lnk", SearchOption.AllDirectories))
            {
                if (string.Equals(Env.Shortcuts.Open(file).TargetPath, target, StringComparison.OrdinalIgnoreCase))
                    File.Delete(file);
            }
        }
    }
}
