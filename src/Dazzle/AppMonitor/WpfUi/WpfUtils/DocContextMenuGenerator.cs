/*
 * Builds the WPF right-click menu for a file or folder entry. GenerateContextMenu picks the
 * commands that fit the entry's kind and flags. AddContextMenuItem wraps each command in a
 * MenuItem that carries the entry, and AddContextMenuItemToContextMenu applies the shared item
 * style before appending it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.WpfUtils
{
    internal class DocContextMenuGenerator
    {
        private readonly Style contextMenuItemStyle;

        internal DocContextMenuGenerator(Style contextMenuItemStyle)
        {
            this.contextMenuItemStyle = contextMenuItemStyle;
        }

        internal ContextMenu GenerateContextMenu(IFileOrFolder resource)
        {
            var contextMenu = new ContextMenu();
            if (resource.IsFolder)
            {
                // A folder with no parent counts as not sitting under a root, so it still gets a
                // menu.
                var parentIsMountPoint = resource.Parent != null ? resource.Parent.IsRoot : false;
                var homeDir = resource.IsHomeDir;
                // Folders directly under a root, apart from the home directory, get no menu at
                // all: for example, IsHomeDir false with a root parent returns null, not an empty
                // menu.
                if (!homeDir && parentIsMountPoint)
                {
                    return null;
                }
                AddContextMenuItem(contextMenu, resource, WpfAppPickerRes.Resource.ResourceContextMenu_CopyLinkDoc, UiCommands.CopyLinkDoc);
                AddContextMenuItem(contextMenu, resource, WpfAppPickerRes.Resource.ResourceContextMenu_SendFolderDoc, UiCommands.SendFolderDoc);
                if (resource.IsShareable)
                {
                    AddContextMenuItem(contextMenu, resource, WpfAppPickerRes.Resource.ResourceContextMenu_ShareFolderDoc, UiCommands.ShareFolderDoc);
                }
            }
            else
            {
                AddContextMenuItem(contextMenu, resource, WpfAppPickerRes.Resource.ResourceContextMenu_OpenDoc, UiCommands.OpenDoc);
                AddContextMenuItem(contextMenu, resource, WpfAppPickerRes.Resource.ResourceContextMenu_CopyLinkDoc, UiCommands.CopyLinkDoc);
                AddContextMenuItem(contextMenu, resource, WpfAppPickerRes.Resource.ResourceContextMenu_SendFileDoc, UiCommands.SendFileDoc);
            }
            return contextMenu;
        }

        private void AddContextMenuItem(ContextMenu contextMenu, IFileOrFolder resource, string header, ICommand command)
        {
            var menuItem = new MenuItem();
            menuItem.Header = header;
            menuItem.Command = command;
            // The entry travels as CommandParameter so the shared UiCommands know which file or
            // folder was clicked.
            menuItem.CommandParameter = resource;
            AddContextMenuItemToContextMenu(contextMenu, menuItem);
        }

        private void AddContextMenuItemToContextMenu(ContextMenu contextMenu, FrameworkElement contextMenuItem)
        {
            // Every item gets the one style passed to the constructor.
            contextMenuItem.Style = contextMenuItemStyle;
            contextMenu.Items.Add(contextMenuItem);
        }
    }
}
