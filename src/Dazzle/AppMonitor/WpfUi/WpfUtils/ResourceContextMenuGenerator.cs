using Dazzle.Model;
using Dazzle.AppMonitor.WpfUi.WpfAppPickerRes;
using System.Windows;
using System.Windows.Controls;

namespace Dazzle.AppMonitor.WpfUi.WpfUtils
{
    /// <summary>
    /// Generates context menus for resources.
    /// </summary>
    class ResourceContextMenuGenerator
    {
        private readonly Style contextMenuItemStyle;
        /// <summary>
        /// Create a context menu generator, given the style of context menu items (such as colours).
        /// </summary>
        /// <param name="contextMenuItemStyle">The style to use for menu items</param>
        internal ResourceContextMenuGenerator(Style contextMenuItemStyle)
        {
            // The style is stored once and shared by every item in every menu this instance
            // builds.
            this.contextMenuItemStyle = contextMenuItemStyle;
        }

        /// <summary>
        /// Given a resource, returns a context menu with appropriate actions for the resource.
        /// If the resource is in a state where actions are possible, then the context menu contains at
        /// least one item and is valid.
        /// Otherwise, null is returned.
        /// </summary>
        /// <param name="resource">The Resource to create the context menu for. This cannot be null.</param>
        /// <returns>The context menu for the given resource, or null if no valid menu could be created</returns>
        internal ContextMenu GenerateContextMenu(IResource resource)
        {
            ContextMenu menu = new ContextMenu();
            // The menu is built before anyone knows whether it will have items. If none are added
            // it is discarded and null is returned, so callers must expect null and never get an
            // empty menu.
            if (!AddContextMenuItems(menu, resource))
            {
                return null;
            }
            return menu;
        }

        /// <summary>
        /// Adds context menu items (the actions available for the resource) to the given
        /// context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu to add menu items to</param>
        /// <param name="resource">The Resource to add menu items based upon</param>
        /// <returns>whether any resources were added to the context menu</returns>
        private bool AddContextMenuItems(ContextMenu contextMenu, IResource resource)
        {
            // Both states are read once up front so every branch below judges the same snapshot of
            // the resource.
            SubscriptionState subscriptionState = resource.State;
            ServerSubscriptionState serverState = resource.ServerState;
            bool somethingAdded = false;

            // Start is offered both for an item installed and enabled locally and for one that is
            // subscribed without a plugin; either state alone is enough.
            if (SubscriptionStateUtils.LocallyInstalledAndEnabled(subscriptionState) || SubscriptionStateUtils.IsSubscribedButNoPlugin(subscriptionState))
            {
                AddContextMenuStart(contextMenu, resource);
                somethingAdded = true;
            }

            // Remove, Cancel and the denied-or-revoked Remove are mutually exclusive: at most one
            // of them is added, and CanUnSubscribe wins over any server state. Start is decided
            // separately, so a menu can hold Start plus one of these, giving at most two items.
            if ( resource.CanUnSubscribe )
            {
                AddContextMenuRemove(contextMenu, resource);
                somethingAdded = true;
            }
            else if (ServerSubscriptionStateUtils.IsApprovedOrPending(serverState))
            {
                AddContextMenuCancel(contextMenu, resource);
                somethingAdded = true;
            }
            else if (ServerSubscriptionStateUtils.IsDeniedOrRevoked(serverState))
            {
                // The label reads Remove, but the command is CancelRequest, so denied or revoked
                // items are cleared through the request-cancelling path rather than UnSubscribe.
                AddContextMenuCancelCalledRemove(contextMenu, resource);
                somethingAdded = true;
            }

            // True exactly when at least one branch ran; the caller uses false to decide that no
            // menu is shown.
            return somethingAdded;
        }

        /// <summary>
        /// Adds a context menu item for remove to the current context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu to add to</param>
        /// <param name="resource">The Resource to remove</param>
        private void AddContextMenuRemove(ContextMenu contextMenu, IResource resource)
        {
            MenuItem mnuRemove = new MenuItem()
            {
                Header = Dazzle.AppMonitor.WpfUi.WpfAppPickerRes.Resource.ResourceContextMenu_Remove,
                Command = UiCommands.UnSubscribe,
                CommandParameter = resource
            };
            AddContextMenuItemToContextMenu(contextMenu, mnuRemove);
        }

        /// <summary>
        /// Adds a context menu item for start to the current context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu to add to</param>
        /// <param name="resource">The Resource to start</param>
        private void AddContextMenuStart(ContextMenu contextMenu, IResource resource)
        {
            MenuItem mnuStart = new MenuItem()
            {
                Header = Dazzle.AppMonitor.WpfUi.WpfAppPickerRes.Resource.ResourceContextMenu_Start,
                Command = UiCommands.Launch,
                CommandParameter = resource
            };
            AddContextMenuItemToContextMenu(contextMenu, mnuStart);
        }

        /// <summary>
        /// Adds a context menu item for cancel to the current context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu to add to</param>
        /// <param name="resource">The Resource to cancel</param>
        private void AddContextMenuCancel(ContextMenu contextMenu, IResource resource)
        {
            MenuItem mnuCancel = new MenuItem()
            {
                Header = Dazzle.AppMonitor.WpfUi.WpfAppPickerRes.Resource.ResourceContextMenu_Cancel,
                Command = UiCommands.CancelRequest,
                CommandParameter = resource
            };
            AddContextMenuItemToContextMenu(contextMenu, mnuCancel);
        }


        /// <summary>
        /// Adds a context menu item for remove to the current context menu, for resources
        /// that have been denied or revoked.
        /// The item is labelled Remove but issues the cancel request command.
        /// </summary>
        /// <param name="contextMenu">The context menu to add to</param>
        /// <param name="resource">The Resource to cancel (called Remove)</param>
        private void AddContextMenuCancelCalledRemove(ContextMenu contextMenu, IResource resource)
        {
            MenuItem mnuRemove = new MenuItem()
            {
                Header = Dazzle.AppMonitor.WpfUi.WpfAppPickerRes.Resource.ResourceContextMenu_Remove,
                Command = UiCommands.CancelRequest,
                CommandParameter = resource
            };
            AddContextMenuItemToContextMenu(contextMenu, mnuRemove);
        }

        /// <summary>
        /// Given a specific context menu item (e.g. "Remove", "Cancel", "Start") adds it to the
        /// given context menu.
        /// </summary>
        /// <param name="contextMenu">The context menu to add to</param>
        /// <param name="contextMenuItem">The context menu item to add</param>
        private void AddContextMenuItemToContextMenu(ContextMenu contextMenu, FrameworkElement contextMenuItem)
        {
            // Every item gets the one style given to the constructor, so each menu from this
            // generator looks alike; a null style leaves the item with its default look.
            contextMenuItem.Style = contextMenuItemStyle;
            // The index returned by Add is not needed, so it is discarded.
            _ = contextMenu.Items.Add(contextMenuItem);
        }
    }
}
