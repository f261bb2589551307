using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Item of a FullRowSelectTreeView. Its sub-items are of the same kind, and each item is one
    /// of the Children of the tree or item that shows it while it is shown, so that CloseAll
    /// reaches the whole tree.
    /// </summary>
    public class FullRowSelectTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsSubCatProperty =
            DependencyProperty.Register("IsSubCat", typeof(bool),
                                        typeof(FullRowSelectTreeViewItem), new UIPropertyMetadata(false));

        /// <summary>
        /// Whether the item shows a sub-category.
        /// </summary>
        public bool IsSubCat
        {
            get { return (bool)GetValue(IsSubCatProperty); }
            set { SetValue(IsSubCatProperty, value); }
        }

        internal IList<FullRowSelectTreeViewItem> Children = new List<FullRowSelectTreeViewItem>();

        private IList<FullRowSelectTreeViewItem> owner;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FullRowSelectTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is FullRowSelectTreeViewItem;
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            if (owner != null)
                owner.Remove(this);
            var parent = ItemsControl.ItemsControlFromItemContainer(this);
            owner = parent is FullRowSelectTreeView tree ? tree.Children : (parent as FullRowSelectTreeViewItem)?.Children;
            if (owner != null)
                owner.Add(this);
        }

        /// <summary>
        /// Collapses the expanded items of this branch and this item, except the exceptions.
        /// Returns true if something was closed.
        /// </summary>
        internal bool CloseAll(IList<FullRowSelectTreeViewItem> exceptions)
        {
            var retValue = false;

            foreach (var item in Children)
            {
                if (item.IsExpanded)
                    retValue |= item.CloseAll(exceptions);

                item.IsSubCat = false;
            }

            if (IsExpanded && !exceptions.Contains(this))
            {
                IsExpanded = false;
                retValue = true;
            }
            return retValue;
        }
    }
}
