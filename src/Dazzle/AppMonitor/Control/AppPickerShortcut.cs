/*
 * Creates a Start Menu shortcut that opens the app picker with the -showAppPicker argument, and
 * records in a per-user registry key that it did so, so later calls skip it. CreateOnFirstUse
 * reads that flag and, if it is absent or false, calls Create and then saves the flag and the
 * start menu folder used. Create deletes an older shortcut location first, then builds the new
 * shortcut one of two ways depending on install scope. TryMoveFolders renames the shortcut from
 * one folder to another.
 */
using System;
using System.Collections.Generic;
using Dazzle.Install;
using Dazzle.Install.Env;
using Dazzle.DB;
using Microsoft.Win32;
using System.IO;

namespace Dazzle.AppMonitor.Control
{
    public static class AppPickerShortcut
    {
        public const string ExecutableName_NoDotExe = "OpenReceiver";
        public const string AppPickerShortcutCreatedValueName = "AppPickerShortcutCreated";

        /// <summary>
        /// Errors from deleting the old shortcut are swallowed, while errors in the later steps
        /// reach the caller.
        /// </summary>
        static void Create()
        {
            using (Tracer.Misc.Block("Creating an app picker shortcut"))
            {
                //We need to remove the older start menu shortcut, which is in a seperate top-level Start Menu folder
                try
                {
                    string old = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), Path.Combine(Config.StartMenuRootUnderPrograms, AMResource.SelectMoreApps + ".lnk"));

                    if (File.Exists(old))
                        File.Delete(old);
                }
                catch (Exception) {}
                

                // Kept as a list because the launcher takes the arguments as a list, while the
                // all-users shortcut joins them with spaces.
                List<string> parms = new List<string>() { "-showAppPicker" };


                if (Config.InstallScope == InstallScope.AllUsers)
                {
                    InstallUtils.AddStartMenuShortcut(Controller.State.DefaultPlayListDirectory, AMResource.StartMenuShortcutName, Config.AppPickerProg, String.Join(" ", parms), Config.AppPickerProg, AMResource.SelectMoreAppsToolTip, true);
                }
                else
                {
                    // Per-user installs get a generated launcher executable that runs the picker
                    // with these arguments, and the shortcut then targets that executable with no
                    // arguments or separate icon.
                    LauncherFileList launcherFiles = InstallUtils.CreateLauncherExe(@"Software\Obrotro\Dazzle", "Launcher", Config.AppPickerProg, parms, ExecutableName_NoDotExe, Config.DazzleIconPath, CommonResource.LauncherPublisher);
                    InstallUtils.AddStartMenuShortcut(Controller.State.DefaultPlayListDirectory, AMResource.StartMenuShortcutName, launcherFiles.ExePath, null, null, AMResource.SelectMoreAppsToolTip);
                }
            }
        }

        /// <summary>
        /// Call just before running app for the first time, if the shortcut is not already recorded in registry, then we create it
        /// </summary>
        public static void CreateOnFirstUse()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Obrotro\Dazzle"))
                {
                    if (key == null)
                        throw new Exception("Registry key could not be accessed");

                    bool boolCreated;

                    // A missing value yields null and a non-boolean string fails to parse, so both
                    // count as not yet created.
                    if (!bool.TryParse((string)key.GetValue(AppPickerShortcutCreatedValueName), out boolCreated))
                        boolCreated = false;

                    if (!boolCreated)
                    {
                        Create();
                        // The flag is written only after Create returns, so a failed creation is
                        // retried on the next call.
                        key.SetValue(AppPickerShortcutCreatedValueName, bool.TrueString);

                        //Save the start menu dir to registry
                        key.SetValue("StartMenuDir", Controller.State.DefaultPlayListDirectory);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged, not rethrown, so the app still runs.
                Tracer.Misc.Error(exc, "Exception thrown during CreateOnFirstUse");
            }
        }

        public static void TryMoveFolders(string oldFolder, string newFolder)
        {
            try
            {
                InstallUtils.RenameStartMenuShortcut(oldFolder, AMResource.SelectMoreApps, newFolder, AMResource.SelectMoreApps);
            }
            catch (Exception exc)
            {
                Tracer.Misc.Error(exc, "Failed to move app picker shortcut");
            }
        }
    }    
}
