/*
 * Turns a JSON payload of workspace actions into Start Menu shortcuts, grouped in one folder per
 * service under a fixed actions folder. PopulateActions runs on a thread-pool task: it parses the
 * payload, records the global state, then creates each shortcut, so one failing action does not
 * stop the rest. Every shortcut launches the app picker with arguments naming the action id and
 * the current provider. Clear removes the whole folder tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Dazzle.AppMonitor.Control;
using IWshRuntimeLibrary;
using Newtonsoft.Json.Linq;
using File = System.IO.File;


namespace Dazzle.AppMonitor
{
    public class StartMenuActions
    {
        /// <summary>
        /// Computed once per process from the current user's Start Menu Programs folder; every
        /// shortcut path must resolve inside it.
        /// </summary>
        public static readonly string StartMenuProgramsPathActions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", AMResource.ObrotroWorkspaceActions);

        public IWritableGlobalState CWAState;

        /// <summary>
        /// Creation failures are only logged, so the object is usable even without the folder;
        /// CreateShortCut creates its service folder and any missing parents on demand.
        /// </summary>
        public StartMenuActions()
        {
            try
            {
                CreatePathIfDoesNotExist(StartMenuProgramsPathActions);
            }
            catch (Exception)
            {
                Dazzle.Logger.Tracer.StartmenuActions.Error("Creating StartmenuActions object failed Error");
            }
        }

        public void CreatePathIfDoesNotExist(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static void Clear()
        {
            if (Directory.Exists(StartMenuProgramsPathActions))
            {
                try
                {
                    Directory.Delete(StartMenuProgramsPathActions, recursive: true);
                }
                catch (Exception e)
                {
                    Dazzle.Logger.Tracer.StartmenuActions.Error("Failed to clear start menu actions : " + e.Message);
                }
            }
        }

        /// <summary>
        /// Expects payload.actions to be an array of objects. Any missing key on an action becomes
        /// an empty string; for example, an action with only id 7 yields empty name, iconUrl and
        /// serviceName. A missing payload or actions node throws inside the try, and null is
        /// returned.
        /// </summary>
        public List<WorkspaceActions> SetAllActions(JObject jObject)
        {
            try
            {
                IList<JObject> json_actions = jObject["payload"]["actions"].ToObject<IList<JObject>>();
                List<WorkspaceActions> workspaceActions = new List<WorkspaceActions>();

                foreach (JObject action in json_actions)
                { 
                    workspaceActions.Add(new WorkspaceActions
                    {
                        id = (action["id"] ?? string.Empty).ToString(),
                        name = (action["name"] ?? string.Empty).ToString(),
                        iconUrl = (action["iconUrl"] ?? string.Empty).ToString(),
                        serviceName = (action["serviceName"] ?? string.Empty).ToString(),
                    });
                }
                return workspaceActions;
            }
            catch (Exception)
            {
                Dazzle.Logger.Tracer.StartmenuActions.Error("Creating Workspace Actions list failed");
                return null;
            }
        }

        public void PopulateActions(JObject jObject)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                List<WorkspaceActions> workspaceActions = SetAllActions(jObject);
                // The state must be recorded before any shortcut is made, because CreateArguments
                // reads the current provider from it.
                UpdateCWAState(Control.Controller.State);
                // A payload without a usable actions list, traced by SetAllActions, makes no
                // shortcuts.
                if (workspaceActions == null)
                    return;
                foreach (WorkspaceActions action in workspaceActions)
                {
                    try
                    {
                        CreateShortCut(action.name, action.serviceName, action.id, action.iconUrl);
                    }
                    catch (Exception)
                    {
                        Dazzle.Logger.Tracer.StartmenuActions.Error("Creating Workspace Actions shortcut failed name: " + action.name + " ");
                    }
                }
            });
        }

        public void UpdateCWAState(IWritableGlobalState cwaState)
        {
            this.CWAState = cwaState;
        }

        /// <summary>
        /// Both checks run before anything is written. For example, serviceName "..\x" resolves
        /// beside the actions folder and throws. A blank serviceName leaves the service folder
        /// equal to the base, which allowSame permits, so the shortcut lands directly in the base.
        /// </summary>
        private void CreateShortCut(string name, string serviceName, string id, string iconUrl)
        {
            string serviceFolder = Path.Combine(StartMenuProgramsPathActions, serviceName);
            if (!IsWithinFolder(serviceFolder, StartMenuProgramsPathActions, allowSame: true))
            {
                throw new ArgumentException("Service name resolves outside the actions folder: " + serviceName);
            }
            string shortcutPath = Path.Combine(serviceFolder, name + ".lnk");
            if (!IsWithinFolder(shortcutPath, serviceFolder, allowSame: false))
            {
                throw new ArgumentException("Action name resolves outside the service folder: " + name);
            }
            CreatePathIfDoesNotExist(serviceFolder);
            // Creates the COM object cast to WshShell; a new instance is made for each shortcut.
            WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            IWshShortcut iWshShortcut = (IWshShortcut)(shell.CreateShortcut(shortcutPath));
            iWshShortcut.TargetPath = Config.AppPickerProg;
            iWshShortcut.IconLocation = GetIcon(iconUrl);
            iWshShortcut.Arguments = CreateArguments(id);
            iWshShortcut.Save();
        }

        /// <summary>
        /// Compares fully resolved paths case-insensitively after trimming trailing separators. The
        /// separator appended to the base stops a sibling that shares the prefix from passing; base
        /// C:\A\Actions rejects C:\A\Actions2\x.
        /// </summary>
        private static bool IsWithinFolder(string path, string baseFolder, bool allowSame)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.Equals(fullPath, fullBase, StringComparison.OrdinalIgnoreCase))
            {
                return allowSame;
            }
            return fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// For id 7 and provider id s this builds "-openRecentAction id 7 storeId s"; CWAState must
        /// be set first.
        /// </summary>
        private string CreateArguments(string id)
        {
            return "-openRecentAction id " + id + " storeId " + CWAState.CurrentProvider.ID;
        }

        /// <summary>
        /// An icon failure is logged and gives an empty IconLocation, so the shortcut is still
        /// saved.
        /// </summary>
        private string GetIcon(string iconUrl)
        {
            try
            {
                return JumplistStartmenuIcons.GetIcon(iconUrl, ".svg");
            }
            catch (Exception e)
            {
                Dazzle.Logger.Tracer.StartmenuActions.Error("Fetching start menu icon failed for iconUrl " + iconUrl + ": " + e.Message);
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Plain holder for one parsed action; its property names match the JSON keys read in
    /// SetAllActions.
    /// </summary>
    public class WorkspaceActions
    {
        public string name { get; set; }

        public string id { get; set; }

        public string serviceName { get; set; }

        public string iconUrl { get; set; }
    }

    public class RecentActions : Recents
    {
    }
}
