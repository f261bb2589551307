using System;
using System.Windows;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// A node of the categories tree (a store, a category of its apps), with the selection,
    /// expansion and drop flags that the tree binds to. The expander shows only when the node can
    /// collapse.
    /// </summary>
    public class ResourceCategory : ObservableBase, IResourceCategory, IDisposable
    {
        private bool isSelectable = true;
        private string name;
        private bool isSelected;
        private bool canCollapse;
        private bool isExpanded;
        private bool isDropTarget;
        private Visibility visibility = Visibility.Visible;

        public bool IsSelectable
        {
            get { return isSelectable; }
            set
            {
                isSelectable = value;
                NotifyPropertyChanged();
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged();
            }
        }

        public bool CanCollapse
        {
            get { return canCollapse; }
            set
            {
                canCollapse = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsDropTarget
        {
            get { return isDropTarget; }
            set
            {
                isDropTarget = value;
                NotifyPropertyChanged();
            }
        }

        public Visibility ExpanderVisibility
        {
            get { return canCollapse ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                NotifyPropertyChanged();
            }
        }

        public event EventHandler Selected;

        /// <summary>
        /// Called by the view when the selection of the tree has changed: raises Selected when this
        /// node is the one selected.
        /// </summary>
        public void OnSelectionChanged()
        {
            if (isSelected && Selected != null)
                Selected(this, EventArgs.Empty);
        }

        protected override void OnPropertyChanges(ref PropertyChangeBlock block, string name)
        {
            if (Eq(name, nameof(CanCollapse)))
                NotifyPropertyChanged(ref block, nameof(ExpanderVisibility));
        }

        /// <summary>
        /// A node taken out of the tree lets go of the handlers of its selection.
        /// </summary>
        public void Dispose()
        {
            Selected = null;
        }
    }
}
