/*
 * Tree view whose items are hosted in FullRowSelectTreeViewItem containers, and which can collapse
 * the top-level items held in Children through CloseAll.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Tree view that supports full row selection (Window 7 like)
    /// </summary>
    public class FullRowSelectTreeView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FullRowSelectTreeViewItem();
        }

        /// <summary>
        /// Items that already are FullRowSelectTreeViewItem are used as their own containers rather
        /// than being wrapped.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is FullRowSelectTreeViewItem;
        }

        internal IList<FullRowSelectTreeViewItem> Children = new List<FullRowSelectTreeViewItem>();

        //Return true if something was closed
        internal bool CloseAll(IList<FullRowSelectTreeViewItem> exceptions)
        {
            var retValue = false;

            // Only expanded items are asked to close. The |= keeps the result true once any item
            // reports closing something, so an empty list returns false.
            foreach (var item in Children)
            {
                if (item.IsExpanded)
                    retValue |= item.CloseAll(exceptions);

                // IsSubCat is cleared on every item, whether it was expanded or not.
                item.IsSubCat = false;
            }

            return retValue;
        }
    }

}
