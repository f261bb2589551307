/*
 * Shared WPF UI types: the sort column and sort order for the resource list view, the Apps,
 * Desktops and Docs view type, the category and provider item interfaces, and a three-state
 * LoadUIState.
 */
using Dazzle.AppMonitor.WpfUi.Converters;
using Dazzle.Model;
using System;
using System.ComponentModel;
using System.Windows;

namespace Dazzle.AppMonitor.WpfUi
{
    public enum SortListviewColumn
    {
        HiddenCategory,
        Name,
        Description,
        WorksOffline,
        Action
    }

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public enum ViewType
    {
        Apps,
        Desktops,
        Docs
    }

    /// <summary>
    /// Redeclaring Equals and GetHashCode adds no extra demand, since every object already has
    /// them. PropertyChanged has the same shape as the INotifyPropertyChanged event.
    /// </summary>
    public interface IResourceCategory
    {
        bool IsSelectable { get; set; }
        String Name { get; set; }
        bool IsSelected { get; set; }
        bool CanCollapse { get; set; }
        bool IsExpanded { get; set; }
        bool IsDropTarget { get; set; }
        Visibility ExpanderVisibility { get; }
        Visibility Visibility { get; }

        event EventHandler Selected;
        void OnSelectionChanged();
        event PropertyChangedEventHandler PropertyChanged;
        bool Equals(object obj);
        int GetHashCode();

    }

    /// <summary>
    /// Name is get-only here and hides the settable IResourceCategory.Name, so the setter can be
    /// reached only through an IResourceCategory reference. Implementers must also be IDisposable.
    /// </summary>
    public interface IUiProvider : IResourceCategory, IDisposable
    {
        String Name { get; }
        IProvider Provider { get; }
        event PropertyChangedEventHandler ProviderPropertyChanged;
    }

    public enum LoadUIState
    {
        None,
        Shown,
        Hidden
    }
}
