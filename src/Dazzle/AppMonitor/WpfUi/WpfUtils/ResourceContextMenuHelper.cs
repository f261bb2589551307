using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dazzle.Model;

namespace Dazzle.AppMonitor.WpfUi.WpfUtils
{
    /// <summary>
    /// Gives the item that is right-clicked in a view its context menu, just before WPF opens it,
    /// and takes the menu off again once it has closed.
    /// </summary>
    internal static class ResourceContextMenuHelper
    {
        /// <summary>
        /// The element clicked, or the nearest one above it, that shows a document gets the menu of
        /// that document; none when the document has no menu.
        /// </summary>
        internal static void AttachDocContextMenu(Style contextMenuItemStyle, MouseButtonEventArgs e)
        {
            DependencyObject element = e.OriginalSource as DependencyObject;
            while (element != null)
            {
                FrameworkElement documentElement = element as FrameworkElement;
                IFileOrFolder document = documentElement == null ? null : documentElement.DataContext as IFileOrFolder;
                if (document != null)
                {
                    ContextMenu menu = new DocContextMenuGenerator(contextMenuItemStyle).GenerateContextMenu(document);
                    if (menu != null)
                    {
                        // The menu opens in a popup of its own; its commands start from the
                        // element, so that the view that holds it handles them.
                        foreach (MenuItem item in menu.Items)
                            item.CommandTarget = documentElement;
                    }
                    documentElement.ContextMenu = menu;
                    return;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
        }

        /// <summary>
        /// The menu closes on the element that it was attached to.
        /// </summary>
        internal static void RemoveContextMenu(ContextMenuEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
                element.ContextMenu = null;
        }
    }
}
