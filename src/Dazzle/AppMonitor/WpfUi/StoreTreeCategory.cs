using System.Collections.ObjectModel;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// A category in the tree of a store's categories: the root (the store) has no parent, and
    /// each category is one of its parent's Categories.
    /// </summary>
    public class StoreTreeCategory : ResourceCategory
    {
        /// <summary>
        /// Set by CategoryLineItemSelector: the category shows as a folder, and so do all the
        /// categories below it.
        /// </summary>
        public bool folderCat;

        public StoreTreeCategory(string name, StoreTreeCategory parent)
        {
            Name = name;
            Parent = parent;
            if (parent != null)
                parent.Categories.Add(this);
        }

        public StoreTreeCategory Parent { get; }

        public ObservableCollection<StoreTreeCategory> Categories { get; } = new ObservableCollection<StoreTreeCategory>();
    }
}
